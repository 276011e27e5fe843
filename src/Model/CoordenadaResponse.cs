/*
 * Record for one located point with its coordinates, place texts, a code and a Visible flag.
 * CentroCiudad is derived from two of the texts.
 */
namespace DORDAVIO.Model
{
    public class CoordenadaResponse
    {
        public Coordenada Coordenada { get; set; }

        public double latitud { get; set; }

        public double longitud { get; set; }

        public string ciudad { get; set; }

        public string depto { get; set; }

        public string direccion { get; set; }

        public string centro { get; set; }

        public string horario { get; set; }

        /// <summary>
        /// Read-only join of centro and ciudad with " / " between them. For example, centro "C1"
        /// and ciudad "Z" give "C1 / Z", and a null part becomes empty, as in "C1 / ".
        /// </summary>
        public string CentroCiudad
        {
            get
            {
                return $"{centro} / {ciudad}";
            }
        }

        public string cd_PuntoPago { get; set; }

        public bool Visible { get; set; }
    }
}
