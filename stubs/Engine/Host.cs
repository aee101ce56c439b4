// The host API (not Unity): how the player and the tests drive the engine stand-in. Settings come from the
// environment (PLAYER_DATA, PLAYER_DEVICE_ID, PLAYER_ACCOUNT, PLAYER_FB_FRIENDS, PLAYER_LAUNCH_URL, PLAYER_RESOURCES);
// they and NetworkAvailable may be set in code. RegisterScene and RegisterPrefab take the player's builders; Start
// loads scene 0; Frame, RunFor and RunUntil run frames in real time; Send calls a public method as a button does,
// PressKey presses a key, Drag drags as a finger, Pause sends OnApplicationPause; Find finds a live object; Screen
// prints what the screen shows and Log holds what the device did off it; Reset clears the engine for the next Start.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EngineHost
{
    public static class Host
    {
        public static string DataPath = Env("PLAYER_DATA") ?? Path.Combine(Path.GetTempPath(), "player-data");
        public static string DeviceId = Env("PLAYER_DEVICE_ID") ?? "0123456789abcdef";
        public static string Account = Env("PLAYER_ACCOUNT");
        public static string FacebookFriends = Env("PLAYER_FB_FRIENDS");
        public static string LaunchUrl = Env("PLAYER_LAUNCH_URL") ?? "";
        public static string ResourcesPath = Env("PLAYER_RESOURCES") ?? FindResources();
        public static bool NetworkAvailable = true;
        public static readonly List<string> Log = new List<string>();

        static string Env(string name) { var v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }
        static string FindResources()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src", "Resources");
            return null;
        }

        public static void RegisterScene(int buildIndex, string name, Action build) { Runtime.Scenes[buildIndex] = (name, build); }
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { Runtime.PrefabBuilders[resourcesPath] = build; Runtime.Prefabs.Remove(resourcesPath); }
        public static void Start() { Runtime.LoadNow(0); }
        public static void Frame() { Runtime.Frame(); }
        public static void RunFor(double seconds) { var sw = Stopwatch.StartNew(); while (sw.Elapsed.TotalSeconds < seconds) Paced(); }
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                if (condition()) return true;
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                Paced();
            }
        }
        static void Paced()
        {
            var sw = Stopwatch.StartNew();
            Runtime.Frame();
            var rest = 1000.0 / Application.FrameRate - sw.Elapsed.TotalMilliseconds;
            if (rest > 0) Thread.Sleep(TimeSpan.FromMilliseconds(rest));
        }
        public static void PressKey(KeyCode key) { Input.Press(key); }
        // Sends OnApplicationPause(paused) to the active behaviours, as Android does when the app goes to or returns from the background.
        public static void Pause(bool paused) { Runtime.Broadcast("OnApplicationPause", paused); }
        public static T Find<T>() where T : Object { return (T)Runtime.FindAll(typeof(T), false).FirstOrDefault(); }

        public static bool Send(string target, string method, string argument = null)
        {
            var gos = target.Contains('/') ? new[] { Runtime.FindByPath(target) } : Runtime.Objects.Where(g => g.name == target && g.activeInHierarchy).ToArray();
            foreach (var g in gos) if (g != null && Runtime.SendMessage(g, method, argument, true)) return true;
            foreach (var m in Runtime.FindAll(typeof(MonoBehaviour), false).Cast<MonoBehaviour>().Where(m => m.GetType().Name == target).ToArray())
            {
                var mi = Runtime.Method(m.GetType(), method, argument == null ? 0 : 1) ?? Runtime.Method(m.GetType(), method, argument == null ? 1 : 0);
                if (mi == null || !mi.IsPublic) continue;
                var ps = mi.GetParameters();
                Runtime.Invoke(m, mi, ps.Length == 0 ? null : new[] { Runtime.Convert(argument, ps[0].ParameterType) });
                return true;
            }
            return false;
        }

        // A drag as a finger makes it: OnDrag on the object touched, the finger over the target (screen and world
        // coordinates coincide), a frame, then OnEndDrag where it is lifted.
        public static bool Drag(string item, string target)
        {
            var t = Runtime.Objects.FirstOrDefault(g => g.name == target && g.activeInHierarchy);
            if (t == null) return false;
            Input.mousePosition = t.transform.position;
            if (!Send(item, "OnDrag")) return false;
            Runtime.Frame();
            return Send(item, "OnEndDrag");
        }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var g in Runtime.Objects.Where(g => g.transform.parent == null).ToArray()) Print(g, 0, sb);
            return sb.ToString();
        }
        static void Print(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.activeSelf) return;
            sb.Append(' ', depth * 2).Append(g.name);
            foreach (var c in g.components) { var v = Shows(c); if (v != null) sb.Append("  ").Append(v); }
            sb.AppendLine();
            foreach (var ch in g.transform.children.ToArray()) Print(ch.gameObject, depth + 1, sb);
        }
        static string Quote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }
        static string Shows(Component c)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (c)
            {
                case Text t: return Quote(t.text);
                case TextMesh t: return Quote(t.text);
                case InputField f: return "[" + f.text + "]";
                case Toggle t: return t.isOn ? "(on)" : "(off)";
                case Slider s: return "slider=" + s.value.ToString("0.##", inv);
                case Image i when i.type == Image.Type.Filled && i.fillAmount < 1f: return "fill=" + i.fillAmount.ToString("0.##", inv);
                case Button b when !b.interactable: return "(disabled)";
                case AudioSource a when a.isPlaying: return "(playing)";
            }
            var name = c.GetType().Name;   // NGUI widgets (stubs/Engine/Plugins)
            if (name == "UILabel") return Quote(c.GetType().GetProperty("text")?.GetValue(c) as string);
            if (name == "UIInput") return "[" + c.GetType().GetProperty("value")?.GetValue(c) + "]";
            return null;
        }

        public static void Reset()
        {
            Runtime.Reset();
            Resources.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.targetFrameRate = -1;
        }
    }
}
