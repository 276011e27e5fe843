/*
 * Describes one past transaction with its state, bank, reference, contract, description, total,
 * receipt link and who created and modified it, and when. Value-type members such as the ids,
 * dates and Total default to zero or DateTime.MinValue when unset, so a missing value cannot be
 * told apart from a real zero.
 */
using System;

namespace DORDAVIO.Model
{
	public class HistorialResponse
	{
		public int id_Transaccion { get; set; }
		public int id_EstadoPago { get; set; }
		public string Estado { get; set; }
		public string cd_Id_UsuarioExterno { get; set; }
		public string nm_Nombre_UsuarioExterno { get; set; }
		public string cd_IP_UsuarioExterno { get; set; }
		public string cd_Trazabilidad { get; set; }
		public string cd_CodigoBanco { get; set; }
		public string Referencia { get; set; }
		public int id_Creado { get; set; }
        public DateTime dt_Modificado { get; set; }
        public DateTime dt_Creado { get; set; }
        public int id_Modificado { get; set; }
		public int id_Contrato { get; set; }
		public string Tipo { get; set; }
		public string Descripcion { get; set; }
		public string Banco { get; set; }
		public double Total { get; set; }
		public string ds_UrlReciboDeCaja { get; set; }
	}
}
