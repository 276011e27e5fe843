/*
 * Pairs a payment reference with a contract.
 */
namespace DORDAVIO.Model
{
	public class PagoConfirmRequest
	{
		public string ReferenciaPago { get; set; }
		public string Contrato { get; set; }
	}
}
