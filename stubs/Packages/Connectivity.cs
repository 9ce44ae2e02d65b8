// Stand-in for Xam.Plugin.Connectivity, which NuGet does not serve here. The device's link comes
// from the setting CONNECTIVITY: wifi (the default), other (online, not on Wi-Fi) or none
// (offline). IsRemoteReachable really opens a TCP connection, to BACKEND_URL's host and port when
// that is set.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        WiFi,
        Other
    }
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        private static string Link
        {
            get { return Environment.GetEnvironmentVariable("CONNECTIVITY") ?? "wifi"; }
        }

        public bool IsConnected
        {
            get { return Link != "none"; }
        }

        public IEnumerable<ConnectionType> ConnectionTypes
        {
            get
            {
                switch (Link)
                {
                    case "none":
                        return new ConnectionType[0];
                    case "other":
                        return new[] { ConnectionType.Other };
                    default:
                        return new[] { ConnectionType.WiFi };
                }
            }
        }

        public async Task<bool> IsRemoteReachable(string host, int port, int msTimeout)
        {
            var backend = Environment.GetEnvironmentVariable("BACKEND_URL");
            var target = new Uri(string.IsNullOrEmpty(backend) ? host : backend);
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(target.Host, string.IsNullOrEmpty(backend) ? port : target.Port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
