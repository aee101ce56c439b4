// Stands in for Unity's Application, Time, Screen, Input, SystemInfo, Handheld, PlayerPrefs, Caching and Debug on an Android device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using EngineHost;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17, WP8Player = 20 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        internal static int FrameRate { get { return targetFrameRate > 0 ? targetFrameRate : 30; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// The version is fixed here, whereas Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Host.DataPath, "StreamingAssets"); } }
        public static NetworkReachability internetReachability
        {
            get { return Host.NetworkAvailable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        /// <summary>
        /// OpenURL only records the URL in Host.Log, whereas Unity opens it in the browser or app
        /// that handles it.
        /// </summary>
        public static void OpenURL(string url) { Host.Log.Add("open url: " + url); }
        /// <summary>
        /// Quit records the call and sends OnApplicationQuit, but the program keeps running,
        /// whereas Unity ends the application.
        /// </summary>
        public static void Quit() { Host.Log.Add("quit"); Runtime.Broadcast("OnApplicationQuit"); }
        public static int loadedLevel { get { return Runtime.ActiveScene; } }
        public static void LoadLevel(int index) { Runtime.NextScene = index; }
        public static void LoadLevel(string name) { LoadLevel(Runtime.SceneIndex(name)); }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation();
            Runtime.AsyncLoads.Add((op, index, Time.frameCount));
            return op;
        }
        public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(Runtime.SceneIndex(name)); }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double last = -1;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static long frameId;   // never repeats: a new one each frame and each Reset
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = last < 0 ? 1f / Application.FrameRate : (float)Math.Min(now - last, 1.0 / 3);
            last = now;
            frameCount++;
            frameId++;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { last = -1; time = deltaTime = 0; frameCount = 0; frameId++; timeScale = 1f; clock.Restart(); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed portrait size here, whatever the window, unlike Unity, which reports
        /// the real screen resolution.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
    public struct LocationInfo { public float latitude, longitude, altitude, horizontalAccuracy; }
    // The device's location setting is off.
    public sealed class LocationService
    {
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get { return new LocationInfo(); } }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { status = LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static readonly LocationService location = new LocationService();
        internal static void Press(KeyCode key) { pressed.Add(key); }
        internal static void BeginFrame() { up = down; down = pressed; pressed = new HashSet<KeyCode>(); }
        internal static void Reset() { pressed.Clear(); down.Clear(); up.Clear(); mousePosition = Vector3.zero; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// A pressed key stays in down for one frame only, so GetKey is true here just on the frame
        /// the key goes down and GetKeyUp on the frame after, unlike Unity, where GetKey stays true
        /// while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        // Where the finger is (screen coordinates); the host moves it for a drag (Host.Drag).
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Mouse buttons and touches always report none here, unlike Unity, which reads them from
        /// the device.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static int touchCount { get { return 0; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Host.DeviceId; } }
        public static string deviceName { get { return "Android"; } }
        public static string deviceModel { get { return "Android stand-in"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public static class Handheld
    {
        /// <summary>
        /// Vibrate only records the call in Host.Log here, whereas Unity vibrates the device.
        /// </summary>
        public static void Vibrate() { Host.Log.Add("vibrate"); }
    }

    public static class Caching
    {
        // Nothing is cached on this device.
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }

    // Kept in persistentDataPath/PlayerPrefs.json and written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static readonly IFormatProvider Inv = System.Globalization.CultureInfo.InvariantCulture;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> P
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                        prefs[kv.Key] = kv.Value[0] == "i" ? int.Parse(kv.Value[1], Inv) : kv.Value[0] == "f" ? float.Parse(kv.Value[1], Inv) : (object)kv.Value[1];
                return prefs;
            }
        }
        internal static void Reset() { prefs = null; }
        static void Put(string key, object value) { P[key] = value; Save(); }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return P.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return P.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return P.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return P.ContainsKey(key); }
        public static void DeleteKey(string key) { if (P.Remove(key)) Save(); }
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(P.ToDictionary(kv => kv.Key, kv =>
                kv.Value is int i ? new[] { "i", i.ToString(Inv) } : kv.Value is float f ? new[] { "f", f.ToString("R", Inv) } : new[] { "s", (string)kv.Value })));
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        static void Write(string level, object message)
        {
            if (Environment.GetEnvironmentVariable("PLAYER_QUIET") == "1") return;
            // The message goes to standard error with its newlines turned into " | ", and nothing
            // is written when PLAYER_QUIET is 1, unlike Unity, which keeps the message's line
            // breaks in its log.
            Console.Error.WriteLine(level + (message?.ToString() ?? "Null").Replace("\r", "").Replace("\n", " | "));
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}
