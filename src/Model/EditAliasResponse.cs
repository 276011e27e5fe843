/*
 * Response with an Enviado bool plus documento, fecha and descripcion texts; Fecha is text, not a
 * DateTime.
 */
namespace DORDAVIO.Model
{    
    public class EditAliasResponse
    {
        public bool Enviado { get; set; }
        public string Documento { get; set; }
        public string Fecha { get; set; }
        public string Descripcion { get; set; }
    }
}
