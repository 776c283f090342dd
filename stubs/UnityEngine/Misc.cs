// Plain stand-in of the Unity engine's time, input, screen, application, preferences and the
// Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static int frameCount;
        public static float timeScale = 1f;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        // True for the one frame after the host presses the key.
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 480;
    }

    public enum RuntimePlatform { Android = 11, WP8Player = 26 }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;

        // At the end of the frame the scene's objects are destroyed and the next scene is built.
        public static void LoadLevel(string name) => LoadLevelAsync(name);

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { scene = name };
            Engine.pendingLoads.Add(op);
            return op;
        }
    }

    // What is saved lasts across runs in a plain text file in the working directory.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) values[line.Substring(0, eq)] = v;
                    }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public delegate void AndroidJavaRunnable();

    // Stands in for the Android bridge: runOnUiThread runs the runnable; any other call prints
    // <class>.<method>(<arguments>) to the log, so a toast's text shows.
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable run) run();
            else Engine.Log(className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }
}
