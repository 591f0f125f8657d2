// Stand-in for Unity's runtime services (Unity is not here): Time on the simulated clock,
// Input fed by the host, Screen, Debug printing one line per call, Application scene loading,
// SystemInfo, Resources (registered prefabs, then text files under Resources/), and WWW and
// AssetBundle over a local folder that stands in for the bundle server and cache (a folder
// opens as one bundle at a time, until that bundle is unloaded).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float time;
        public static float timeScale = 1f;
        static float s_Real;

        public static float realtimeSinceStartup
        {
            get { return s_Real; }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            s_Real += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            timeScale = 1f;
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        internal static bool s_MouseNow;
        internal static Vector3 s_MousePosition;
        internal static Touch[] s_Touches = new Touch[0];
        static bool s_MouseBefore;
        static bool s_Down;
        static bool s_Up;
        static bool s_Held;

        internal static void BeginFrame()
        {
            s_Down = s_MouseNow && !s_MouseBefore;
            s_Up = !s_MouseNow && s_MouseBefore;
            s_Held = s_MouseNow;
            s_MouseBefore = s_MouseNow;
        }

        /// <summary>
        /// Only button 0 is tracked, so any other index gives false, while Unity also reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_Up;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Held;
        }

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and writable; Unity's Screen.width and height are read-only and
        /// report the real window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Log.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            EngineHost.Log.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Log.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Empty body: nothing is drawn, whereas Unity draws the ray in the Scene view for the
        /// given duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown
    }

    /// <summary>
    /// Empty here, while Unity's AsyncOperation reports isDone and progress; LoadLevelAsync returns
    /// an object that carries no load state.
    /// </summary>
    public class AsyncOperation
    {
    }

    public static class Application
    {
        static readonly string[] s_IsoCodes =
        {
            "af", "ar", "eu", "be", "bg", "ca", "zh", "cs", "da", "nl", "en", "et", "fo", "fi", "fr",
            "de", "el", "he", "hu", "is", "id", "it", "ja", "ko", "lv", "lt", "no", "pl", "pt", "ro",
            "ru", "sh", "sk", "sl", "es", "sv", "th", "tr", "uk", "vi"
        };

        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.RequestLoad(name);
            return new AsyncOperation();
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Assembly-CSharp");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(lang))
                {
                    lang = Environment.GetEnvironmentVariable("LANG");
                }
                if (string.IsNullOrEmpty(lang) || lang.Length < 2)
                {
                    return SystemLanguage.Unknown;
                }
                string code = lang.Substring(0, 2).ToLowerInvariant();
                if (code == "nb" || code == "nn")
                {
                    code = "no";
                }
                int index = Array.IndexOf(s_IsoCodes, code);
                return index < 0 ? SystemLanguage.Unknown : (SystemLanguage)index;
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                {
                    if (File.Exists(file))
                    {
                        return File.ReadAllText(file).Trim();
                    }
                }
                return Environment.MachineName;
            }
        }
    }

    public class TextAsset : Object
    {
        public string text = string.Empty;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            Object found = Engine.LoadPrefab(path);
            if (found == null)
            {
                found = AssetBundle.LoadText(Path.Combine(AppContext.BaseDirectory, "Resources"), path);
            }
            return found != null && type.IsInstanceOfType(found) ? found : null;
        }
    }

    public class AssetBundle : Object
    {
        internal static HashSet<string> s_Loaded = new HashSet<string>();
        string m_Folder;

        internal AssetBundle(string folder)
        {
            m_Folder = folder;
            s_Loaded.Add(folder);
        }

        /// <summary>
        /// The argument is ignored and only the folder's loaded mark is cleared, while Unity given
        /// true also destroys objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(m_Folder);
        }

        internal static TextAsset LoadText(string folder, string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
            }
            return null;
        }

        public Object Load(string name, Type type)
        {
            Object found = LoadText(m_Folder, name);
            return found != null && type.IsInstanceOfType(found) ? found : null;
        }
    }

    public class WWW : IDisposable
    {
        public string error;
        public AssetBundle assetBundle;
        /// <summary>
        /// Fixed at true; in Unity isDone stays false until the download or cache load finishes.
        /// </summary>
        public bool isDone = true;

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string folder = url.StartsWith("file://") ? url.Substring(7) : url;
            WWW www = new WWW();
            if (AssetBundle.s_Loaded.Contains(folder))
            {
                www.error = "The bundle " + url + " can't be loaded: it is already loaded";
            }
            else if (Directory.Exists(folder))
            {
                www.assetBundle = new AssetBundle(folder);
            }
            else
            {
                www.error = "Couldn't open bundle " + url + " (version " + version + ")";
            }
            return www;
        }

        public void Dispose()
        {
            assetBundle = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is ignored, while Unity shows it above the field in the Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }
}
