/*
 * Gathers the fields for a request: applicant contact and identity, policy, request type and
 * concept both as ids and as codes, comments, an attachment, an app flag, and country, city and
 * neighborhood.
 */
namespace DORDAVIO.Model
{
	public class RadicacionPQR
	{
		public string cd_Email { get; set; }
		public bool ind_Autorizo { get; set; }
		/// <summary>
		/// Ids here are strings, while id_Pais and id_Ciudad are int? and stay null when unset.
		/// </summary>
		public string id_TipoIdentificacion { get; set; }
		public string cd_Identificacion { get; set; }
		public string cd_Nombres { get; set; }
		public string cd_Apellidos { get; set; }
		public string cd_Direccion { get; set; }
		public string cd_Telefono { get; set; }
		public string cd_Celular { get; set; }
		public string cd_Poliza { get; set; }
		public string id_TipoSolicitudPQR { get; set; }
		public string id_ConceptoPQR { get; set; }
		public string cd_Registrado { get; set; }
		public string ds_Comentarios { get; set; }
		public object Adjunto { get; set; }
		public string cd_TipoIdentificacion { get; set; }
		public string cd_TipoSolicitudPQR { get; set; }
		public string cd_ConceptoPQR { get; set; }
        public bool ind_App { get; set; }
        public string nm_Pais { get; set; }
        public int? id_Pais { get; set; }
        public string nm_Ciudad { get; set; }
        public int? id_Ciudad { get; set; }
        public string nm_Barrio { get; set; }

	}
}
