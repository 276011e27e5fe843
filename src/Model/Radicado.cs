/*
 * Holds a single codigo string.
 */
namespace DORDAVIO.Model
{
	public class Radicado
	{
		public string codigo { get; set; }
	}
}
