// Stand-in for the Unity engine (Time, Input, Screen, Application, Debug, PlayerPrefs,
// WaitForSeconds): device and clock state that the host sets, written for this project.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        internal static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0 ? 0 : value; }
        }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * scale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            scale = 1;
        }
    }

    /// <summary>
    /// Members take values from 0 upward, unlike Unity's key codes, so a cast to int gives other
    /// numbers than in Unity.
    /// </summary>
    public enum KeyCode
    {
        Alpha1,
        Alpha2,
        Alpha3,
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow,
        Escape,
        LeftControl,
        RightControl
    }

    // The device: the host says what is held, pressed or released; a press lasts one frame.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> nextPressed = new HashSet<KeyCode>();
        internal static readonly bool[] buttons = new bool[3];
        private static readonly bool[] down = new bool[3];
        private static readonly bool[] up = new bool[3];
        private static readonly bool[] nextDown = new bool[3];
        private static readonly bool[] nextUp = new bool[3];
        internal static Vector2 nextScroll;

        public static Vector3 mousePosition { get; internal set; }

        public static Vector2 mouseScrollDelta { get; private set; }

        internal static void PressKey(KeyCode key)
        {
            nextPressed.Add(key);
        }

        internal static void Press(int button)
        {
            nextDown[button] = true;
        }

        internal static void Release(int button)
        {
            nextUp[button] = true;
        }

        internal static void BeginFrame()
        {
            foreach (KeyCode k in nextPressed) pressed.Add(k);
            nextPressed.Clear();
            for (int i = 0; i < 3; i++)
            {
                down[i] = nextDown[i];
                up[i] = nextUp[i];
                if (down[i]) buttons[i] = true;
                if (up[i]) buttons[i] = false;
                nextDown[i] = nextUp[i] = false;
            }
            mouseScrollDelta = nextScroll;
            nextScroll = new Vector2(0, 0);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
            mouseScrollDelta = new Vector2(0, 0);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key) || pressed.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return buttons[button] || down[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up[button];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 whatever the window; Unity reports the actual screen or window
        /// size.
        /// </summary>
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public static class Application
    {
        /// <summary>
        /// Lives under the working directory and is created on each read, where Unity picks a
        /// per-user folder for the platform.
        /// </summary>
        private static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            internal set
            {
                dataPath = value;
                PlayerPrefs.Unload();
            }
        }

        public static void Quit()
        {
            // Only raises a flag for the host; Unity closes the player instead.
            Engine.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.log(message?.ToString());
        }
    }

    // Kept as "key=value" lines in a file in the data folder.
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) values[line.Substring(0, eq)] = v;
                    }
                }
                return values;
            }
        }

        internal static void Unload()
        {
            values = null;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        /// <summary>
        /// Only this writes the file; Unity also saves PlayerPrefs on its own when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
