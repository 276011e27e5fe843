/*
 * Gates asynchronous work on network availability. Execute runs the supplied delegate only after
 * CheckConnection reports the device online and the ping host reachable, and it returns an (Error,
 * Result) pair instead of throwing when offline.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DORDAVIO.Common
{
    public class HelperService : IHelperService
    {
        private const string URL_PING = "";

        /// <summary>
        /// The host is probed on port 80 with a 5000 ms timeout, so a slow host counts as
        /// unreachable.
        /// </summary>
        public async Task<bool> CheckConnection(string url)
        {
            //check if connected to internet first else dont try
            if (!CrossConnectivity.Current.IsConnected)
                return false;

            //now check if this host is available
            return await CrossConnectivity.Current.IsRemoteReachable(url, 80, 5000);
        }

        public async Task<(string Error, T Result)> Execute<T>(Func<Task<T>> action)
        {
            if (await CheckConnection(URL_PING))
            {
                // Exceptions thrown by the action itself are not caught here and reach the caller.
                var result = await action();
                return (null, result);
            }
            else
            {
                // Offline callers get this message with default(T), such as null for a reference
                // type or 0 for int, so check Error before using Result.
                return ("no hay internet", default(T));
            }
        }
    }
}
