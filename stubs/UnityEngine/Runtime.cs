// Engine stand-in: Unity's Time, Input, Screen, Debug, Application, PlayerPrefs and GUI. Screen size, touches and
// acceleration come from the host; PlayerPrefs live in a file so that settings outlive the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time, deltaTime, realtimeSinceStartup;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            // Grows by the step the host passes in, not by the wall clock that Unity's value
            // follows.
            realtimeSinceStartup += dt;
        }
        internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0f; timeScale = 1f; frameCount = 0; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static partial class Input
    {
        internal class Finger { public int id; public Vector2 pos, last; public bool lifted, isNew; }
        internal static readonly List<Finger> fingers = new List<Finger>();
        static Touch[] _touches = new Touch[0];

        public static Vector3 acceleration;
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        // Turns the host's fingers into this frame's touches: Began, Moved or Stationary, then one frame Ended.
        internal static void Advance()
        {
            var list = new List<Touch>();
            foreach (var f in fingers.ToArray())
            {
                var phase = f.isNew ? TouchPhase.Began : f.lifted ? TouchPhase.Ended : f.pos != f.last ? TouchPhase.Moved : TouchPhase.Stationary;
                list.Add(new Touch { fingerId = f.id, position = f.pos, deltaPosition = f.isNew ? Vector2.zero : f.pos - f.last, phase = phase });
                f.isNew = false; f.last = f.pos;
                if (f.lifted) fingers.Remove(f);
            }
            _touches = list.ToArray();
        }
        internal static void Reset() { fingers.Clear(); _touches = new Touch[0]; acceleration = Vector3.zero; }
    }

    public static partial class Screen
    {
        public static int width = 960, height = 640;
    }

    public static partial class Debug
    {
        public static Action<string> Output = Console.WriteLine;
        public static readonly List<string> Errors = new List<string>();
        public static void Log(object message) { Output(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Errors.Add(message + ""); Log(message); }
        public static void LogException(Exception e) { LogError(e.ToString()); }
    }

    public static partial class Application
    {
        /// <summary>
        /// The program's own folder; in Unity this points at the project's Assets folder or at the
        /// player's data folder.
        /// </summary>
        public static string dataPath = AppContext.BaseDirectory;
        // There is no browser here: the address is printed.
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static partial class PlayerPrefs
    {
        static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ghul", "playerprefs.txt");
        static Dictionary<string, string> values;

        // The file the settings are kept in (tests point it at a file of their own); setting it reads the file anew.
        public static string Path { get { return path; } set { path = value; values = null; } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(Path))
                        foreach (var line in File.ReadAllLines(Path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllLines(Path, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    // Remembers what OnGUI drew in the last frame.
    public static partial class GUI
    {
        public static Color color = Color.white;
        internal static List<string> drawing = new List<string>();
        internal static void BeginFrame() { drawing = new List<string>(); }
        static string R(Rect r) { return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0} {2:0}x{3:0}", r.x, r.y, r.width, r.height); }
        public static void DrawTexture(Rect position, Texture image) { drawing.Add("texture " + (image == null ? "none" : image.name) + " at " + R(position)); }
        public static void Label(Rect position, string text) { if (text != "") drawing.Add("label \"" + text + "\" at " + R(position) + " color " + color); }
    }
}
