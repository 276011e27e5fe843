/*
 * Maps records whose JSON keys differ from the property names, so the JsonProperty attributes
 * bind, for example, the Inicio key to entrada and Fin to salida.
 */
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
	public class MantenimientoResponse
	{
		[JsonProperty("Latitud")]
		public string latitud { get; set; }
		[JsonProperty("Longitud")]
		public string longitud { get; set; }
		[JsonProperty("nm_sectores")]
		public string sectores { get; set; }
		[JsonProperty("Inicio")]
		public string entrada { get; set; }
		[JsonProperty("Fin")]
		public string salida { get; set; }
		/// <summary>
		/// Coordinates and this date stay strings, so callers parse them themselves.
		/// </summary>
		[JsonProperty("dt_fechaprogramacion")]
		public string fechaprograma { get; set; }
	}
}
