// Stand-in for Xam.Plugin.Version, which NuGet does not serve here: the running program's version.
using System.Reflection;

namespace Version.Plugin
{
    public class CrossVersion
    {
        public static CrossVersion Current { get; } = new CrossVersion();

        public string Version
        {
            get { return Assembly.GetEntryAssembly()?.GetName().Version?.ToString(); }
        }
    }
}
