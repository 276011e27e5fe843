using SQLite;

namespace DORDAVIO.Model
{
    /// <summary>
    /// Push notification token stored in SQLite.
    /// </summary>
    public class TokenHub
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Token { get; set; }
    }
}
