/*
 * Plain settable record that pairs a documents text with a contract uid and a user id.
 */
namespace DORDAVIO.Model
{
    public class AgruparFacturas
    {
        public string documentos { get; set; }
        public string uid_Contrato { get; set; }
        public int id_UsuarioDNN { get; set; }
    }
}
