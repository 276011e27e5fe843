/*
 * Holds one page of payment-history results: HistorialPago wraps the Item rows with the page
 * number, page size, total item count and total pages. Each Item is one transaction with its bank,
 * gateway, state, user and creation date, and its amount both as a number and as ready-made text.
 */
using System;
using System.Collections.Generic;

namespace DORDAVIO.Model
{
	public  class HistorialPago
	{
		public List<Item> items { get; set; }
		public int pageNumber { get; set; }
		public int pageSize { get; set; }
		public int totalItemCount { get; set; }
		public int totalPages { get; set; }
	}

	public class Item
	{
		public string id_Transaccion { get; set; }
		public string cd_RefPago { get; set; }
		public string nm_NombreBanco { get; set; }
		public string cd_Gateway { get; set; }
		public string ds_ConceptoGeneral { get; set; }
		/// <summary>
		/// The numeric total and its formatted text are separate properties, and nothing here keeps
		/// them in step, so changing one leaves the other as it was.
		/// </summary>
		public double num_TotalPagar { get; set; }
		public string num_TotalPagarFormateado { get; set; }
		public string cd_Trazabilidad { get; set; }
		public int id_estadoTransaccion { get; set; }
		public string cd_estado { get; set; }
		public string nm_estado { get; set; }
	    public DateTime dt_Creado { get; set; }
		public int num_TotalFilas { get; set; }
		public string cd_Id_UsuarioExterno { get; set; }
		public string nm_Nombre_UsuarioExterno { get; set; }
	}
}
