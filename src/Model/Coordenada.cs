/*
 * Position record in which Latitude and Longitude are doubles, while altitude, the two accuracies,
 * speed and course are kept as text. IsUnknown is a separate bool flag.
 */
namespace DORDAVIO.Model
{
    public class Coordenada
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Altitude { get; set; }

        public string HorizontalAccuracy { get; set; }

        public string VerticalAccuracy { get; set; }

        public string Speed { get; set; }

        public string Course { get; set; }

        public bool IsUnknown { get; set; }
    }
}
