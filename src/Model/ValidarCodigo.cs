using SQLite;

namespace DORDAVIO.Model
{
    /// <summary>
    /// A code typed on the code page, stored in SQLite with whether it was accepted (Validado 1).
    /// </summary>
    public class ValidarCodigo
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Digitado { get; set; }
        public int Validado { get; set; }
    }
}
