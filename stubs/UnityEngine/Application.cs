// Stand-in for UnityEngine.Application: product facts, the data folder, scene loading and quit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static string _persistentDataPath;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "ZombieShooter";
        public static string bundleIdentifier { get; set; } = "com.game.zombieshooter";
        public static string identifier
        {
            get { return bundleIdentifier; }
        }
        public static int targetFrameRate { get; set; } = 50;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor
        {
            get { return false; }
        }
        public static bool isMobilePlatform
        {
            get { return false; }
        }
        public static bool isPlaying
        {
            get { return true; }
        }
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string lastOpenedURL { get; private set; }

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
            set { _persistentDataPath = value; }
        }

        public static string temporaryCachePath
        {
            get { return Path.Combine(persistentDataPath, "cache"); }
        }

        public static string dataPath
        {
            get { return Resources.root; }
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
            lastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return SceneManagement.SceneManager.LoadSceneAsync(levelName);
        }

        public static void LoadLevel(string levelName)
        {
            SceneManagement.SceneManager.LoadScene(levelName);
        }

        public static string loadedLevelName
        {
            get { return Engine.activeScene; }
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
