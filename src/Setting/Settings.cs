namespace Torritix.Services.PHome.Setting
{
    /// <summary>
    /// The service's settings, set by the program that uses the library; each is null until then.
    /// </summary>
    public class Settings
    {
        private static Settings ourInstance = new Settings();

        public static Settings GetInstance()
        {
            return ourInstance;
        }

        /// <summary>
        /// Gets or sets the folder that holds conf\.
        /// </summary>
        public string InstallDir { get; set; }

        /// <summary>
        /// Gets or sets the Npgsql connection string of the service's database.
        /// </summary>
        public string ConnectionString { get; set; }
    }
}
