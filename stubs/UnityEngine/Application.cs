// Part of the stand-in for the Unity engine.
using System;
using System.IO;

namespace UnityEngine
{
    // A desktop Linux player. The folders are set by the host (Host.SetPaths and friends); by default they lie
    // under <temp>/unity-standin/.
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string data, streaming, persistent, cache;

        public static event LogCallback logMessageReceived;

        static Application()
        {
            string root = Path.Combine(Path.GetTempPath(), "unity-standin");
            SetPaths(Path.Combine(root, "Data"), Path.Combine(Path.Combine(root, "Data"), "StreamingAssets"),
                Path.Combine(root, "persistent"), Path.Combine(root, "cache"));
            version = "1.0";
            identifier = "com.Company.ProductName";
            productName = "ProductName";
            companyName = "DefaultCompany";
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            runInBackground = true;
        }

        // Null keeps a folder as it is.
        internal static void SetPaths(string dataPath, string streamingAssetsPath, string persistentDataPath, string temporaryCachePath)
        {
            if (dataPath != null) data = Prepare(dataPath);
            if (streamingAssetsPath != null) streaming = Prepare(streamingAssetsPath);
            if (persistentDataPath != null) { persistent = Prepare(persistentDataPath); PlayerPrefs.ResetCache(); }
            if (temporaryCachePath != null) cache = Prepare(temporaryCachePath);
        }

        static string Prepare(string path)
        {
            string full = Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/');
            Directory.CreateDirectory(full);
            return full;
        }

        public static string dataPath { get { return data; } }
        public static string streamingAssetsPath { get { return streaming; } }
        public static string persistentDataPath { get { return persistent; } }
        public static string temporaryCachePath { get { return cache; } }

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Fixed here; in Unity's editor isEditor is true, and isPlaying is false outside play
        /// mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// These six are settable here; in Unity they are read-only.
        /// </summary>
        public static string version { get; set; }
        public static string identifier { get; set; }
        public static string productName { get; set; }
        public static string companyName { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only logs the address, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return levelName != null && SceneManagement.SceneManager.builders.ContainsKey(levelName); }
        /// <summary>
        /// Any non-negative index passes here; Unity checks it against the scenes in the build.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }
    }
}
