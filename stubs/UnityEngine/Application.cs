// Stand-in for Unity's Application (the Unity engine is not here): paths beside the program, Quit, the log event and the language.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34, Ukrainian = 38, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The StreamingAssets folder beside the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// A fixed folder in this stub; Unity builds the path from the company and product names.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                return Path.Combine(root, "unity3d", "Game");
            }
        }

        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>The user's language, from the system culture; the host may set it.</summary>
        public static SystemLanguage systemLanguage { get; set; } = DetectLanguage();

        /// <summary>Host-facing: true once Quit was called.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Sends OnApplicationQuit to the behaviours of active objects, saves PlayerPrefs and sets QuitRequested.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            // Unlike Unity's Quit, nothing ends the process here; the host has to watch
            // QuitRequested.
            foreach (MonoBehaviour mb in EngineLoop.s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy && !mb.m_gameObject.IsAsset)
                    Messages.Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception) { /* a failing listener must not break logging */ }
            }
        }

        static SystemLanguage DetectLanguage()
        {
            // Only twelve languages are recognised here, and any other culture gives Unknown;
            // Unity knows many more.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "en": return SystemLanguage.English;
                case "ru": return SystemLanguage.Russian;
                case "uk": return SystemLanguage.Ukrainian;
                case "de": return SystemLanguage.German;
                case "fr": return SystemLanguage.French;
                case "es": return SystemLanguage.Spanish;
                case "it": return SystemLanguage.Italian;
                case "pt": return SystemLanguage.Portuguese;
                case "pl": return SystemLanguage.Polish;
                case "ja": return SystemLanguage.Japanese;
                case "ko": return SystemLanguage.Korean;
                case "zh": return SystemLanguage.Chinese;
                default: return SystemLanguage.Unknown;
            }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            QuitRequested = false;
            systemLanguage = DetectLanguage();
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
