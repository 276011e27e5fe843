using SQLite;

namespace DORDAVIO.Model
{
    /// <summary>
    /// Last sync date, stored as text in SQLite.
    /// </summary>
    public class FechaSync
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Respuesta de la fecha de sync
        /// </summary>
        public string FechaSyncro { get; set; }
    }
}
