/*
 * Holds a damage report's contact data, reference point, municipality, policy, damage type,
 * description and attachment.
 */
namespace DORDAVIO.Model
{
	public class ReporteDanosModel
	{
		/// <summary>
		/// The nullable id stays null until assigned, unlike ind_App, which defaults to false.
		/// </summary>
		public long? id_ReporteDano { get; set; }
		public string cd_Nombres { get; set; }
		public string cd_Apellidos { get; set; }
		public string cd_Email { get; set; }
		public string cd_Telefono { get; set; }
		public string cd_Direccion { get; set; }
		public string cd_PuntoReferencia { get; set; }
		public string cd_Municipio { get; set; }
		public string cd_Poliza { get; set; }
		public string cd_TipoDano { get; set; }
		public string ds_DescripcionDano { get; set; }
		public object Adjunto { get; set; }
		public bool ind_App { get; set; }
	}
}
