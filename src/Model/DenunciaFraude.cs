/*
 * Record of a report: name, surname, email, phone and description texts, a latitude and longitude
 * pair as doubles, and one Anexo attachment.
 */
namespace DORDAVIO.Model
{
    public class DenunciaFraude
    {
        public string cd_Nombres { get; set; }
        public string cd_Apellidos { get; set; }
        public string cd_Email { get; set; }
        public string cd_Telefono { get; set; }
        public string ds_Descripcion { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        public Anexo Adjunto { get; set; }
    }
}
