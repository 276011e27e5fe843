/*
 * Wraps a nic string together with an IsHintItem flag set per entry.
 */
namespace DORDAVIO.Model
{
	public class NIC
	{
		public string nic { get; set; }
		public bool IsHintItem { get; set; }
	}
}
