// Stand-in for the UnityEngine engine's Application, Input, Screen, Debug and PlayerPrefs (not the engine itself). The host sets the input through Input.Simulate*.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        /// <summary>
        /// Chooses from the host OS only, so it never gives IPhonePlayer or Android, and any OS
        /// other than Windows or macOS counts as LinuxPlayer. Unity reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hexgame") : env;
            }
        }

        /// <summary>
        /// Unlike Unity, this never gives ReachableViaCarrierDataNetwork. Any interface that is up
        /// and not loopback counts as local network, and a failed interface query gives
        /// NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                try
                {
                    foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                        if (n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                            return NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                catch (Exception) { }
                return NetworkReachability.NotReachable;
            }
        }

        /// <summary>
        /// Only prints the URL and records it in EngineLoop.OpenedUrls, while Unity hands it to the
        /// system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OPEN URL: " + url);
            EngineLoop.OpenedUrls.Add(url);
        }

        public static void Quit() => EngineLoop.Quit();
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public partial struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // One finger, mirrored by mouse button 0. The host calls Simulate* between frames; EngineLoop.Frame ends each frame with EndFrame.
    public static partial class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        static bool touching, down, releaseAfterFrame;
        static Touch touch;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// At most one touch here, while Unity reports every finger on the screen.
        /// </summary>
        public static int touchCount => touching ? 1 : 0;
        public static Touch[] touches => touching ? new[] { touch } : new Touch[0];
        public static Vector3 mousePosition => touch.position;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        // First call: phase Began (and mouse down) in the next frame; later calls: Moved when the position changed, else Stationary.
        public static void SimulateTouch(Vector2 screenPos)
        {
            if (!touching || touch.phase == TouchPhase.Ended)
            {
                touching = down = true;
                releaseAfterFrame = false;
                touch = new Touch { position = screenPos, phase = TouchPhase.Began };
                return;
            }
            if (screenPos == touch.position) return;
            touch.position = screenPos;
            if (touch.phase != TouchPhase.Began) touch.phase = TouchPhase.Moved;
        }

        // The next frame sees phase Ended and mouse up; the frame after sees no touch.
        public static void SimulateRelease()
        {
            if (!touching) return;
            if (touch.phase == TouchPhase.Began) { releaseAfterFrame = true; return; }
            touch.phase = TouchPhase.Ended;
        }

        public static void SimulateKeyDown(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            keysDown.Clear();
            down = false;
            if (touching && touch.phase == TouchPhase.Ended) touching = false;
            if (!touching) return;
            touch.phase = TouchPhase.Stationary;
            if (releaseAfterFrame) { releaseAfterFrame = false; SimulateRelease(); }
        }

        internal static void Reset()
        {
            EndFrame();
            touching = false;
            touch = new Touch();
            multiTouchEnabled = true;
        }
    }

    public static partial class Screen
    {
        /// <summary>
        /// Fixed portrait size, unlike Unity, which reports the actual screen or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static bool fullScreen { get; set; } = true;
    }

    public static partial class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("WARNING: " + message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("EXCEPTION: " + exception);
        public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed " + message); }
    }

    // Kept as a JSON object in playerprefs.json in Application.persistentDataPath; read on first use, written by Save and on quitting.
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (KeyValuePair<string, JToken> kv in JObject.Parse(File.ReadAllText(FilePath)))
                        data[kv.Key] = kv.Value.Type == JTokenType.Integer ? (object)(int)kv.Value : (string)kv.Value;
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();

        public static void Save()
        {
            if (data == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        internal static void Drop() => data = null;
    }
}
