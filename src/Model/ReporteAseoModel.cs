/*
 * Carries a report's contact data, policy, request type, description and attachment, with a
 * nullable id and app flag that stay null until set.
 */
namespace DORDAVIO.Model
{
	public class ReporteAseoModel
	{
		public long? id_ReporteAseo { get; set; }
		public string cd_Nombres { get; set; }
		public string cd_Apellidos { get; set; }
		public string cd_Email { get; set; }
		public string cd_Direccion { get; set; }
		public string cd_Municipio { get; set; }
		public string cd_Telefono { get; set; }
		public string cd_Poliza { get; set; }
		public string cd_TipoSolicitud { get; set; }
		public string ds_Descripcion { get; set; }
		public object Adjunto { get; set; }
		public bool? ind_App { get; set; }
	}
}
