/*
 * Persists the last entered matricula across app runs through the cross-platform settings plugin,
 * under one fixed key.
 */
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace InfoGeoApp.Utils
{
    public static class Settings
    {
        const string LastUserSettingsKey = "last_email_key";
        private static readonly string SettingsDefault = string.Empty;

        /// <summary>
        /// Resolved from CrossSettings.Current on every access rather than cached.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string LastUsedMatricula
        {
            get
            {
                // Before any value has been stored, this returns an empty string.
                return AppSettings.GetValueOrDefault(LastUserSettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LastUserSettingsKey, value);
            }
        }
    }
}
