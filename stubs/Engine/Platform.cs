// Stand-in for the Unity engine's platform services (UnityEngine): time, input set by the host,
// application settings, the console, PlayerPrefs kept in a file, and Resources read from
// Assets/Resources beside the binaries. Written from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>What the player's fingers and mouse do, as the host sets it before each frame.</summary>
    public static class Input
    {
        public static readonly List<Touch> touches = new List<Touch>();
        public static bool mouseButtonDown;
        public static bool mouseButtonHeld;
        public static Vector3 mousePosition;

        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index) => touches[index];

        /// <summary>
        /// Only button 0 is ever reported; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;

        public static bool GetMouseButton(int button) => button == 0 && mouseButtonHeld;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    /// <summary>Set by the host; by default a player build on this machine, in its own language.</summary>
    public static class Application
    {
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
        public static SystemLanguage systemLanguage { get; set; } = FromCulture(CultureInfo.CurrentUICulture);

        /// <summary>"Chinese (Simplified)" gives ChineseSimplified; a language with no member gives Unknown.</summary>
        internal static SystemLanguage FromCulture(CultureInfo culture)
        {
            while (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
            string english = culture.EnglishName.Replace(" (", "").Replace(")", "");
            return Enum.TryParse(english, out SystemLanguage language) ? language : SystemLanguage.Unknown;
        }
    }

    public static class SystemInfo
    {
        /// <summary>This machine's memory in megabytes.</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("exception: " + exception);
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // Only logs a line; in Unity this vibrates the device.
            Debug.Log("device: vibrate");
        }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Parses whatever string is stored, so a number saved with SetString is read back;
            // Unity stores the type and returns the default for a key not set by SetInt.
            return Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string s) ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Unity instead holds changes in memory until PlayerPrefs.Save or a normal quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Assets from Assets/Resources beside the binaries, by path without extension.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && Fits(typeof(T), f));
            return file == null ? null : (T)LoadFile(typeof(T), file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => Fits(typeof(T), f)).OrderBy(f => f).Select(f => (T)LoadFile(typeof(T), f)).ToArray();
        }

        static bool Fits(Type type, string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(TextAsset)) return ext == ".txt" || ext == ".json" || ext == ".bytes";
            if (type == typeof(AudioClip)) return ext == ".wav" || ext == ".mp3" || ext == ".ogg";
            if (type == typeof(Sprite) || type == typeof(Texture2D)) return ext == ".png" || ext == ".jpg";
            return type == typeof(Object);
        }

        static Object LoadFile(Type type, string file)
        {
            string key = type.Name + ":" + file;
            if (!loaded.TryGetValue(key, out Object asset))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (type == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file) };
                else if (type == typeof(AudioClip)) asset = new AudioClip();
                else if (type == typeof(Sprite)) asset = new Sprite();
                else asset = new Texture2D(File.ReadAllBytes(file));
                asset.name = name;
                loaded[key] = asset;
            }
            return asset;
        }
    }
}
