/*
 * Holds gateway results: traceability, bank code, URL and name, a ticket, a received bank code and
 * a receipt URL typed as object.
 */
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
	public class PagoResponse
	{
		public string GatewayName { get; set; }
		public string Traceability { get; set; }
		public string BankCode { get; set; }
		public string BankUrl { get; set; }
		public string BankName { get; set; }
		public string Ticket { get; set; }
		public string BankCodeRecive { get; set; }
		public object CashReceiptUrl { get; set; }
	}
}
