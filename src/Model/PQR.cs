/*
 * Holds a code, a description and a date kept as a string.
 */
namespace DORDAVIO.Model
{
	public class PQR
	{
		public string codigo { get; set; }
		public string descripcion { get; set; }
		public string fechaPQR { get; set; }
	}
}
