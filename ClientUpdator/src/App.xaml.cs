using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows;

namespace ClientUpdator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set by DeviceService.DeviceLoginAsync, and null until then.
        /// </summary>
        public static string DeviceToken { get; set; }
        public static string BaseUrl { get; set; } = "https://api.accounting.example";
        /// <summary>
        /// True asks the update server for beta versions too.
        /// </summary>
        public static bool GetBetaVersion { get; set; }
        /// <summary>
        /// Key of the update package's files, read by StringHelper.DecryptString(string).
        /// </summary>
        public static string PackageKey { get; set; }

        /// <summary>
        /// Reads ClientUpdator.json beside the program; a missing file or key keeps the default.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            var settingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientUpdator.json");
            if (File.Exists(settingsPath))
            {
                var settings = JObject.Parse(File.ReadAllText(settingsPath));
                BaseUrl = (string)settings["BaseUrl"] ?? BaseUrl;
                GetBetaVersion = (bool?)settings["GetBetaVersion"] ?? GetBetaVersion;
                PackageKey = (string)settings["PackageKey"] ?? PackageKey;
            }
            base.OnStartup(e);
        }
    }
}
