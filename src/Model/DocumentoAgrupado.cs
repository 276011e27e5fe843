/*
 * Same three fields as AgruparFacturas: a documents text, a contract uid and a user id.
 */
namespace DORDAVIO.Model
{
    public class DocumentoAgrupado
    {
        public string documentos { get; set; }
        public string uid_Contrato { get; set; }
        public int id_UsuarioDNN { get; set; }
    }
}
