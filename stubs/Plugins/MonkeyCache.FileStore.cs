// Stand-in for MonkeyCache.FileStore (Barrel): a key/value store on disk with expiry, one JSON file
// per key under <data folder>/<ApplicationId>/MonkeyCacheFS. An expired entry counts as absent.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MonkeyCache.FileStore
{
    public interface IBarrel
    {
        bool Exists(string key);
        void Add<T>(string key, T data, TimeSpan expireIn);
        T Get<T>(string key);
    }

    public class Barrel : IBarrel
    {
        static readonly Barrel current = new Barrel();
        readonly object gate = new object();

        public static string ApplicationId { get; set; }

        public static IBarrel Current => current;

        static string PathOf(string key)
        {
            var folder = Path.Combine(Plugin.Settings.CrossSettings.DataFolder, ApplicationId, "MonkeyCacheFS");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Uri.EscapeDataString(key) + ".json");
        }

        JObject Entry(string key)
        {
            lock (gate)
            {
                var path = PathOf(key);
                if (!File.Exists(path))
                    return null;
                var entry = JObject.Parse(File.ReadAllText(path));
                // In MonkeyCache.FileStore, Exists and Get still return an expired entry unless
                // AutoExpire is set; this stub drops it as soon as it expires.
                return entry.Value<DateTime>("ExpiresUtc") > DateTime.UtcNow ? entry : null;
            }
        }

        public bool Exists(string key) => Entry(key) != null;

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new JObject
            {
                ["ExpiresUtc"] = DateTime.UtcNow.Add(expireIn),
                ["Data"] = JToken.FromObject(data)
            };
            lock (gate)
                File.WriteAllText(PathOf(key), entry.ToString(Formatting.None));
        }

        public T Get<T>(string key)
        {
            var entry = Entry(key);
            return entry == null ? default(T) : entry["Data"].ToObject<T>();
        }
    }
}
