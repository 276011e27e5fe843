/*
 * Plain record of four texts (codigo, descripcion, imagen, observacion) and a bool estado.
 */
namespace DORDAVIO.Model
{
    public class ConsejoAhorro
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string imagen { get; set; }
        public string observacion { get; set; }
        public bool estado { get; set; }
    }
}
