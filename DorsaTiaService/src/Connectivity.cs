using System.Threading.Tasks;

namespace DorsaTia.Service
{
    /// <summary>
    /// Whether the event server can be used now: the device is online and the server answers the
    /// probe that IsConnected makes.
    /// </summary>
    public class Connectivity : ServiceBase
    {
        public Connectivity() : base(null, string.Empty, string.Empty)
        {
        }

        public static bool IsServiceAvailable()
        {
            return Task.Run(() => new Connectivity().IsConnected(SERVICE_URI)).Result;
        }
    }
}
