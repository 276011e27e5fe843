/*
 * Puts payer and amount fields side by side in one flat object, keeping IVADetallePago and
 * IVAFormatoDetallePago apart from the concept-level IVA and IVAFormato.
 */
namespace DORDAVIO.Model
{
	public class PagoToXaml
	{
		public string NombreCompleto { get; set; }
		public string TipoIdentificacion { get; set; }
		public string NumeroIdentificacion { get; set; }
        /// <summary>
        /// Built on each read, so "CC" and "123" give "CC - 123"; the empty setter discards its
        /// value, and assignments have no effect.
        /// </summary>
        public string TipoNumeroIdentificacion { get => this.TipoIdentificacion + " - " + NumeroIdentificacion; set { } }
		public string Usuario { get; set; }
		public string Correo { get; set; }
		public string DireccionIP { get; set; }
		public int EstadoPago { get; set; }
		public bool Finalizado { get; set; }

		public double ValorTotal { get; set; }
		public double IVA { get; set; }
		public string ValorTotalFormato { get; set; }
		public string IVAFormato { get; set; }
		public string Concepto { get; set; }
		public double ValorNeto { get; set; }
		public double IVADetallePago { get; set; }
		public double TotalPagar { get; set; }
		public string ValorNetoFormato { get; set; }
		public string IVAFormatoDetallePago { get; set; }
		public string TotalPagarFormato { get; set; }
		public string ConceptoGeneral { get; set; }
		public string ReferenciaPago { get; set; }
	}
}
