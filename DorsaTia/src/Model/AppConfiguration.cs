namespace DorsaTia.Model
{
    /// <summary>
    /// The app's settings, kept as JSON in Application.Properties by App.AppConfiguration.
    /// </summary>
    public class AppConfiguration
    {
        public bool WorkOffline { get; set; }
        public bool ViewOnly { get; set; }
    }
}
