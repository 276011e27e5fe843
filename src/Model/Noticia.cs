using Newtonsoft.Json;
using SQLite;

namespace DORDAVIO.Model
{
	/// <summary>
	/// Cached locally with SQLite-net; id_Noticias is the primary key, so storing a news item with
	/// an existing id replaces that row.
	/// </summary>
	public class Noticia
	{
		[PrimaryKey]
		[JsonProperty("id_Noticias")]
		public long id_Noticias { get; set; }
		[JsonProperty("ds_Titulo")]
		public string ds_Titulo { get; set; }
		[JsonProperty("ds_Cuerpo")]
		public string ds_Cuerpo { get; set; }
		[JsonProperty("cd_Telefono")]
		public string cd_Telefono { get; set; }
		[JsonProperty("leida")]
		public bool leida { get; set; }
		[JsonProperty("cd_TipoNoticia")]
		public string cd_TipoNoticia { get; set; }
		[JsonProperty("ind_Activo")]
		public bool ind_Activo { get; set; }
		[JsonProperty("ind_Eliminado")]
		public bool ind_Eliminado { get; set; }
	}
}
