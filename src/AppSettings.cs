using System;
using System.IO;
using System.Web.Script.Serialization;

namespace FitmentDesk
{
    /// <summary>
    /// The user's settings, kept as JSON in %AppData%\FitmentDesk\settings.json. Load never
    /// throws: a missing or unreadable file gives the defaults.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// The key that the settings panel's demo button inserts. It opens the API's demo mode
        /// and is never counted as a purchased key.
        /// </summary>
        public const string DemoApiKey = "fitment_demo_key";

        /// <summary>
        /// Where Load and Save read and write. Tests point it at a file of their own.
        /// </summary>
        public static string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FitmentDesk", "settings.json");

        public string BaseUrl { get; set; } = "https://api.vehicle-data.example";
        public string ApiKey { get; set; } = "";
        public string Language { get; set; }
        /// <summary>"system", "light" or "dark".</summary>
        public string Theme { get; set; } = "system";
        public bool EnableLogging { get; set; }

        [ScriptIgnore]
        public bool HasApiKey => !string.IsNullOrWhiteSpace(ApiKey);

        /// <summary>
        /// True for a purchased key: any key that is set and is not the demo key.
        /// </summary>
        [ScriptIgnore]
        public bool IsVip => HasApiKey && ApiKey.Trim() != DemoApiKey;

        public static AppSettings Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    var loaded = new JavaScriptSerializer().Deserialize<AppSettings>(File.ReadAllText(FilePath));
                    if (loaded != null) return loaded;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("AppSettings.Load", ex);
            }
            return new AppSettings();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, new JavaScriptSerializer().Serialize(this));
        }
    }
}
