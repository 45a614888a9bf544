// Stand-in for Xam.Plugins.Settings (Plugin.Settings; the package is not served here): the app's settings, kept in
// the app's private storage, the JSON file Settings.json in LocalApplicationData (the folder of the app's SQLite
// file). The host or a test presets a setting with CrossSettings.Current.AddOrUpdateValue before launch.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);

        string GetValueOrDefault(string key, string defaultValue);

        void AddOrUpdateValue(string key, bool value);

        void AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            readonly object gate = new object();

            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Settings.json");

            static JObject Load() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

            T Get<T>(string key, T defaultValue)
            {
                lock (gate)
                {
                    var token = Load()[key];
                    return token == null ? defaultValue : token.ToObject<T>();
                }
            }

            void Set(string key, JToken value)
            {
                lock (gate)
                {
                    var values = Load();
                    values[key] = value;
                    File.WriteAllText(FilePath, values.ToString());
                }
            }

            public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);

            public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);

            public void AddOrUpdateValue(string key, bool value) => Set(key, new JValue(value));

            public void AddOrUpdateValue(string key, string value) => Set(key, new JValue(value));
        }
    }
}
