// Stand-in for Xam.Plugins.Settings (not served here): values kept as "key=value" lines in CrossSettings.FilePath,
// so they outlive a restart.
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static string FilePath { get; set; } = "settings.txt";
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            static string[] Lines() => File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];

            /// <summary>
            /// fileName is ignored here, so all keys share one file; the real plugin keeps a
            /// separate store per fileName.
            /// </summary>
            public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
            {
                var line = Lines().LastOrDefault(l => l.StartsWith(key + "="));
                return line == null ? defaultValue : line.Substring(key.Length + 1);
            }

            public bool AddOrUpdateValue(string key, string value, string fileName = null)
            {
                File.WriteAllLines(FilePath, Lines().Where(l => !l.StartsWith(key + "=")).Concat(new[] { key + "=" + value }));
                return true;
            }
        }
    }
}
