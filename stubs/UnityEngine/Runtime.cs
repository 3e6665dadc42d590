// Stand-in for Unity's UnityEngine runtime services (Time, Application, Random, Debug, Input, Screen, attributes, enums): only the members the game calls, doing plainly what Unity does.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Time
    {
        internal const float Step = 1f / 30f;

        public static float deltaTime => Step;
        public static float fixedDeltaTime => Step;
        public static float time => Engine.frame * Step;
        /// <summary>
        /// This counts frames at the fixed step rather than measuring real elapsed time as Unity
        /// does.
        /// </summary>
        public static float realtimeSinceStartup => Engine.frame * Step;
        public static int frameCount => Engine.frame;
    }

    public class Application
    {
        internal static bool quit;

        /// <summary>
        /// Unity builds this path from the company and product names. Here it comes from an
        /// environment variable, or otherwise from a folder under local application data, which is
        /// created if absent.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                {
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RadarDefence");
                }
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string version => "1.0";
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// This only raises a flag and prints a line, so unlike in Unity's player the process keeps
        /// running.
        /// </summary>
        public static void Quit()
        {
            quit = true;
            Console.WriteLine("Application.Quit");
        }
    }

    public sealed class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
    }

    public class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + (message ?? "Null"));
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + (message ?? "Null"));
        public static void LogError(object message) => Console.WriteLine("[error] " + (message ?? "Null"));
    }

    public struct Touch
    {
        public int fingerId { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
    }

    // Set by the host for one frame each; the mouse button stays held from a press to its release.
    public class Input
    {
        internal static Vector3 mouse;
        internal static bool down, up, held;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => mouse;
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
        /// <summary>
        /// Only button 0 can report true here, whereas Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void EndFrame()
        {
            down = up = false;
            keys.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held = false;
            mouse = Vector3.zero;
        }
    }

    public sealed class Screen
    {
        /// <summary>
        /// These are fixed sizes, not the real screen size that Unity reports.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class AsyncOperation
    {
        public bool isDone => true;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
        Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
