// Stand-in for the Unity engine's platform services (UnityEngine): Debug, PlayerPrefs (a JSON file in the folder
// that the setting PLAYERPREFS_DIR names), JsonUtility (public fields by name), Screen, QualitySettings,
// AudioListener and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where the log lines go; the host prints them, tests may listen.</summary>
        public static event Action<string, LogType> LogWritten;

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (LogWritten != null)
                LogWritten(text, type);
            else
                Console.WriteLine(text);
        }

        public static void Log(object message) { Write(message, LogType.Log); }

        /// <summary>
        /// The context argument is ignored in this stub; in Unity it links the log entry to that
        /// object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(message, LogType.Log); }

        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogError(object message, Object context) { Write(message, LogType.Error); }

        public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonNode> prefs;
        private static string loadedFrom;

        private static string FilePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RacingGame");
                return Path.Combine(folder, "playerprefs.json");
            }
        }

        private static Dictionary<string, JsonNode> Prefs
        {
            get
            {
                string path = FilePath;
                if (prefs == null || loadedFrom != path)
                {
                    prefs = new Dictionary<string, JsonNode>();
                    loadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (var pair in JsonNode.Parse(File.ReadAllText(path)).AsObject())
                            prefs[pair.Key] = pair.Value?.DeepClone();
                    }
                }
                return prefs;
            }
        }

        public static void SetInt(string key, int value) { Prefs[key] = JsonValue.Create(value); }

        public static void SetFloat(string key, float value) { Prefs[key] = JsonValue.Create(value); }

        public static void SetString(string key, string value) { Prefs[key] = JsonValue.Create(value ?? string.Empty); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out JsonNode v) && v.GetValueKind() == JsonValueKind.Number ? (int)Number(v) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Prefs.TryGetValue(key, out JsonNode v) && v.GetValueKind() == JsonValueKind.Number ? (float)Number(v) : defaultValue;
        }

        private static double Number(JsonNode v) { return double.Parse(v.ToJsonString(), CultureInfo.InvariantCulture); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out JsonNode v) && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : defaultValue;
        }

        public static void DeleteAll() { Prefs.Clear(); }

        /// <summary>
        /// Only this call writes the file in this stub; Unity also saves PlayerPrefs by itself when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var json = new JsonObject();
            foreach (var pair in Prefs)
                json[pair.Key] = pair.Value?.DeepClone();
            File.WriteAllText(path, json.ToJsonString());
        }
    }

    /// <summary>As the engine's: the public (and [SerializeField]) fields by name, of [Serializable] types.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            object target = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
                return;
            JsonNode node = JsonNode.Parse(json);
            if (!(node is JsonObject obj))
                throw new ArgumentException("JSON must represent an object type.");
            Fill(obj, objectToOverwrite);
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return string.Empty;
            return Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);
        }

        private static void Fill(JsonObject obj, object target)
        {
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                if (obj.TryGetPropertyValue(field.Name, out JsonNode value) && Serializable(field.FieldType))
                    field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
            }
        }

        private static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return true;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(type.GetGenericArguments()[0]);
            if (type.Namespace == "UnityEngine" && type.IsValueType)
                return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type != typeof(DateTime);
        }

        private static object Read(JsonNode value, Type type, object existing)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : (type == typeof(string) ? string.Empty : existing);
            if (type == typeof(string))
                return value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
            if (type == typeof(bool))
                return value.GetValueKind() == JsonValueKind.True || (value.GetValueKind() == JsonValueKind.Number && value.GetValue<double>() != 0);
            if (type.IsEnum)
                return Enum.ToObject(type, (long)value.GetValue<double>());
            if (type.IsPrimitive)
                return Convert.ChangeType(value.GetValueKind() == JsonValueKind.String ? double.Parse(value.GetValue<string>(), CultureInfo.InvariantCulture) : value.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = value is JsonArray array ? array.Select(n => Read(n, element, null)).ToList() : new List<object>();
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        result.SetValue(items[i], i);
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                    list.Add(item);
                return list;
            }
            if (!(value is JsonObject obj))
                return existing;
            object target = existing ?? Activator.CreateInstance(type, true);
            Fill(obj, target);
            return target;
        }

        private static JsonNode Write(object value)
        {
            if (value == null)
                return null;
            Type type = value.GetType();
            if (value is string s)
                return JsonValue.Create(s);
            if (value is bool b)
                return JsonValue.Create(b);
            if (type.IsEnum)
                return JsonValue.Create(Convert.ToInt64(value));
            if (value is float f)
                return JsonValue.Create(f);
            if (value is double d)
                return JsonValue.Create(d);
            if (type.IsPrimitive)
                return JsonValue.Create(Convert.ToInt64(value));
            if (value is IList list)
            {
                var array = new JsonArray();
                foreach (object item in list)
                    array.Add(item == null ? new JsonObject() : Write(item));
                return array;
            }
            var obj = new JsonObject();
            foreach (FieldInfo field in Fields(type).Where(f => Serializable(f.FieldType)))
            {
                object fieldValue = field.GetValue(value);
                if (fieldValue == null && field.FieldType == typeof(string))
                    fieldValue = string.Empty;
                obj[field.Name] = fieldValue == null ? (field.FieldType.IsArray || typeof(IList).IsAssignableFrom(field.FieldType) ? new JsonArray() : new JsonObject()) : Write(fieldValue);
            }
            return obj;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate); }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    /// <summary>A fixed desktop: 1920 x 1080 and the usual smaller modes.</summary>
    public static class Screen
    {
        /// <summary>
        /// A fixed list in this stub, unlike Unity, where Screen.resolutions reports the modes the
        /// monitor supports.
        /// </summary>
        private static readonly Resolution[] modes =
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; } = true;

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        /// <summary>
        /// The new size takes effect at once in this stub; Unity applies a resolution change only
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            SetResolution(w, h, mode != FullScreenMode.Windowed);
            fullScreenMode = mode;
        }
    }

    public static class QualitySettings
    {
        private static int level = 3;

        /// <summary>
        /// Four fixed names in this stub; in Unity the levels and their names come from the
        /// project's quality settings.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Simple", "Beautiful", "Fantastic" }; } }

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        /// <summary>
        /// The applyExpensiveChanges argument is ignored in this stub, unlike Unity, where false
        /// skips the costly changes such as anti-aliasing.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index >= 0 && index < names.Length)
                level = index;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, Android = 11, IPhonePlayer = 8, WSAPlayerX64 = 19 }

    public enum SystemLanguage { German = 9, English = 10, Unknown = 43 }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends when it sees it.</summary>
        public static bool QuitRequested { get; private set; }

        public static event Action<string> UrlOpened;

        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Always true in this stub; Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Always WindowsPlayer in this stub, whatever system runs the code, unlike Unity, which
        /// reports the actual platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

        public static SystemLanguage systemLanguage
        {
            // Only German or English in this stub, taken from the UI culture, while Unity can
            // report many more languages.
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? SystemLanguage.German : SystemLanguage.English; }
        }

        /// <summary>The old scene load by build index.</summary>
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }

        /// <summary>
        /// Only logs and raises UrlOpened in this stub; Unity opens the URL in the system's
        /// browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            UrlOpened?.Invoke(url);
        }

        /// <summary>
        /// Only sets QuitRequested and logs in this stub; Unity closes the running player.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }
}

namespace UnityEngine
{

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
