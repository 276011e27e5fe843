// Stand-in for the Xamarin.Forms.Maps package: positions, distances and map regions on a spherical Earth.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            // Stored unclamped here; Xamarin.Forms.Maps clamps latitude to ±90 and longitude to
            // ±180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public class MapSpan
    {
        const double MetrosPorGrado = 6371000 * Math.PI / 180;

        MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        // Half the north-south extent.
        public Distance Radius => new Distance(LatitudeDegrees / 2 * MetrosPorGrado);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double lat = 2 * radius.Meters / MetrosPorGrado;
            return new MapSpan(center, lat, lat / Math.Cos(center.Latitude * Math.PI / 180));
        }
    }
}
