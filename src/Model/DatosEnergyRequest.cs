/*
 * Request pairing a poliza text with an email text.
 */
namespace DORDAVIO.Model
{
    public class DatosEnergyRequest
    {
        public string poliza { get; set; }
        public string email { get; set; }
    }
}
