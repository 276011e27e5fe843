// Stand-in for the Plugin.Geolocator package: the phone's current position, which a test or the example sets.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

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
        public static CrossGeolocator Current { get; set; } = new CrossGeolocator();

        // Where the phone is (null: no fix).
        public Position Position { get; set; }

        // Location access is asked for first (refused: the request fails); without a fix it waits out its timeout.
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (!CrossPermissions.Current.Pedir(Permission.Location))
                throw new UnauthorizedAccessException("Location permission denied");
            if (Position != null)
                return Position;
            await Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, token ?? CancellationToken.None);
            throw new TaskCanceledException();
        }
    }
}
