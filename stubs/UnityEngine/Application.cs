// Stand-in for UnityEngine.Application: product facts, the data folder, scene loading and quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string _persistentDataPath;
        /// <summary>
        /// Writable here; Unity's version is read-only.
        /// </summary>
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "ZombieShooter";
        public static string bundleIdentifier { get; set; } = "com.game.zombieshooter";
        public static int targetFrameRate { get; set; } = 50;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isEditor
        {
            get { return false; }
        }

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    _persistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            // Unity's persistentDataPath is read-only; here it can be set, and otherwise comes
            // from an environment variable or the local application data folder.
            set { _persistentDataPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { return Resources.root; }
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL; Unity hands it to the system to open.
            Debug.Log("OpenURL: " + url);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return SceneManagement.SceneManager.LoadSceneAsync(levelName);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
