/*
 * Defines three shapes: a menu entry of image and text, the request fields for a damage report
 * (nic, reporting nic, type, subtype, note, address, phone, and image and video strings), and a
 * response carrying one Mensaje.
 */
namespace DORDAVIO.Model
{
	public class ReporteDanoMenuItem
	{
		public string imagen { get; set; }
		public string texto { get; set; }
    }

    public class ReporteDanoRequest
    {
        public string origen { get; set; }
        public string nic { get; set; }
        public string nicReporta { get; set; }
        public string tipo { get; set; }
        public string subtipo { get; set; }
        public string observacion { get; set; }
        public string direccion { get; set; }
        public string telefono { get; set; }
        public string imagen { get; set; }
        public string video { get; set; }
    }

    public class ReporteDanoResponse
    {
        public string Mensaje { get; set; }
    }
}
