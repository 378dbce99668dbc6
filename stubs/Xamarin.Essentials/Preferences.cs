// Stand-in for Xamarin.Essentials 0.8-preview Preferences (the served 1.8.1 build needs a phone):
// each shared container is a JSON file in DataFolder (the app's data folder, which the host or a
// test may set); the default container is "Preferences.json".
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value settings kept across app runs. Setting a string key to null removes it.
    /// </summary>
    public static class Preferences
    {
        private const string DefaultSharedName = "Preferences.json";

        private static readonly object _lock = new object();

        public static string DataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Renrador.Mobile");

        public static string Get(string key, string defaultValue) => GetValue(key, defaultValue, DefaultSharedName);

        public static int Get(string key, int defaultValue) => GetValue(key, defaultValue, DefaultSharedName);

        public static bool Get(string key, bool defaultValue) => GetValue(key, defaultValue, DefaultSharedName);

        public static string Get(string key, string defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);

        public static void Set(string key, string value) => SetValue(key, value, DefaultSharedName);

        public static void Set(string key, int value) => SetValue(key, value, DefaultSharedName);

        public static void Set(string key, bool value) => SetValue(key, value, DefaultSharedName);

        public static void Set(string key, string value, string sharedName) => SetValue(key, value, sharedName);

        private static T GetValue<T>(string key, T defaultValue, string sharedName)
        {
            lock (_lock)
            {
                var values = Load(sharedName);
                return values.TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
            }
        }

        private static void SetValue(string key, object value, string sharedName)
        {
            lock (_lock)
            {
                var values = Load(sharedName);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = JToken.FromObject(value);
                Directory.CreateDirectory(DataFolder);
                File.WriteAllText(Path.Combine(DataFolder, sharedName), values.ToString());
            }
        }

        private static JObject Load(string sharedName)
        {
            var path = Path.Combine(DataFolder, sharedName);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }
    }
}
