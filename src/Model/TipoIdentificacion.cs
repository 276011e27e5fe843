/*
 * Identification type: an integer id plus a code, a name and a description text.
 */
namespace DORDAVIO.Model
{
    public class TipoIdentificacion
    {
        public int id_TipoIdentificacion { get; set; }
        public string cd_TipoIdentificacion { get; set; }
        public string nm_TipoIdentificacion { get; set; }
        public string ds_TipoIdentificacion { get; set; }
    }
}
