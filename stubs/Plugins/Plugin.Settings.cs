// Stand-in for Plugin.Settings (CrossSettings): the app's settings, kept as a JSON file
// (settings.json) in the app's data folder. DataFolder is that folder; the other file-based
// stand-ins (PCLStorage, MonkeyCache, Plugin.AudioRecorder, Plugin.Media) keep their files there too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Settings here are strings kept in settings.json under CrossSettings.DataFolder, read from
    /// the file on every get and rewritten whole on every set; the real plugin keeps them in the
    /// platform's preference store and has overloads for more value types.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        long GetValueOrDefault(string key, long defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, long value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly ISettings current = new FileSettings();

        /// <summary>The app's data folder (the host sets it with --data DIR).</summary>
        public static string DataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SalesAcademy");

        public static ISettings Current => current;
    }

    class FileSettings : ISettings
    {
        readonly object gate = new object();

        static string FilePath => Path.Combine(CrossSettings.DataFolder, "settings.json");

        Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        string Get(string key)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        bool Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(CrossSettings.DataFolder);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key) ?? defaultValue;

        public long GetValueOrDefault(string key, long defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : long.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        public bool AddOrUpdateValue(string key, long value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
