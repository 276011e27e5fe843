/*
 * Request carrying one latitude and longitude pair as doubles.
 */
namespace DORDAVIO.Model
{
    public class CoordenadaRequest
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
    }
}
