namespace DORDAVIO.Model
{
    /// <summary>
    /// PQR request type; nm_TipoSolicitudPQR_num is the numbered name the app builds for display.
    /// </summary>
    public class TipoSolicitud
    {
        public string id_TipoSolicitudPQR { get; set; }
        public string nm_TipoSolicitudPQR { get; set; }
        public string nm_TipoSolicitudPQR_num { get; set; }
    }
}
