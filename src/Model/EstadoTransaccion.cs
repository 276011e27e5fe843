/*
 * Plain key and value pair of two texts.
 */
namespace DORDAVIO.Model
{
    public class EstadoTransaccion
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
