// Stand-in for the Unity engine's scenes, resources and input (UnityEngine, UnityEngine.SceneManagement). There
// are no scene files: a load destroys what DontDestroyOnLoad did not keep and runs the scene's builder, which the
// host registers. Resources.Load gives placeholder prefabs and blank assets; input comes from the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            return World.Objects.Where(g => !g.destroyed && g.IsInScene && g.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        /// <summary>The scenes in build order, each with what builds it; the host fills this.</summary>
        public static readonly List<KeyValuePair<string, Action>> Builders = new List<KeyValuePair<string, Action>>();

        private static Scene active;
        private static string pending;
        private static AsyncOperation pendingOperation;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>
        /// The mode is ignored: Additive loads as Single and destroys the current scene's objects,
        /// unlike Unity, which keeps them.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending = sceneName; }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(Builders[sceneBuildIndex].Key); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
            pendingOperation = new AsyncOperation { progress = 0.1f };
            return pendingOperation;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Builders[sceneBuildIndex].Key); }

        /// <summary>At a frame's end: an asynchronous load gains progress first, then the scene changes.</summary>
        internal static void RunPendingLoad()
        {
            if (pending == null)
                return;
            if (pendingOperation != null && (pendingOperation.progress < 0.9f || !pendingOperation.allowSceneActivation))
            {
                pendingOperation.progress = Math.Min(0.9f, pendingOperation.progress + 0.3f);
                return;
            }
            string name = pending;
            AsyncOperation operation = pendingOperation;
            pending = null;
            pendingOperation = null;
            Load(name);
            operation?.Complete();
        }

        private static void Load(string name)
        {
            int index = Builders.FindIndex(b => b.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject root in World.Objects.Where(g => !g.destroyed && g.IsInScene && g.transform.parent == null && !g.keepOnLoad).ToList())
                World.DestroyNow(root);
            active = new Scene { name = name, buildIndex = index };
            World.LevelLoadTime = Time.time;
            Debug.Log("Scene: " + name);
            Builders[index].Value();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>The project's art is not here: a placeholder prefab, or a blank asset of the asked type.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            if (loaded.TryGetValue((path, type), out Object asset) && asset)
                return asset;
            string name = path.Split('/').Last();
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = new GameObject(name, true) { isPlaceholder = true };
                asset = type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
            }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
            }
            loaded[(path, type)] = asset;
            return asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// Always empty here; Unity returns every asset of the type found under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, D = 100, M = 109, N = 110, S = 115, W = 119,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304,
        Mouse0 = 323, Mouse1 = 324, Joystick1Button0 = 350, Joystick1Button1 = 351
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Keys that the host presses, holds and releases; axes follow the arrow keys; the buttons Nitro (N, right shift) and Methane (M).</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pendingUp = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            down.Clear();
            foreach (KeyCode key in releaseAfterFrame)
                pendingUp.Add(key);
            releaseAfterFrame.Clear();
            foreach (KeyCode key in pendingDown)
            {
                if (held.Add(key))
                    down.Add(key);
            }
            foreach (KeyCode key in pendingUp.Where(k => !pendingDown.Contains(k)))
                held.Remove(key);
            foreach (KeyCode key in pendingDown.Where(k => pendingUp.Contains(k)))
                releaseAfterFrame.Add(key);
            pendingDown.Clear();
            pendingUp.Clear();
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetKey(string name) { return GetKey(Parse(name)); }

        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }

        private static KeyCode Parse(string name)
        {
            // An unknown key name gives None, so GetKey and GetKeyDown return false; Unity throws
            // an ArgumentException instead.
            return Enum.TryParse(name.Replace(" ", string.Empty), true, out KeyCode key) ? key : KeyCode.None;
        }

        /// <summary>
        /// No smoothing: the value jumps straight between -1, 0 and 1, unlike Unity's GetAxis,
        /// which eases towards the raw value.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                case "Turn":
                case "X axis":
                    return Pair(KeyCode.LeftArrow, KeyCode.RightArrow);
                case "Vertical":
                case "Gas":
                    return Pair(KeyCode.DownArrow, KeyCode.UpArrow);
                // An unknown axis gives 0 here; Unity throws an ArgumentException for an axis that
                // is not set up.
                default:
                    return 0f;
            }
        }

        private static float Pair(KeyCode negative, KeyCode positive)
        {
            return (held.Contains(positive) ? 1f : 0f) - (held.Contains(negative) ? 1f : 0f);
        }

        public static bool GetButton(string buttonName) { return ButtonKey(buttonName).Any(held.Contains); }

        public static bool GetButtonDown(string buttonName) { return ButtonKey(buttonName).Any(down.Contains); }

        private static KeyCode[] ButtonKey(string buttonName)
        {
            switch (buttonName)
            {
                case "Nitro":
                    return new[] { KeyCode.N, KeyCode.RightShift };
                case "Methane":
                    return new[] { KeyCode.M };
                case "Submit":
                    return new[] { KeyCode.Return, KeyCode.KeypadEnter };
                case "Cancel":
                    return new[] { KeyCode.Escape };
                // An unknown button is never pressed here; Unity throws an ArgumentException for a
                // button that is not set up.
                default:
                    return new KeyCode[0];
            }
        }

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static int touchCount { get { return 0; } }

        public static Touch[] touches { get { return new Touch[0]; } }
    }
}
