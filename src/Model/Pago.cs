/*
 * Composes a payment from who pays, in InformacionPago, and what is paid, in DetallePago, whose
 * list of DetallesConceptoPago breaks the amount into concepts. Each amount is kept as a double
 * beside a preformatted string.
 */
using System.Collections.Generic;

namespace DORDAVIO.Model
{
	public class Pago
	{
		public InformacionPago InformacionPago { get; set; }
		public DetallePago DetallePago { get; set; }
	}

	public class InformacionPago
	{
		public string NombreCompleto { get; set; }
		public string TipoIdentificacion { get; set; }
		public string NumeroIdentificacion { get; set; }
		public string Usuario { get; set; }
		public string Correo { get; set; }
		public string DireccionIP { get; set; }
		public int EstadoPago { get; set; }
		public bool Finalizado { get; set; }



	}

	public class DetallesConceptoPago
	{
		public double ValorTotal { get; set; }
		public double IVA { get; set; }
		public string ValorTotalFormato { get; set; }
		public string IVAFormato { get; set; }
		public string Concepto { get; set; }
	}

	public class DetallePago
	{
		/// <summary>
		/// ValorNeto, IVA and TotalPagar are independent properties, and no code here derives the
		/// total from the other two or from the concept list.
		/// </summary>
		public double ValorNeto { get; set; }
		public double IVA { get; set; }
		public double TotalPagar { get; set; }
		public string ValorNetoFormato { get; set; }
		public string IVAFormato { get; set; }
		public string TotalPagarFormato { get; set; }
		public string ConceptoGeneral { get; set; }
		public List<DetallesConceptoPago> DetallesConceptoPago { get; set; }
		public string ReferenciaPago { get; set; }
    }
}
