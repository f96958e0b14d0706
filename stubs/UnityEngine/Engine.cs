// Stand-in for the Unity player loop: frames, time, coroutines, input, logs, PlayerPrefs and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    // Runs the player's frames; the host calls Run, nothing sleeps.
    public static class Frames
    {
        internal static bool loading;
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(float due, Action act)> timed = new List<(float, Action)>();

        internal static void At(float due, Action act) => timed.Add((due, act));

        public static void Seconds(float seconds) => Run(Mathf.CeilToInt(seconds / Time.Step - 0.001f));

        public static void Run(int count = 1)
        {
            for (var i = 0; i < count; i++) Frame();
        }

        static MonoBehaviour[] Live() => Object.all.OfType<MonoBehaviour>().Where(b => b.on).ToArray();

        static void Resume(Func<object, bool> ready)
        {
            foreach (var c in routines.ToArray()) if (ready(c.wait) && c.frame < Time.frameCount && !c.done) c.Step();
        }

        static void Frame()
        {
            Time.deltaTime = Time.Step;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            // Bodies step once per frame by the frame's time, unlike Unity's fixed-timestep
            // physics; WaitForFixedUpdate likewise resumes once per frame.
            foreach (var r in Object.all.OfType<Rigidbody>().ToArray()) if (r.gameObject.activeInHierarchy) r.Step(Time.deltaTime);
            Resume(w => w is WaitForFixedUpdate);
            foreach (var b in Live()) if (!b.started && b.on) { b.started = true; b.Message("Start"); }
            foreach (var b in Live()) if (b.on) b.Message("Update");
            Resume(w => w == null || w is float due && due <= Time.time || w is Coroutine c && c.done);
            for (var now = timed.Where(t => t.due <= Time.time).ToList(); now.Count > 0; now = timed.Where(t => t.due <= Time.time).ToList())
                foreach (var t in now.OrderBy(t => t.due)) { timed.Remove(t); t.act(); }
            foreach (var b in Live()) if (b.on) b.Message("LateUpdate");
            Resume(w => w is WaitForEndOfFrame);
            Input.up.Clear();
            SceneManagement.SceneManager.LoadPending();
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            Frames.routines.Add(this);
        }

        internal void Stop()
        {
            done = true;
            Frames.routines.Remove(this);
            owner.routines.Remove(this);
        }

        internal void Step()
        {
            while (!done)
            {
                bool moved;
                try { moved = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                var y = stack.Peek().Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                wait = y is WaitForSeconds w ? Time.time + w.seconds : y;
                frame = Time.frameCount;
                return;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Each frame lasts exactly 1/targetFrameRate seconds, or 1/60 when unset, unlike Unity,
        /// which measures real elapsed time.
        /// </summary>
        internal static float Step => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float unscaledTime => time;
        public static float unscaledDeltaTime => deltaTime;
        public static float fixedTime => time;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isPlaying => true;

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        /// <summary>
        /// Quit here broadcasts OnApplicationQuit, saves prefs and returns, and the program keeps
        /// running, unlike a Unity player, which shuts down.
        /// </summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var b in Object.all.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy).ToArray()) b.Message(message, arg);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static void Log(object message) => Console.WriteLine("Log: " + message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        // The device's side: a key released before the next frame.
        public static void Release(KeyCode key) => up.Add(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields here, unlike Unity's read-only properties, which report
        /// the real screen.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> data;
        /// <summary>
        /// Prefs live in one JSON file, named by PLAYERPREFS_FILE or else playerprefs.json, read on
        /// first use and written only by Save or Quit, rather than in Unity's per-platform store.
        /// </summary>
        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
        static Dictionary<string, JsonElement> Data => data ??= File.Exists(Path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path))
            : new Dictionary<string, JsonElement>();

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? data[key].GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => HasKey(key) ? data[key].GetString() : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = JsonSerializer.SerializeToElement(value);
        public static void SetString(string key, string value) => Data[key] = JsonSerializer.SerializeToElement(value);
        public static void DeleteAll() => data = new Dictionary<string, JsonElement>();
        public static void Save() => File.WriteAllText(Path, JsonSerializer.Serialize(Data));
    }

    public class WWW : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static Scene active = new Scene { buildIndex = -1 };
        static (int index, AsyncOperation op)? pending;

        // The host's build settings: the code that builds each scene.
        public static void Register(int buildIndex, Action build) => scenes[buildIndex] = build;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// The load happens all at once at the end of the next frame; a second request before then
        /// replaces the first, whereas Unity would carry out both.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            var op = new AsyncOperation();
            pending = (buildIndex, op);
            return op;
        }

        internal static void LoadPending()
        {
            if (pending is not var (index, op)) return;
            pending = null;
            foreach (var go in Object.all.OfType<GameObject>().Where(g => g.transform.parent == null && !g.kept).ToArray())
                Object.DestroyImmediate(go);
            active = new Scene { buildIndex = index };
            Frames.loading = true;
            try { scenes[index](); }
            finally { Frames.loading = false; }
            foreach (var b in Object.all.OfType<Behaviour>().ToArray()) b.Refresh();
            op.isDone = true;
        }
    }
}
