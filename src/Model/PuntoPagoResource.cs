/*
 * Describes a payment point with its id, name, active flag, icon and pin URLs and an image path.
 */
namespace DORDAVIO.Model
{
	public class PuntoPagoResource
	{
		public int id_PuntoPago { get; set; }
		public string nm_PuntoPago { get; set; }
		public bool ind_Activo { get; set; }
		public string url_Icono { get; set; }
		public string url_PIN { get; set; }
		public string RutaImagenPin { get; set; }
		/// <summary>
		/// Starts true, so a new instance counts as selected until set false.
		/// </summary>
		public bool Seleccionado { get; set; } = true;

		public PuntoPagoResource()
		{
		}
	}
}
