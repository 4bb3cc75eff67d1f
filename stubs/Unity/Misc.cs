// Stand-in for the Unity engine (PlayerPrefs, Time, Screen, Application, Input, Debug, Resources, assets, audio/animation state, the Android bridge).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs are kept only in this dictionary and go to disk only through Save when FilePath is
        /// set, unlike Unity, which keeps them in platform storage.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string filePath;

        // The file the prefs are loaded from when set, and saved to on Save() (and on Application.Quit).
        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                values.Clear();
                if (value == null || !File.Exists(value)) return;
                foreach (var line in File.ReadAllLines(value))
                {
                    var p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string k = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                    values[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                }
            }
        }
        public static void Save()
        {
            if (filePath == null) return;
            File.WriteAllLines(filePath, values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
                Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
        internal static void ResetAll() { values.Clear(); filePath = null; }

        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0;
            frameCount = 0; fixedDeltaTime = 0.02f; timeScale = 1f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed and settable here, unlike Unity, where Screen.width and height are
        /// read-only and come from the device.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// This is a settable fixed value here, unlike Unity, where Application.version is
        /// read-only and comes from the player settings.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested { get; internal set; }
        /// <summary>
        /// This only prints the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Output?.Invoke("OpenURL: " + url);
        /// <summary>
        /// This prints a line, sets quitRequested and saves the prefs, but the program keeps
        /// running, unlike Unity, where the player shuts down.
        /// </summary>
        public static void Quit()
        {
            Engine.Output?.Invoke("Application.Quit");
            quitRequested = true;
            PlayerPrefs.Save();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, KeypadEnter = 271,
        LeftShift = 304, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
        public static bool anyKeyDown => Engine.keysDown.Count > 0;
    }

    public static class Debug
    {
        static string Str(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => Engine.Output?.Invoke(Str(message));
        /// <summary>
        /// The context object is ignored here, unlike Unity, which uses it to point at that object
        /// in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Engine.Output?.Invoke("Warning: " + Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Output?.Invoke("Error: " + Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Engine.LogException(e);
    }

    // Resources.Load gives a blank placeholder asset named by its path (the same one each time).
    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();
        public static Object Load(string path) => Load(path, typeof(Texture2D));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// This never returns null, unlike Unity, which returns null when no asset exists at the
        /// path.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((type, path), out var o) && o) return o;
            if (type == typeof(GameObject)) o = new GameObject(path, true);
            else if (type == typeof(Object) || type == typeof(Texture)) o = new Texture2D(2, 2);
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = path.Substring(path.LastIndexOf('/') + 1);
            return loaded[(type, path)] = o;
        }
    }

    // ---- assets, held as state ----
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }
    public class Texture2D : Texture
    {
        internal byte[] data;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        // Reads the size of a PNG; other data leaves the red 8 x 8 "missing" texture, as Unity does.
        public bool LoadImage(byte[] bytes)
        {
            data = bytes;
            if (bytes != null && bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
                return true;
            }
            width = height = 8;
            return false;
        }
    }
    public sealed class Sprite : Object { public Texture2D texture { get; internal set; } }
    /// <summary>
    /// The length is fixed at one second here, unlike Unity, where it is the clip's real length.
    /// </summary>
    public sealed class AudioClip : Object { public float length => 1f; }

    // ---- components kept as state ----
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// Only Stop clears this here, unlike Unity, where it also turns false when a clip that
        /// doesn't loop ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() { if (isActiveAndEnabled) isPlaying = true; }
        /// <summary>
        /// The delay is ignored here, and playback starts at once.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() => isPlaying = false;
    }
    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string lastState { get; private set; }
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void Play(string stateName) => lastState = stateName;
        public void Rebind() { parameters.Clear(); lastState = null; }
    }
    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        /// <summary>
        /// The clip name is ignored here, so the call always returns true, unlike Unity, which
        /// returns false when no clip has that name.
        /// </summary>
        public bool Play(string name) => Play();
        public void Stop() => isPlaying = false;
    }
    public sealed class LineRenderer : Behaviour
    {
        Vector3[] points = new Vector3[2];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int index, Vector3 p) => points[index] = p;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }
    public struct Ray
    {
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
    }

    // ---- the phone: a device stand-in that prints what the game asks of it ----
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (!(this is AndroidJavaClass)) Tell("new " + className, args);
        }
        protected static string Show(object a) => a switch
        {
            null => "null",
            string s => "\"" + s + "\"",
            AndroidJavaObject o => "<" + o.className + ">",
            _ => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture),
        };
        protected static void Tell(string what, object[] args) =>
            Engine.Output?.Invoke("Android: " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(Show)) + ")");
        static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name, true);
            if (typeof(T) == typeof(string)) return (T)(object)name.Substring(name.LastIndexOf('.') + 1);
            return default;
        }
        AndroidJavaObject(string name, bool quiet) { className = name; }

        public void Call(string method, params object[] args) => Tell(className + "." + method, args);
        public T Call<T>(string method, params object[] args) { Tell(className + "." + method, args); return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : Answer<T>(className + "." + method); }
        public void CallStatic(string method, params object[] args) => Tell(className + "." + method, args);
        public T CallStatic<T>(string method, params object[] args) { Tell(className + "." + method, args); return Answer<T>(className + "." + method); }
        public T Get<T>(string field) => Answer<T>(className + "." + field);
        public T GetStatic<T>(string field) => Answer<T>(className + "." + field);
        public void Set<T>(string field, T value) => Tell(className + "." + field + " =", new object[] { value });
        public void SetStatic<T>(string field, T value) => Tell(className + "." + field + " =", new object[] { value });
        /// <summary>
        /// This releases nothing here, unlike Unity, where Dispose frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
