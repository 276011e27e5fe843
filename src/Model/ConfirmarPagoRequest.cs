/*
 * Request body carrying a transaction id together with user and pass texts.
 */
namespace DORDAVIO.Model
{
   public class ConfirmarPagoRequest
    {
        public string idTransaccion { get; set; }

        public string User { get; set; }

        public string Pass { get; set; }
    }
}
