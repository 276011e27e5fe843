namespace DORDAVIO.Model
{
    /// <summary>
    /// Answer of a NIC check; Poliza holds the values separated by '|'.
    /// </summary>
    public class ValidacionNicResponse
    {
        public string Poliza { get; set; }
    }
}
