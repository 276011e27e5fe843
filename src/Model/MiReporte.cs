/*
 * Holds one report row with contact data, policy, damage type, description, creation date, a
 * resolved flag and an optional total row count.
 */
using System;
namespace DORDAVIO.Model
{
	public class MiReporte
	{
		public int id_ReporteDano { get; set; }
		public string cd_Nombres { get; set; }
		public string cd_Apellidos { get; set; }
		public string cd_Direccion { get; set; }
		public string cd_Municipio { get; set; }
		public string cd_Telefono { get; set; }
		public string cd_Email { get; set; }
		public string cd_Poliza { get; set; }
		public string cd_TipoDano { get; set; }
		public string ds_DescripcionDano { get; set; }
		public DateTime dt_Creado { get; set; }
		/// <summary>
		/// Backing field that keeps the raw assigned value, which may be null or empty.
		/// </summary>
		private string _cd_NumeroAvisoCurrent;
		/// <summary>
		/// Reading returns "Sin asignar" whenever the stored value is null or empty, so after
		/// setting "" the getter yields that placeholder and not the empty string.
		/// </summary>
		public string cd_NumeroAvisoCurrent { get => string.IsNullOrEmpty(_cd_NumeroAvisoCurrent) ? "Sin asignar" : _cd_NumeroAvisoCurrent; set => _cd_NumeroAvisoCurrent = value;  }

		public bool ind_resuelto { get; set; }
		/// <summary>
		/// Nullable, so a row without a count stays null rather than zero.
		/// </summary>
		public int? TotalRowCount { get; set; }

	}
}
