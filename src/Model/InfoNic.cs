/*
 * Pairs a numeric Nic with its address and location text.
 */
namespace DORDAVIO.Model
{
	public class InfoNic
    {
		public int Nic { get; set; }
		public string Direccion { get; set; }
		public string Ubicacion { get; set; }
	}
}
