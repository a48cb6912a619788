// Stand-in for the Unity engine (not Unity itself): time, input, screen, application, saved
// settings, resources, scenes, quality, audio, the network (WWW reaches no network) and the
// Android bridge (it records each call and answers nothing). Their state is set by Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; private set; }
        /// <summary>
        /// Gives the same game time as time, unlike Unity, where this counts real time since
        /// startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Reset() { deltaTime = 0; time = 0; frameCount = 0; fixedDeltaTime = 0.02f; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
        Mouse0, Mouse1, Mouse2
    }

    /// <summary>Input for this frame as the host set it: Host presses and releases keys and the mouse.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>The key goes down for the next frame and stays held until Release.</summary>
        public static void Press(KeyCode key) { if (s_Held.Add(key)) s_Down.Add(key); }
        public static void Release(KeyCode key) { if (s_Held.Remove(key)) s_Up.Add(key); }

        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }
        internal static void Reset() { s_Held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static float dpi;
        public static int sleepTimeout;

        internal static void Reset() { width = 1280; height = 720; dpi = 0; sleepTimeout = 0; }
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, WindowsPlayer, Android, IPhonePlayer, WebGLPlayer }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        public static int targetFrameRate = -1;

        /// <summary>
        /// The URL is only recorded; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
        /// <summary>
        /// Only sets a flag for the host; nothing ends here.
        /// </summary>
        public static void Quit() { Host.QuitCalled = true; }
        /// <summary>
        /// Nothing loads: the active scene changes only when allowSceneActivation is later set to
        /// true, unlike Unity, where the scene loads and, by default, activates by itself.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name) { return new AsyncOperation(name); }
    }

    /// <summary>A scene load in the background: it holds at 0.9 until activation is allowed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        readonly string m_Scene;
        bool m_Allow = true;

        internal AsyncOperation(string scene) { m_Scene = scene; }

        public bool allowSceneActivation
        {
            get { return m_Allow; }
            set { m_Allow = value; if (value && m_Scene != null) Host.ActiveScene = m_Scene; }
        }
        public float progress { get { return m_Allow ? 1f : 0.9f; } }
        public bool isDone { get { return m_Allow; } }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteAll() { s_Values.Clear(); }
        /// <summary>
        /// Values stay in memory only, unlike Unity, which writes them to disk.
        /// </summary>
        public static void Save() { }
        /// <summary>The saved keys, for the host to show.</summary>
        public static IDictionary<string, object> All { get { return new SortedDictionary<string, object>(s_Values); } }
    }

    public class TextAsset : Object
    {
        public string text;
        public byte[] bytes;
    }

    public static class Resources
    {
        /// <summary>What the host registered under the path, else a text asset read from the Resources folder beside the program.</summary>
        public static Object Load(string path)
        {
            if (Host.Resources.TryGetValue(path, out Object o)) return o;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null) return null;
            byte[] bytes = File.ReadAllBytes(file);
            return new TextAsset { name = Path.GetFileName(path), bytes = bytes, text = System.Text.Encoding.UTF8.GetString(bytes) };
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
    }

    public static class QualitySettings
    {
        internal static int level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public class AudioSource : Behaviour
    {
        public float time;
        public bool isPlaying { get; private set; }
        /// <summary>How many times Play or PlayOneShot was called, for the host to read.</summary>
        public int playCount;

        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() { isPlaying = false; time = 0; }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    /// <summary>A web request. There is no network: it completes at once with an error, unless Host.WebAnswers holds its URL.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public readonly string url;
        public string text = "";
        public string error;
        public bool isDone = true;

        public WWW(string url)
        {
            this.url = url;
            if (Host.WebAnswers.TryGetValue(url, out string answer)) text = answer;
            else error = "Cannot resolve destination host";
        }

        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { }
    }

    /// <summary>The Android bridge. There is no Android side: each call is recorded in Host.AndroidCalls and answers nothing.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_Name;
        public AndroidJavaObject(string className, params object[] args) { m_Name = className; }

        static void Record(string methodName, object[] args)
        {
            Host.AndroidCalls.Add(args.Length == 0 ? methodName : methodName + "(" + string.Join(", ", args) + ")");
        }
        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_Name + "." + fieldName);
            return default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is switched at once, unlike Unity, which completes the load in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) { Host.ActiveScene = sceneName; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
