/*
 * Collects registration data: policy number, identification, contact name, email and cellphone,
 * four consent flags and a return URL.
 */
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
	public class RegistroRequest
	{
		public string numPoliza { get; set; }
		public string IdentificationType { get; set; }
		public string IdentificationNumber { get; set; }
		public string ContactName { get; set; }
		public string ContactLastname { get; set; }
		public string Email { get; set; }
		public string CellphoneNumber { get; set; }
		/// <summary>
		/// These bool flags default to false when not set.
		/// </summary>
		public bool LegalTerms { get; set; }
		public bool MailAgree { get; set; }
		public bool DigitalCopy { get; set; }
		public bool PQRPorMediosElectronicos { get; set; }
		public string returnUrl { get; set; }
	}
}
