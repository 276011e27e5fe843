/*
 * Request carrying a poliza, an email and an alias text.
 */
namespace DORDAVIO.Model
{
    public class EditAliasRequest
    {
        public string poliza { get; set; }
        public string email { get; set; }
        public string alias { get; set; }
    }
}
