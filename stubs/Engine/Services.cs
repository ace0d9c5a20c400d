// Stand-in for the game engine's services: Time, Application, Screen, Input, GUI, Debug,
// PlayerPrefs (kept in a plain file), Resources, WWW (a real HTTP GET), AsyncOperation, the
// coroutine yield instructions and the asset types Texture, Texture2D and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>What OpenURL, ExternalEval and Quit asked for, kept for the host to show.</summary>
        public static List<string> OpenedUrls = new List<string>();
        public static List<string> EvaluatedScripts = new List<string>();
        public static bool QuitRequested;

        // The language of the machine's culture (LANG).
        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                if (culture.TwoLetterISOLanguageName == "iv") return SystemLanguage.Unknown;
                SystemLanguage lang;
                return Enum.TryParse(new CultureInfo(culture.TwoLetterISOLanguageName).EnglishName, out lang) ? lang : SystemLanguage.Unknown;
            }
        }

        public static void LoadLevel(string name) { Engine.QueueLoad(name, false, null); }
        public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true, null); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.QueueLoad(name, true, op);
            return op;
        }

        /// <summary>
        /// Unity opens the address in the system browser; here it is only logged and recorded.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); OpenedUrls.Add(url); }
        public static void ExternalEval(string script) { Debug.Log("ExternalEval " + script); EvaluatedScripts.Add(script); }
        /// <summary>
        /// The player does not stop here, as it would in Unity; the host has to act on
        /// QuitRequested.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
        public static bool showCursor = true;
        public static bool lockCursor;
    }

    /// <summary>Set by the host; key and mouse presses last one frame.</summary>
    public static class Input
    {
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<int> buttons = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(string name)
        {
            // Names are matched against KeyCode names ignoring case, so "space" works, but Unity
            // key names such as "left shift" never match. An unknown name gives false here, where
            // Unity throws an ArgumentException.
            foreach (var k in keys) if (string.Equals(k.ToString(), name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        public static bool GetMouseButtonDown(int button) { return buttons.Contains(button); }

        public static void PressKey(KeyCode key) { keys.Add(key); }
        public static void PressMouseButton(int button) { buttons.Add(button); }
        internal static void EndFrame() { keys.Clear(); buttons.Clear(); }
    }

    public static class GUI
    {
        private static string pressed;
        /// <summary>True in the frame the host presses the button with this text.</summary>
        public static bool Button(Rect position, string text) { return text == pressed; }
        public static void Press(string text) { pressed = text; }
        internal static void EndFrame() { pressed = null; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    /// <summary>Kept in a plain file whose path the host sets, one "key, type, value" line each.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static string path;

        public static void Load(string file)
        {
            path = file;
            values.Clear();
            if (file == null || !File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split('\t');
                if (parts.Length == 2) values[Unescape(parts[0])] = Unescape(parts[1]);
            }
        }

        public static void Save()
        {
            if (path == null) return;
            var sb = new StringBuilder();
            foreach (var pair in values) sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            File.WriteAllText(path, sb.ToString());
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void SetInt(string key, int value) { values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { values[key] = "s" + value; }
        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            int i;
            return values.TryGetValue(key, out v) && v.StartsWith("i") && int.TryParse(v.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return values.TryGetValue(key, out v) && v.StartsWith("s") ? v.Substring(1) : defaultValue;
        }
    }

    public static class Resources
    {
        private static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Registers a prefab or asset; a GameObject becomes an asset outside the scenes.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.asset)
            {
                go.asset = true;
                if (go.transform.parent == null) Engine.roots.Remove(go);
            }
            assets[path] = asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (assets.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (File.Exists(file) && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllText(file)) { name = path };
            return null;
        }
    }

    /// <summary>A real HTTP GET through the proxy that http_proxy names, if any.</summary>
    public class WWW
    {
        private readonly Task<byte[]> _task;
        private string _error;
        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
            _task = Task.Run(() => Fetch(url));
        }

        private byte[] Fetch(string address)
        {
            var handler = new HttpClientHandler();
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            if (string.IsNullOrEmpty(proxy)) handler.UseProxy = false;
            else handler.Proxy = new WebProxy(proxy);
            try
            {
                // A request that takes longer than five seconds fails with the exception's message
                // as its error; Unity's WWW has no such limit.
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) })
                using (var response = client.GetAsync(address).Result)
                {
                    if (!response.IsSuccessStatusCode) { _error = (int)response.StatusCode + " " + response.ReasonPhrase; return new byte[0]; }
                    return response.Content.ReadAsByteArrayAsync().Result;
                }
            }
            catch (Exception e)
            {
                _error = e.GetBaseException().Message;
                return new byte[0];
            }
        }

        public bool isDone { get { return _task.IsCompleted; } }
        internal bool WaitDone() { _task.Wait(); return true; }
        /// <summary>
        /// Reading error, bytes or text blocks the caller until the request finishes, while in
        /// Unity these properties do not wait for the download.
        /// </summary>
        public string error { get { WaitDone(); return _error; } }
        public byte[] bytes { get { WaitDone(); return _task.Result; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// The bytes are kept undecoded and the size stays 1 by 1, where Unity decodes PNG or JPG
        /// data into a texture of the image's size.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(1, 1) { name = url, bytes = bytes }; } }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public byte[] bytes = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        public readonly string text;
        public TextAsset(string text) { this.text = text; }
    }
}
