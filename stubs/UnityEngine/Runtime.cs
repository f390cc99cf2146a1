// Stand-in for the Unity engine's runtime services: Application, Input, Resources (read from the
// Resources folder beside the build), JsonUtility (public fields), PlayerPrefs (kept on disk under
// persistentDataPath), Debug, GUI labels, scene loading, Analytics events, AssetBundle (a plain text
// format, see AssetBundle) and AndroidJavaObject answering android.os.StatFs from the real disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>A setting: UNITY_PERSISTENT_DATA_PATH, else a folder under the system's temp folder.</summary>
        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "colouring-books-data");
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>
        /// A plain field fixed at Android, where Unity reports the running platform through a
        /// read-only property.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0";
        /// <summary>
        /// Nothing is opened here: the URL is recorded in Engine.OpenedURLs and logged, where Unity
        /// hands it to the system browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.OpenedURLs.Add(url); Debug.Log("[OpenURL] " + url); }
        /// <summary>
        /// Only sets Engine.QuitRequested and the program keeps running, unlike Unity, which closes
        /// the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    /// <summary>Input state that the host sets; a pressed key or button counts as down for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        static int pressFrame = -1;
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k) && Time.frameCount == pressFrame; }
        public static bool GetKey(KeyCode k) { return held.Contains(k) || GetKeyDown(k); }
        /// <summary>Host: the key is down during the next frame.</summary>
        public static void Press(KeyCode k) { if (pressFrame != Time.frameCount + 1) down.Clear(); down.Add(k); pressFrame = Time.frameCount + 1; }
        /// <summary>Host: a tap (left mouse button) at a screen point during the next frame.</summary>
        public static void Tap(Vector3 screenPoint) { mousePosition = screenPoint; Press(KeyCode.Mouse0); }
        internal static void Reset() { down.Clear(); held.Clear(); mousePosition = Vector3.zero; pressFrame = -1; }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Reads src/Resources as copied beside the build; text files load as TextAsset.</summary>
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>
        /// Every matching file is read as text into a TextAsset, so a request for a texture, clip
        /// or prefab gives null here, where Unity loads that asset.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null) return null;
            var asset = new TextAsset(File.ReadAllText(file)) { RawName = Path.GetFileName(path) };
            return type.IsInstanceOfType(asset) ? asset : null;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            IgnoreReadOnlyProperties = true,
        };
        /// <summary>Fills public fields; throws ArgumentException on text that is not JSON, as Unity does.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            // Properties with public setters are filled too, whereas Unity's JsonUtility fills
            // serialized fields only.
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.json, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string file;
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || f != file)
                {
                    file = f;
                    values = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(f)) : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        static void Set(string key, object v)
        {
            // Each set rewrites the whole file at once, while Unity keeps changes in memory until
            // Save or a normal quit.
            Values[key] = JsonSerializer.SerializeToElement(v);
            Save();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
        }
        public static void SetString(string key, string v) { Set(key, v); }
        public static void SetFloat(string key, float v) { Set(key, v); }
        public static void SetInt(string key, int v) { Set(key, v); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string def) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float def) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : def; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int def) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out var i) ? i : def; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }

    public static class Debug
    {
        /// <summary>Host setting: false keeps the console quiet (tests).</summary>
        public static bool Echo = true;
        public static readonly List<string> Errors = new List<string>();
        public static void Log(object message) { if (Echo) Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { if (Echo) Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        /// <summary>
        /// Every error is also kept in Errors for the host; the overloads taking a context ignore
        /// it.
        /// </summary>
        public static void LogError(object message) { Errors.Add(message + ""); if (Echo) Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { LogError(e); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
    public static class GUI
    {
        /// <summary>The labels drawn this frame, for the host to read.</summary>
        public static readonly List<string> Labels = new List<string>();
        static int frame = -1;
        public static void Label(Rect r, string text) { Label(r, text, null); }
        /// <summary>
        /// Nothing is drawn and the rect and style are ignored; the text only goes into Labels,
        /// which empties on the first label of each new frame.
        /// </summary>
        public static void Label(Rect r, string text, GUIStyle style)
        {
            if (frame != Time.frameCount) { Labels.Clear(); frame = Time.frameCount; }
            Labels.Add(text);
        }
    }

    /// <summary>
    /// A bundle is plain text: the first line "AssetBundle", then one asset a line:
    /// "clip NAME SECONDS", "prefab NAME", "scene NAME", "bundle NAME HASH" (a manifest entry).
    /// Anything else does not load (LoadFromMemory returns null), as a corrupt file would not.
    /// </summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        internal readonly List<string[]> entries = new List<string[]>();

        public static AssetBundle LoadFromMemory(byte[] data)
        {
            var lines = Encoding.UTF8.GetString(data ?? new byte[0]).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            if (lines.Length == 0 || lines[0] != "AssetBundle") return null;
            var b = new AssetBundle();
            foreach (var l in lines.Skip(1)) b.entries.Add(l.Split(' '));
            loaded.Add(b);
            return b;
        }
        internal static void UnloadAll() { loaded.Clear(); }

        public bool Contains(string name) { return entries.Any(e => e[1] == name); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type)
        {
            var e = entries.FirstOrDefault(x => x.Length > 1 && x[1] == name && x[0] != "scene" && x[0] != "bundle");
            Object asset = null;
            if (e != null && e[0] == "clip") asset = AudioClip.Create(e[1], (int)(float.Parse(e[2], System.Globalization.CultureInfo.InvariantCulture) * 44100), 1, 44100, false);
            else if (e != null && e[0] == "prefab") asset = Engine.Prefab(e[1]);
            else if (name == "AssetBundleManifest" && entries.Any(x => x[0] == "bundle"))
                asset = new AssetBundleManifest(entries.Where(x => x[0] == "bundle").ToDictionary(x => x[1], x => x.Length > 2 ? x[2] : ""));
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name, type) }; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        /// <summary>
        /// Only removes the bundle from the loaded list; the argument is ignored, unlike Unity,
        /// where true also destroys objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); }
    }
    public class AssetBundleRequest : AsyncOperation { public Object asset; }
    /// <summary>
    /// Holds any text as given rather than a 128-bit value, so Parse accepts any string and
    /// ToString returns it unchanged.
    /// </summary>
    public struct Hash128
    {
        readonly string value;
        public Hash128(string v) { value = v; }
        public override string ToString() { return value ?? ""; }
        public static Hash128 Parse(string v) { return new Hash128(v); }
    }
    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string> hashes;
        internal AssetBundleManifest(Dictionary<string, string> hashes) { this.hashes = hashes; RawName = "AssetBundleManifest"; }
        public Hash128 GetAssetBundleHash(string name) { return new Hash128(hashes.TryGetValue(name, out var h) ? h : null); }
    }

    /// <summary>Answers only android.os.StatFs(path): block size and available blocks of the real disk.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        readonly object[] args;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; this.args = args; }
        public T Call<T>(string method, params object[] a)
        {
            if (className != "android.os.StatFs") throw new NotSupportedException(className);
            var path = Path.GetFullPath((string)args[0]);
            // Creates the folder if missing, which StatFs does not; block size is fixed at 4096,
            // and available blocks are free space over 4096, capped at int.MaxValue.
            Directory.CreateDirectory(path);
            var drive = DriveInfo.GetDrives().Where(d => path.StartsWith(d.RootDirectory.FullName)).OrderBy(d => d.RootDirectory.FullName.Length).Last();
            const int block = 4096;
            object r = method == "getBlockSize" ? block : method == "getAvailableBlocks" ? (int)Math.Min(int.MaxValue, drive.AvailableFreeSpace / block) : throw new NotSupportedException(method);
            return (T)r;
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// Always true here; Unity reports whether the scene has finished loading.
        /// </summary>
        public bool isLoaded { get { return true; } }
    }
    /// <summary>Loads what the host registered for a scene name (Engine.RegisterScene), at the end of the frame.</summary>
    public static class SceneManager
    {
        internal static Scene active = new Scene { name = "Main" };
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string name) { LoadSceneAsync(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { LoadSceneAsync(name, mode); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation { isDone = false };
            if (!Engine.HasScene(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); op.isDone = true; return op; }
            Engine.QueueScene(name, mode == LoadSceneMode.Additive, op);
            return op;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum Gender { Male, Female, Unknown }
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }
    /// <summary>Records each event for the host to read.</summary>
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();
        public static int BirthYear;
        public static Gender UserGender;
        /// <summary>
        /// Events are only recorded in Events, nothing is sent, and every call reports Ok.
        /// </summary>
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data) { Events.Add((name, data)); return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string name) { Events.Add((name, null)); return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserBirthYear(int year) { BirthYear = year; return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserGender(Gender g) { UserGender = g; return AnalyticsResult.Ok; }
    }
}
