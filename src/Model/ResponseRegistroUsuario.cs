/*
 * Holds a pin string and the cellphone stored as a long, so leading zeros are not kept.
 */
namespace DORDAVIO.Model
{
	public class ResponseRegistroUsuario
	{
		public string Pin { get; set; }
		public long Celular { get; set; }
	}
}
