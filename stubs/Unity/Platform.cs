// Stand-in for the Unity engine (not rebuilt): Application, PlayerPrefs (a plain, editable text
// file in the host's data folder), Debug, Time, Input and Screen (set by the host each frame),
// the orthographic Camera, and SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { Android }
    public enum SystemLanguage { English, Korean }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum KeyCode { Escape }

    public static class Application
    {
        public static string version { get { return "1.99.01"; } }
        public static string identifier { get { return "com.brivevik.mergetops"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always reachable over a local network in this stub, unlike Unity, which reports the
        /// device's actual connection state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        /// <summary>The host's data folder: PlayerPrefs and saved games live here.</summary>
        public static string persistentDataPath { get; set; } = "data";

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                // Gives only Korean or English, chosen by the prefix of the LANG environment
                // variable, while Unity reads the operating system's language and knows many more.
                return lang.StartsWith("ko") ? SystemLanguage.Korean : SystemLanguage.English;
            }
        }

        /// <summary>
        /// Only logs the URL here, whereas Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e)
        {
            // Keeps only the first three stack-trace lines, trimmed and joined on one line, while
            // Unity logs the full exception.
            var trace = (e.StackTrace ?? "").Split('\n').Take(3).Select(l => l.Trim());
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " | " + string.Join(" | ", trace));
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)Engine.time; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 in this stub, while Unity reports the current window or display
        /// size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Input
    {
        static bool held, wasHeld, nextHeld;
        static Vector3 nextPosition;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 ever reads as pressed in this stub, while Unity also reports the right and
        /// middle buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        /// <summary>The host sets the pointer (screen pixels) for the coming frame.</summary>
        public static void SetPointer(Vector3 screenPosition, bool down) { nextPosition = screenPosition; nextHeld = down; }
        /// <summary>The host holds a key down for the coming frame only.</summary>
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            wasHeld = held;
            held = nextHeld;
            mousePosition = nextPosition;
            keys.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 1f;
        public int cullingMask = -1;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects())
                    if (go.tag == "MainCamera")
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                return null;
            }
        }

        float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * HalfWidth, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3(((w.x - p.x) / (2f * HalfWidth) + 0.5f) * Screen.width, ((w.y - p.y) / (2f * orthographicSize) + 0.5f) * Screen.height, w.z - p.z);
        }
        public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(s), new Vector3(0, 0, 1)); }
    }

    /// <summary>Kept in memory and written as "key&lt;TAB&gt;type&lt;TAB&gt;value" lines to prefs.txt in the
    /// data folder on Save and at quit; read back at start. The file may be edited by hand.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var part = line.Split('\t');
                        if (part.Length < 3) continue;
                        string v = Unescape(part[2]);
                        values[part[0]] = part[1] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : (object)v;
                    }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var sb = new StringBuilder();
            foreach (var kv in Values.OrderBy(k => k.Key, StringComparer.Ordinal))
            {
                string type = kv.Value is int ? "int" : "string";
                sb.Append(kv.Key).Append('\t').Append(type).Append('\t')
                  .Append(Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene changes at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The scripts import UnityEngine.UI but use none of it; this marker lets the import resolve.</summary>
    public static class NamespaceMarker { }
}
