/*
 * Carries the filters for a payment-history query (user, start and end dates, payment type and
 * transaction states) plus bank, contract and credential fields. The dates stay strings, so no
 * parsing or format check happens here.
 */
namespace DORDAVIO.Model
{
	public class HistorialRequest
	{
		public string idUsuario { get; set; }
		public string FechaHistorialInicio { get; set; }
		public string FechaHistorialFin { get; set; }
		public string TipoPago { get; set; }
		public string idEstadosTransacciones { get; set; }

        // caso historial convencional
		public string idBancoCliente { get; set; }
		public string idContrato { get; set; }
		public string User { get; set; }
		public string Pass { get; set; }
	}
}
