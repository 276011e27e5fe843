/*
 * Nests the payer's name and identification number one object deep each, so reading either needs
 * the middle object present.
 */
namespace DORDAVIO.Model
{
    /// <summary>
    /// Payer of a confirmed payment.
    /// </summary>
    public class Client
    {
        public FullName FullName { get; set; }
        public Identification Identification { get; set; }
    }

    public class FullName
    {
        public string CompleteName { get; set; }
    }

    public class Identification
    {
        public string Number { get; set; }
    }
}
