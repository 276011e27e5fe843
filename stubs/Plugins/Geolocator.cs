// Stand-in for the Plugin.Geolocator package: the phone's current position, which a test or the example sets.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public class CrossGeolocator : IGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        // Where the phone is (null: no fix).
        public Position Position { get; set; }

        // Without a fix the request waits out its timeout.
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (Position != null)
                return Position;
            await Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, token ?? CancellationToken.None);
            throw new TaskCanceledException();
        }
    }
}
