// Stand-in for the Unity engine's value types and services (UnityEngine): vectors, colour, maths,
// random, time, screen, input, saved settings, application, debug output, sprites, audio and
// animator time. Not Unity itself: only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? new Vector2(x / m, y / m) : new Vector2(0, 0);
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Quaternion
    {
        public float z;

        public static Quaternion identity { get { return new Quaternion(); } }

        /// <summary>
        /// Only the z angle is kept; rotation is not drawn.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion q = new Quaternion();
            q.z = z;
            return q;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
    }

    public static class Mathf
    {
        public const float Epsilon = float.Epsilon;
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int v) { return Math.Abs(v); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
    }

    public static class Random
    {
        static readonly System.Random sRandom = new System.Random();

        /// <summary>
        /// The integer form excludes max.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : sRandom.Next(min, max);
        }

        /// <summary>
        /// The float form includes max.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)sRandom.NextDouble() * (max - min);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Output.Line("log " + message);
        }

        /// <summary>
        /// Errors print with the same "log " prefix as Log, so the output cannot tell them apart,
        /// unlike Unity, which logs them at error level.
        /// </summary>
        public static void LogError(object message)
        {
            Output.Line("log " + message);
        }
    }

    /// <summary>
    /// Where the stand-in prints; a test may read the lines it collects.
    /// </summary>
    public static class Output
    {
        public static TextWriter Writer = Console.Out;
        public static readonly List<string> Lines = new List<string>();

        public static void Line(string s)
        {
            lock (Lines)
            {
                Lines.Add(s);
            }
            Writer.WriteLine(s);
            Writer.Flush();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 of a second for every frame, unlike Unity, where it is the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime
        {
            get { return 1f / 60f; }
        }
    }

    /// <summary>
    /// 640x1136 unless SCREEN_SIZE gives another, e.g. 1125x2436.
    /// </summary>
    public static class Screen
    {
        static int sWidth;
        static int sHeight;

        internal static void Reset()
        {
            sWidth = 0;
        }

        static void Read()
        {
            if (sWidth > 0)
            {
                return;
            }
            sWidth = 640;
            sHeight = 1136;
            string s = Environment.GetEnvironmentVariable("SCREEN_SIZE");
            if (!string.IsNullOrEmpty(s))
            {
                string[] p = s.Split('x');
                int w, h;
                if (p.Length == 2 && int.TryParse(p[0], out w) && int.TryParse(p[1], out h))
                {
                    sWidth = w;
                    sHeight = h;
                }
            }
        }

        public static int width
        {
            get { Read(); return sWidth; }
        }

        public static int height
        {
            get { Read(); return sHeight; }
        }
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        Japanese,
        ChineseSimplified,
        ChineseTraditional,
    }

    public static class Application
    {
        /// <summary>
        /// A plain field here: setting it changes no frame timing, unlike Unity, which caps the
        /// frame rate by it.
        /// </summary>
        public static int targetFrameRate;
        public static string identifier = string.Empty;

        /// <summary>
        /// From the process culture, which follows LANG.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string n = CultureInfo.CurrentUICulture.Name;
                if (n == string.Empty)
                {
                    n = (Environment.GetEnvironmentVariable("LC_ALL") ?? Environment.GetEnvironmentVariable("LANG") ?? string.Empty).Replace('_', '-');
                }
                if (n.StartsWith("ja"))
                {
                    return SystemLanguage.Japanese;
                }
                if (n.StartsWith("zh-CN") || n.StartsWith("zh-Hans") || n.StartsWith("zh-SG"))
                {
                    return SystemLanguage.ChineseSimplified;
                }
                if (n.StartsWith("zh"))
                {
                    return SystemLanguage.ChineseTraditional;
                }
                // Every language other than Japanese and Chinese gives English here, unlike Unity,
                // which has a member for each language it detects.
                return SystemLanguage.English;
            }
        }

        /// <summary>
        /// Prints the address as a "url " line instead of opening it, unlike Unity, which opens it
        /// in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Output.Line("url " + url);
        }
    }

    /// <summary>
    /// Mouse button 0 and its position follow the typed pointer commands.
    /// </summary>
    public static class Input
    {
        static bool sPending;
        static bool sPrev;
        static bool sDown;
        static Vector3 sPos;
        static Vector3 sPendingPos;

        internal static void Reset()
        {
            sPending = sPrev = sDown = false;
            sPos = sPendingPos = Vector3.zero;
        }

        /// <summary>
        /// Seen from the next frame on, as a touch screen reports it.
        /// </summary>
        public static void SetPointer(bool down)
        {
            sPending = down;
        }

        public static void MovePointer(float x, float y)
        {
            sPendingPos = new Vector3(x, y, 0);
        }

        internal static void BeginFrame()
        {
            sPrev = sDown;
            sDown = sPending;
            sPos = sPendingPos;
        }

        internal static bool Pressed { get { return sDown && !sPrev; } }
        internal static bool Released { get { return !sDown && sPrev; } }

        public static Vector3 mousePosition
        {
            get { return sPos; }
        }

        /// <summary>
        /// Only button 0 is ever down here, and buttons 1 and 2 always give false, unlike Unity,
        /// which reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && sDown;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Pressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && Released;
        }
    }

    /// <summary>
    /// Kept in the file PREFS_FILE names (playerprefs.json in the working folder by default),
    /// written at every change.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PREFS_FILE") ?? "playerprefs.json"; }
        }

        internal static void Reload()
        {
            sValues = null;
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// A value stored by SetString that parses as a number is returned here: SetString("k",
        /// "5") then GetInt("k") gives 5, where Unity keeps the types apart and returns the
        /// default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            int i;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class GUIStyle
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float pitch = 1f;
        public void Play()
        {
            if (clip != null)
            {
                Output.Line("sound " + clip.name);
            }
        }

        /// <summary>
        /// An empty body, so nothing stops, unlike Unity, which ends playback of the clip.
        /// </summary>
        public void Stop()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    /// <summary>
    /// Every clip counts as one second long: normalizedTime grows by deltaTime x speed a frame.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        private string mState = string.Empty;
        private float mTime;

        public string State
        {
            get { return mState; }
        }

        /// <summary>
        /// The layer is ignored and one state serves all layers, unlike Unity, which keeps a state
        /// for each layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            mState = stateName;
            mTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            info.normalizedTime = mTime;
            return info;
        }

        internal void Advance()
        {
            mTime += Time.deltaTime * speed;
        }
    }
}
