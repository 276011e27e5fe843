/*
 * Flat set of payer texts. Even the identification type and the user id are strings here, and
 * three separate phone fields sit beside telefono_principal.
 */
namespace DORDAVIO.Model
{
    /// <summary>
    /// The payer sent with a payment request.
    /// </summary>
    public class UserInfo
    {
        public string num_identificacion { get; set; }
        public string tipo_identificacion { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string direccion { get; set; }
        public string telefono_principal { get; set; }
        public string correo { get; set; }
        public string tel_domicilio { get; set; }
        public string tel_oficina { get; set; }
        public string tel_celular { get; set; }
        public string UserID { get; set; }
    }
}
