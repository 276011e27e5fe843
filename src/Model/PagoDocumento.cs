/*
 * Lists document numbers as longs for a contract, with a nullable voluntary-contribution flag and
 * amount that stay null when not given, and user info.
 */
using System.Collections.Generic;

namespace DORDAVIO.Model
{
	public class PagoDocumento
	{
		public List<long> NumeroDocumento { get; set; }
		public string uid_Contrato { get; set; }
		public bool? aporteVoluntario { get; set; }
		public decimal? valorAporte { get; set; }
		public UserInfo userInfo { get; set; }
	}
}
