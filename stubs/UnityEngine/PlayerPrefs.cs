// Stand-in for UnityEngine.PlayerPrefs, kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;
        static string _loadedFrom;

        public static string path
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (_prefs == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _prefs = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return _prefs;
            }
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
        }

        /// <summary>
        /// Changes reach the file only here, and nothing calls Save at exit, whereas Unity writes
        /// preferences itself when the application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
        }
    }
}
