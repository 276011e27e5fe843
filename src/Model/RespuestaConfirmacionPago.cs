/*
 * Describes a confirmed payment: its status, the external user's id, name and IP, the gateway
 * transaction with bank and traceability data, the client, the coupon reference, concepts,
 * contract, audit info and totals.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
	public class RespuestaConfirmacionPago
	{
		public int Id { get; set; }
		public int PaymentStatus { get; set; }
		public ExternalSystemUserInfo ExternalSystemUserInfo { get; set; }
		public GatewayTransaction GatewayTransaction { get; set; }
		public Client Client { get; set; }
		public string RefCuponPago { get; set; }
		public List<PaymentConcept> PaymentConcepts { get; set; }
		public int ContractId { get; set; }
		public AuditInfo AuditInfo { get; set; }
		/// <summary>
		/// totalValue and totalVAT are stored as given, and nothing here sums them from
		/// PaymentConcepts.
		/// </summary>
		public double totalValue { get; set; }
		public double totalVAT { get; set; }
	}

	public class ExternalSystemUserInfo
	{
		public string UserId { get; set; }
		public string UserName { get; set; }
		public string ClientIP { get; set; }
	}

	public class GatewayTransaction
	{
		public string GatewayName { get; set; }
		public string Traceability { get; set; }
		public string BankCode { get; set; }
		public string BankUrl { get; set; }
		public string BankName { get; set; }
		public string Ticket { get; set; }
		/// <summary>
		/// BankCodeRecive and CashReceiptUrl are object here, so code reading them must check the
		/// runtime type.
		/// </summary>
		public object BankCodeRecive { get; set; }
		public object CashReceiptUrl { get; set; }
	}
}
