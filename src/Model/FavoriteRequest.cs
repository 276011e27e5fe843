/*
 * Request with an email, a Nic text, a SuscribePoliza bool and an int user id.
 */
namespace DORDAVIO.Model
{
    public class FavoriteRequest
    {
        public string CorreoElectronico { get; set; }

        public string Nic { get; set; }

        public bool SuscribePoliza { get; set; }

        public int IdUsuarioDnn { get; set; }

    }
}
