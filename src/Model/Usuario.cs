/*
 * SQLite row for the local user. Id is assigned on insert and grows, so DataAccess.GetListUsuario
 * sorts by it to put the latest user first.
 */
using SQLite;

namespace DORDAVIO.Model
{
    /// <summary>
    /// The user registered on this phone, stored in SQLite.
    /// </summary>
    public class Usuario
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// NIC and the phone number are stored as long, so leading zeros are not kept.
        /// </summary>
        public long NIC { get; set; }
        public long NumeroCelular { get; set; }
        public string NombreUsuario { get; set; }
        public string ApellidoUsuario { get; set; }
        public string CorreoElectronico { get; set; }
        public int IdUsuarioDnn { get; set; }
        public int TipoDocumento { get; set; }
        public string NumeroDocumento { get; set; }
        public bool AceptaTerminosYCondiciones { get; set; }
        public bool PQRPorMediosElectronicos { get; set; }
    }
}
