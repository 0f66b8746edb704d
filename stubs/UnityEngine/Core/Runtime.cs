// Stand-in for the Unity engine (UnityEngine): Time, Input, Application, PlayerPrefs, Debug, SystemInfo, LayerMask.
// Not Unity's code; only what the game's scripts and the host call. Methods marked "host" are the host's part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float s_time, s_fixedTime, s_deltaTime;
        static bool s_inFixedStep;
        static float s_timeScale = 1f;

        public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
        public static float time { get { return s_inFixedStep ? s_fixedTime : s_time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = Mathf.Max(0, value); } }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            s_deltaTime = dt * s_timeScale;
            s_time += s_deltaTime;
        }

        internal static void BeginFixedStep() { s_fixedTime += fixedDeltaTime; s_inFixedStep = true; }
        internal static void EndFixedStep() { s_inFixedStep = false; }

        internal static void Reset()
        {
            s_time = s_fixedTime = s_deltaTime = 0;
            s_inFixedStep = false;
            s_timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Input
    {
        static HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_previous = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get; private set; }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static bool GetButtonDown(string buttonName)
        {
            switch (buttonName)
            {
                case "Fire1": return GetKeyDown(KeyCode.LeftControl) || GetKeyDown(KeyCode.Mouse0) || GetKeyDown(KeyCode.JoystickButton0);
                case "Fire2": return GetKeyDown(KeyCode.LeftAlt) || GetKeyDown(KeyCode.Mouse1) || GetKeyDown(KeyCode.JoystickButton1);
                case "Submit": return GetKeyDown(KeyCode.Return) || GetKeyDown(KeyCode.JoystickButton0);
                case "Cancel": return GetKeyDown(KeyCode.Escape) || GetKeyDown(KeyCode.JoystickButton1);
            }
            throw new ArgumentException("Input Button " + buttonName + " is not setup.");
        }

        // The keyboard axes: A/D and S/W (the arrow keys cast spells in this game).
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0);
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        /// <summary>host: the keys (and mouse buttons, as Mouse0..2) held from the next frame on.</summary>
        public static void SetKeys(IEnumerable<KeyCode> keys) { s_held = new HashSet<KeyCode>(keys); }
        /// <summary>host: the mouse position in screen pixels and the number of touches.</summary>
        public static void SetPointer(Vector3 position, int touches = 0) { mousePosition = position; touchCount = touches; }

        internal static void BeginFrame() { s_down = new HashSet<KeyCode>(s_held.Except(s_previous)); }
        internal static void EndFrame() { s_previous = new HashSet<KeyCode>(s_held); }

        internal static void Reset()
        {
            s_held.Clear(); s_previous.Clear(); s_down.Clear();
            mousePosition = Vector3.zero;
            touchCount = 0;
        }
    }

    public static class Application
    {
        public static bool isPlaying { get { return Engine.s_running; } }
        public static bool isLoadingLevel { get; internal set; }
        public static int loadedLevel { get; internal set; }

        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }

        public static void Quit() { Engine.Quit(); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary while the process runs; Unity's PlayerPrefs are
        /// written to disk and survive a restart.
        /// </summary>
        static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return s_values.TryGetValue(key, out value) ? value : defaultValue;
        }
        public static void SetString(string key, string value) { s_values[key] = value; }
        public static void DeleteAll() { s_values.Clear(); }
    }

    public static class Debug
    {
        /// <summary>host: the log lines so far (the last thousand).</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>host: print log lines to the console as they come.</summary>
        public static bool Echo = true;

        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            Logs.Add(line);
            if (Logs.Count > 1000) Logs.RemoveAt(0);
            if (Echo) Console.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }

        // Not drawn (no renderer).
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class SystemInfo
    {
        /// <summary>Desktop unless the host sets it.</summary>
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
    }

    [Serializable]
    public struct LayerMask
    {
        internal static readonly Dictionary<int, string> s_names = new Dictionary<int, string> { { 0, "Default" } };
        [SerializeField] int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static int NameToLayer(string layerName)
        {
            // Only names in s_names are found, and it starts with just Default at 0; Unity also
            // knows its built-in layers, such as Ignore Raycast (2) and Water (4), which give -1
            // here unless the host adds them.
            foreach (var pair in s_names) if (pair.Value == layerName) return pair.Key;
            return -1;
        }
    }
}
