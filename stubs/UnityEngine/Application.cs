// Stand-in for Unity's Application: paths, language, frame rate, quit request and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Basque = 2, Catalan = 5, Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Greek = 16,
        Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Swedish = 35,
        Turkish = 37, ChineseSimplified = 40, ChineseTraditional = 41
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static bool HasLogListeners
        {
            get { return logMessageReceived != null; }
        }

        internal static void Dispatch(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static string persistentDataPath
        {
            get
            {
                string path = StandInEngine.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                // Unlike Unity's install data folder, this is a Data folder under the persistent
                // path, created on read.
                string path = Path.Combine(StandInEngine.PersistentDataPath, "Data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English; Unity reports the system's language.
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            StandInEngine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the link; Unity opens it.
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
