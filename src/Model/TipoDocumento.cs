namespace DORDAVIO.Model
{
    /// <summary>
    /// Identification type as the gateway lists it: Value is the id sent back on registration.
    /// </summary>
    public class TipoDocumento
    {
        public int Value { get; set; }
        public string Description { get; set; }
    }
}
