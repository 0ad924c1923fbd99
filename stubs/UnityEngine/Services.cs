// Stand-in for the Unity engine's services: input fed by the player, time, screen, application, PlayerPrefs
// kept in a file, Resources with blank placeholders for missing art, logging, crash reports, device id and
// GUILayout buttons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only three keys are defined here, where Unity's KeyCode names every key and mouse button.
    /// </summary>
    public enum KeyCode { None = 0, Space = 32, Escape = 27 }

    public enum RuntimePlatform { WindowsEditor, Android }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Nothing in this stub ever fills inputString, so it stays empty. Unity gives the
        /// characters typed during the frame.
        /// </summary>
        public static string inputString { get; private set; } = string.Empty;

        /// <summary>
        /// Only button 0 answers, and only while a touch is set. Unity reads the real mouse
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && touches.Length > 0; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        /// <summary>Player side: the fingers on the screen from the next frame on.</summary>
        public static void SetTouches(params Touch[] value)
        {
            foreach (Touch t in touches)
                if (!value.Any(v => v.fingerId == t.fingerId)) GUILayout.released = t.position;
            touches = value;
            if (value.Length > 0) mousePosition = value[0].position;
        }

        /// <summary>Player side: a key goes down or up in the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        internal static void EndFrame() { down.Clear(); up.Clear(); inputString = string.Empty; }
        internal static void Clear() { held.Clear(); EndFrame(); touches = new Touch[0]; }
    }

    public static class Time
    {
        public static float deltaTime = 1f / 30f;
        public static float timeScale = 1f;
        public static float time { get { return (float)Engine.time; } }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 800;
    }

    public static class Application
    {
        /// <summary>
        /// Starts as Android whatever the host is, where Unity reports the platform it actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;

        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>The named scene is built at the start of the next frame.</summary>
        public static void LoadLevel(string name) { Engine.RequestScene(name); }

        /// <summary>There is no renderer: writes a blank image superSize times the screen's size.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int w = Screen.width * Math.Max(1, superSize), h = Screen.height * Math.Max(1, superSize);
            using (FileStream file = File.Create(Path.Combine(PlayerPrefs.DataPath, filename)))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                byte[] header = new byte[13];
                WriteInt(header, 0, w);
                WriteInt(header, 4, h);
                header[8] = 8;
                WriteChunk(file, "IHDR", header);
                MemoryStream pixels = new MemoryStream();
                using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
                {
                    byte[] row = new byte[w + 1];
                    for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
                }
                WriteChunk(file, "IDAT", pixels.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[data.Length + 12];
            WriteInt(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xffffffff;
            for (int i = 4; i < b.Length - 4; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(b, b.Length - 4, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    /// <summary>Int, float and string keys kept in a file in the data folder, so they outlive the process.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string loadedFrom;

        /// <summary>The environment variable PLAYER_DATA, else a folder in the user's home.</summary>
        public static string DataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYER_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-player");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        private static string FilePath { get { return Path.Combine(DataPath, "prefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // The whole file is rewritten on every set. Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : 0;
        }

        public static float GetFloat(string key)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : 0f;
        }

        public static string GetString(string key)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : string.Empty;
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(loadedFrom, "{}");
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static GameObject prefabRoot;

        /// <summary>Player side: a prefab for Load, kept out of the scene under an inactive holder.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            if (prefabRoot == null)
            {
                prefabRoot = new GameObject("Prefabs");
                prefabRoot.SetActive(false);
                Object.DontDestroyOnLoad(prefabRoot);
            }
            prefab.transform.parent = prefabRoot.transform;
            prefabs[path] = prefab;
        }

        /// <summary>
        /// A registered prefab; else Resources/&lt;path&gt;.json as a TextAsset; else missing art: a blank
        /// placeholder named by its path, an AudioClip of a second's silence under Sounds/, else a Texture.
        /// </summary>
        public static Object Load(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab)) return prefab;
            Object asset;
            if (loaded.TryGetValue(path, out asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            // A path with no asset becomes a cached placeholder here, unlike Unity, whose Load
            // returns null for it.
            if (File.Exists(file)) asset = new TextAsset { name = path, text = File.ReadAllText(file) };
            else if (path.StartsWith("Sounds/")) asset = new AudioClip { name = path };
            else asset = new Texture { name = path };
            loaded[path] = asset;
            return asset;
        }

        internal static void Clear()
        {
            loaded.Clear();
            prefabs.Clear();
            prefabRoot = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>The files in the data folder's crashes/ folder, oldest first.</summary>
    public sealed class CrashReport
    {
        public DateTime time;
        public string text;

        public static CrashReport[] reports
        {
            get
            {
                string folder = Path.Combine(PlayerPrefs.DataPath, "crashes");
                if (!Directory.Exists(folder)) return new CrashReport[0];
                return Directory.GetFiles(folder)
                    .Select(f => new CrashReport { time = WholeSeconds(File.GetLastWriteTime(f)), text = File.ReadAllText(f) })
                    .OrderBy(r => r.time).ToArray();
            }
        }

        public static CrashReport lastReport { get { return reports.LastOrDefault(); } }

        private static DateTime WholeSeconds(DateTime t) { return new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, t.Kind); }
    }

    public static class SystemInfo
    {
        /// <summary>A stable id of the machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : string.Empty;
                return id.Length > 0 ? id : Environment.MachineName;
            }
        }
    }

    /// <summary>Buttons stack from the screen's top left; a tap released inside one makes its next call return true.</summary>
    public static class GUILayout
    {
        public const int ButtonWidth = 200, ButtonHeight = 24;
        internal static Vector2? released;
        private static int count;
        private static readonly List<string> drawn = new List<string>();
        public static List<string> Drawn { get; private set; } = new List<string>();

        public static bool Button(string text)
        {
            // The rectangle is a fixed 200 by 24 whatever the text. Unity sizes a layout button to
            // its text and style.
            Rect r = new Rect(0, Screen.height - (count + 1) * ButtonHeight, ButtonWidth, ButtonHeight);
            count++;
            drawn.Add(string.Format(CultureInfo.InvariantCulture, "[{0}] at {1:F0} {2:F0}", text, r.x + r.width / 2, r.y + r.height / 2));
            if (released.HasValue && r.Contains(released.Value))
            {
                released = null;
                return true;
            }
            return false;
        }

        internal static void BeginFrame() { count = 0; drawn.Clear(); }
        internal static void EndFrame() { released = null; Drawn = new List<string>(drawn); }
    }
}
