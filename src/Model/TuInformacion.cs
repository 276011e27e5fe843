namespace DORDAVIO.Model
{
    /// <summary>
    /// The contact data the server holds for the user's e-mail.
    /// </summary>
    public class TuInformacion
    {
        public string Apellido { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public string TipoIdentificacion { get; set; }
    }
}
