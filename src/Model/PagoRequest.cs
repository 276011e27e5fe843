/*
 * Names the contract, payment reference and gateway, and nests the chosen bank's code, name and
 * person type in DatosAdicionales.
 */
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
	public class PagoRequest
	{
		public string Contrato { get; set; }
		public string ReferenciaPago { get; set; }
		public string Gateway { get; set; }
		public DatosAdicionales datosAdicionales { get; set; }
	}

	public class DatosAdicionales
	{
		public int CodigoBancoSeleccionado { get; set; }
		public string NombreBancoSeleccionado { get; set; }
		public string TipoPersonaSeleccionado { get; set; }
	}
}
