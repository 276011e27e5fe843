using Newtonsoft.Json;

namespace DORDAVIO.Model
{
	/// <summary>
	/// SMS sending reply; error_description is null when status is "ok".
	/// </summary>
	public class ResponseSMS
	{
		/*
		{
"status": "ok",
"error_description": null,
"loteId": "1ea83c61-107a-4f73-acb6-5b25f75fb39b",
"smsId": "959fcd21-a528-49a0-a9c4-0ed2c8b80ca3",
"ip": "203.0.113.14"
}
		 */
		public string status { get; set; }
		public string error_description { get; set; }
		public string loteId { get; set; }
		public string smsId { get; set; }
		public string ip { get; set; }
	}
}
