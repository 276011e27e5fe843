/*
 * Carries a technician's identity and job data, and Foto holds Base64 text that the verification
 * view model decodes into an image.
 */
namespace DORDAVIO.Model
{
    public class Tecnico
    {
        public string Nombre { set; get; }
        public string Apellidos { set; get; }
        public string EmpreContrat { set; get; }
        public string Cedula { set; get; }
        public string Foto { set; get; }
        public string Cargo { set; get; }
    }
}
