// Stand-in for the Unity engine (UnityEngine): the frame driver Engine (not a Unity API: hosts and tests
// run frames with it), Time, Input, Debug, Screen, Application, PlayerPrefs and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1 / 30f;
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        internal static int s_Frame;
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();

        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }
        public static void KeyDown(KeyCode key) { s_Keys.Add(key); }

        // One frame: Start, Update, coroutines, OnRenderImage of enabled cameras, end-of-frame coroutines.
        public static void Frame()
        {
            s_Frame++;
            Time.deltaTime = FrameTime;
            Time.s_Time += FrameTime;
            Input.s_Down = s_Keys;
            s_Keys = new HashSet<KeyCode>();
            Microphone.Update();
            // Frame sends no FixedUpdate or LateUpdate, both of which Unity sends every frame.
            var live = Live<MonoBehaviour>();
            foreach (var b in live)
                if (!b.m_Started && b.isActiveAndEnabled) { b.m_Started = true; Call(b, "Start"); }
            foreach (var b in live)
                if (b.m_Started && b.isActiveAndEnabled) Call(b, "Update");
            RunRoutines(false);
            foreach (var cam in Live<Camera>())
            {
                if (!cam.isActiveAndEnabled) continue;
                RenderTexture src = null;
                foreach (var b in cam.gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (b.isActiveAndEnabled && Find(b.GetType(), "OnRenderImage", 2) != null)
                        Call(b, "OnRenderImage", src = src ?? new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24), cam.targetTexture);
            }
            RunRoutines(true);
        }

        public static void Run(float seconds)
        {
            for (double end = Time.s_Time + seconds - 1e-6; Time.s_Time < end; ) Frame();
        }

        public static void Pause(bool paused)
        {
            foreach (var b in Live<MonoBehaviour>()) Call(b, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (var b in Live<MonoBehaviour>()) Call(b, "OnApplicationQuit");
            DestroyAll();
        }

        // Back to an empty world: every object destroyed, static state cleared, settings read again.
        public static void Reset()
        {
            DestroyAll();
            s_Routines.Clear();
            s_Keys.Clear();
            s_Frame = 0;
            FrameTime = 1 / 30f;
            Time.s_Time = 0;
            Time.deltaTime = 0;
            Input.s_Down = new HashSet<KeyCode>();
            Input.mousePosition = Vector3.zero;
            RenderTexture.active = null;
            PlayerPrefs.s_Prefs = null;
            Microphone.s_Clip = null;
        }

        static void DestroyAll()
        {
            foreach (var g in s_Objects.ToArray()) Object.DestroyImmediate(g);
            s_Objects.Clear();
        }

        internal static List<T> Live<T>()
        {
            return s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).OfType<T>().ToList();
        }

        // A message method of a MonoBehaviour, private ones of base classes too: argc arguments, else none.
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            MethodInfo none = null;
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name)
                    {
                        int n = m.GetParameters().Length;
                        if (n == argc) return m;
                        if (n == 0 && none == null) none = m;
                    }
            return none;
        }

        // Sends a message as Unity does: false when there is no such method; an exception is logged.
        internal static bool Call(MonoBehaviour target, string name, params object[] args)
        {
            if (args.Length == 1 && args[0] == null && Find(target.GetType(), name, 1) == null) args = new object[0];
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return false;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            s_Routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(Predicate<Coroutine> match)
        {
            foreach (var c in s_Routines.Where(c => match(c)).ToArray()) { c.m_Done = true; s_Routines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more || c.m_Done) { c.m_Done = true; s_Routines.Remove(c); return; }
            c.m_Wait = c.m_Routine.Current;
            c.m_Frame = s_Frame;
            if (c.m_Wait is WaitForSeconds) c.m_Until = Time.s_Time + ((WaitForSeconds)c.m_Wait).m_Seconds;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in s_Routines.ToArray())
                if (!c.m_Done && Ready(c, endOfFrame)) Step(c);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.m_Frame >= s_Frame) return false;
            if (w is WaitForSeconds) return Time.s_Time + 1e-6 >= c.m_Until;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is WWW) return ((WWW)w).isDone;
            return true;
        }

        internal static string Setting(string name, string defaultValue)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? defaultValue : v;
        }

        internal static string Text(byte[] bytes)
        {
            using (var r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8)) return r.ReadToEnd();
        }
    }

    /// <summary>
    /// Time advances only when Frame runs, by FrameTime per frame (1/30 s unless changed), never
    /// with the wall clock, and deltaTime is that fixed step, while Unity measures real elapsed
    /// time.
    /// </summary>
    public static class Time
    {
        internal static double s_Time;
        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogError(object message) { Console.Error.WriteLine(message ?? "Null"); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    // Settings SCREEN_WIDTH and SCREEN_HEIGHT, 1280x720 by default.
    public static class Screen
    {
        public static int width { get { return int.Parse(Engine.Setting("SCREEN_WIDTH", "1280")); } }
        public static int height { get { return int.Parse(Engine.Setting("SCREEN_HEIGHT", "720")); } }
    }

    public static class Application
    {
        // Setting UNITY_DATA_PATH, ./PlayerData by default.
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Engine.Setting("UNITY_DATA_PATH", "PlayerData"));
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    // Kept in PlayerPrefs.json in persistentDataPath.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Prefs;
        static string s_File;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Prefs == null || file != s_File)
                {
                    s_File = file;
                    s_Prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return s_Prefs;
            }
        }

        static void Save() { File.WriteAllText(s_File, JsonSerializer.Serialize(s_Prefs)); }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Prefs.TryGetValue(key, out value) ? value : defaultValue;
        }
        /// <summary>
        /// Every change is written to the file at once, while Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return Engine.Text(bytes); } }
    }

    // Loads a TextAsset from the Resources folder beside the assemblies; the path has no extension.
    public static class Resources
    {
        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            // A path that includes the file extension also works here, which Unity's
            // Resources.Load does not accept; if several files match, the first one found is used.
            string file = File.Exists(full) ? full : Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            // Only a TextAsset ever comes back, whatever the file holds, so Load<T> for any other
            // asset type gives null, unlike Unity.
            return file == null ? null : new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) };
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }
}
