/*
 * Bundles document numbers as strings, the contract uid, user info, credentials, and fields for a
 * reply and a document value.
 */
using System.Collections.Generic;

namespace DORDAVIO.Model
{
	public class IniciarTransaccion
	{
		public List<string> NumeroDocumento { get; set; }
        public string uid_Contrato { get; set; }
		public UserInfo userInfo { get; set; }
        public string User { get; set; }
        public string Pass { get; set; }
		public string Respuesta { get; set; }
		public string ValorDocumento { get; set; }
	}
}
