// Stand-in for the Unity engine (not rebuilt here): time, logging, application, screen, input, resources and events.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum KeyCode { None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2 }

    public static class Time
    {
        public static float deltaTime => 1f / 60f;
        public static float time { get; private set; }
        public static int frameCount => Runtime.frame;
        internal static void Advance() => time += deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static string version => "1.0.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TourEditor");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) => Runtime.scenes.ContainsKey(levelName);
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool mouseHeld;
        static float nextScroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

        internal static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void Mouse(float x, float y, string button)
        {
            mousePosition = new Vector3(x, y, 0);
            if (button == "down") mouseHeld = true;
            if (button == "up") mouseHeld = false;
        }

        internal static void Scroll(float delta) => nextScroll += delta;

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
            mouseScrollDelta = new Vector2(0, nextScroll);
            nextScroll = 0;
        }

        internal static void EndFrame()
        {
            down.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (!assets.TryGetValue(key, out var asset))
            {
                asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Placeholder(type, path);
                asset.name = path;
                assets[key] = asset;
            }
            return asset;
        }

        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true, progressValue = 1 };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] UnityAction m_Calls;
        public void AddListener(UnityAction call) => m_Calls += call;
        public void Invoke() => m_Calls?.Invoke();
    }
}
