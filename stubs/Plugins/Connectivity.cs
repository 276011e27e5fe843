// Stand-in for the Plugin.Connectivity package: the phone's online state, which a test or the example sets.
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; set; } = new CrossConnectivity();

        public bool IsConnected { get; set; } = true;

        // Every host is reachable while the phone is online.
        public Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000) => Task.FromResult(IsConnected);
    }
}
