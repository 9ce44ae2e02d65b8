/*
 * Holds the shared settings for service classes: the fixed URIs and application name, plus the
 * database context, app version and token given at construction. It builds the header dictionary
 * that the RestCommunicationService.Post methods accept and offers connectivity checks through
 * Plugin.Connectivity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using MobileFramework.DataAccess;

namespace DorsaTia.Service
{
    public class ServiceBase
    {
        protected const string POST_URI = "https://mobile.checkin-host.example/post.php";
        protected const string SERVICE_URI = "https://www.checkin-host.example";
        protected const string APPLICATION_NAME = "VelremexCheckinApp";

        public ServiceBase(DataAccessContext dbContext, string appVersion, string athorizationToken)
        {
            DBContext = dbContext;
            AppVersion = appVersion;
            AthorizationToken = athorizationToken;
        }

        protected string AppVersion { get; private set; }

        public DataAccessContext DBContext { get; set; }

        public string AthorizationToken { get; set; }

        /// <summary>
        /// Builds a new dictionary on each call, so a token changed through the public setter is
        /// picked up by the next request. A null AppVersion or token is stored as a null value.
        /// </summary>
        protected Dictionary<string, string> GetHeaders()
        {
            var header = new Dictionary<string, string>();

            header.Add("ApplicationVersion", AppVersion);
            header.Add("ApplicationName", APPLICATION_NAME);
            header.Add("AuthorizationToken", AthorizationToken);

            return header;
        }

        public static bool IsWifiConnected
        {
            get
            {
                // A null ConnectionTypes list counts as no Wi-Fi rather than throwing.
                return CrossConnectivity.Current.ConnectionTypes != null ?
                    CrossConnectivity.Current.ConnectionTypes.Contains(Plugin.Connectivity.Abstractions.ConnectionType.WiFi) :
                    false;
            }
        }

        public async Task<bool> IsConnected(string uri)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Probes port 80 of the uri with a 5000 ms timeout. This runs only when the device
                // reports a network; otherwise false is returned without probing.
                return await CrossConnectivity.Current.IsRemoteReachable(uri, 80, 5000);
            }

            return false;
        }
    }
}
