/*
 * Describes a favorite nic with alias, circuit, city and neighborhood, address, selection flag and
 * the debt amount as a decimal.
 */
namespace DORDAVIO.Model
{
	public class ResponseFavorites
    {
		public string Alias { get; set; }
		public string Nic { get; set; }
		public string Circuito { get; set; }
		public string CiudadBarrio { get; set; }
		public string Direccion { get; set; }
		public bool Seleccionado { get; set; }
		public decimal amt_ValorDeuda { get; set; }
    }
}
