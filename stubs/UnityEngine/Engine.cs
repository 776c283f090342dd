// Plain stand-in of the Unity engine's player loop: scenes, the frame step, messages, coroutines,
// destroys and the log. The host program (the example, the tests) registers a builder for each
// scene, loads one and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static float step = 0.02f;
        public static string sceneName;
        public static readonly List<string> log = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        internal static bool building;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Log(string line) => log.Add(line);

        public static void AddScene(string name, Action build) => builders[name] = build;

        // Keeps an object out of the scene: never found, never updated, only cloned.
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.inScene = false;
            return go;
        }

        public static IEnumerable<GameObject> SceneObjects() =>
            objects.Where(g => g.inScene && !g.destroyed && g.activeInHierarchy).ToList();

        // The scene's objects are destroyed and its builder makes the next one.
        public static void LoadScene(string name)
        {
            if (!builders.TryGetValue(name, out Action build)) { Log("Scene '" + name + "' couldn't be loaded"); return; }
            foreach (GameObject go in objects.ToList()) Kill(go);
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            sceneName = name;
            building = true;
            build();
            building = false;
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent is null) Awaken(go);
        }

        // Wakes the behaviours of an active scene object that have not woken yet.
        internal static void Awaken(GameObject root)
        {
            if (building || !root.inScene || !root.activeInHierarchy) return;
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>())
            {
                if (b.awoken) continue;
                b.awoken = true;
                b.gameObject.everActive = true;
                // Only Awake is sent here; Unity also sends OnEnable to enabled behaviours right
                // after Awake, which this loop never does.
                Call(b, "Awake");
            }
        }

        static List<MonoBehaviour> Live() => SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = step;
            Time.time += step;
            Input.NextFrame();
            foreach (MonoBehaviour b in Live())
                if (Runs(b) && !b.started) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per Step with a fixed deltaTime, whereas Unity may run
            // it zero or several times in one frame, depending on elapsed time.
            Phase("FixedUpdate");
            Physics.Simulate(step);
            Phase("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                // Any other yielded value, such as WaitForEndOfFrame, just resumes on the next
                // frame here, whereas Unity resumes WaitForEndOfFrame at the end of the same
                // frame.
                bool ready = c.waitFor != null ? c.waitFor.done : c.waitUntil >= 0 ? Time.time >= c.waitUntil - 1e-4f : Time.frameCount > c.waitFrame;
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            Phase("LateUpdate");
            GUI.drawn.Clear();
            // OnGUI is called once per frame here, whereas Unity calls it several times per frame,
            // once per GUI event such as layout and repaint.
            foreach (MonoBehaviour b in Live())
                if (Runs(b) && b.started) { GUI.matrix = Matrix4x4.identity; Call(b, "OnGUI"); }
            foreach (var d in pendingDestroys.ToList())
                if (d.at <= Time.time + 1e-4f) { pendingDestroys.Remove(d); Kill(d.obj); }
            if (pendingLoads.Count == 0) return;
            List<AsyncOperation> loads = pendingLoads.ToList();
            pendingLoads.Clear();
            LoadScene(loads.Last().scene);
            foreach (AsyncOperation op in loads) op.isDone = true;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / step); i > 0; i--) Step();
        }

        static void Phase(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (Runs(b) && b.started) Call(b, message);
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                // Unity sends OnDisable to enabled behaviours before OnDestroy; this stub never
                // sends OnDisable.
                foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
                // OnDestroy goes to each behaviour that woke.
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Call(b, "OnDestroy");
                foreach (Component c in go.components) c.destroyed = true;
                go.transform.parent = null;
                objects.Remove(go);
            }
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        internal static void StopCoroutinesUnder(GameObject root)
        {
            var under = new HashSet<GameObject>(root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject));
            foreach (Coroutine c in coroutines)
                if (under.Contains(c.owner.gameObject)) c.done = true;
        }

        internal static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                c.done = true;
                LogException(e, c.owner.GetType().Name, "coroutine");
                return;
            }
            object current = c.routine.Current;
            c.waitFor = current as Coroutine;
            if (current is IEnumerator nested) c.waitFor = c.owner.StartCoroutine(nested);
            c.waitUntil = current is WaitForSeconds w ? Time.time + w.seconds : -1;
            c.waitFrame = Time.frameCount;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return methods[(type, name)] = found;
        }

        // Calls a message on one behaviour; returns false when it has no such method.
        internal static bool Call(MonoBehaviour b, string name, object value = null)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 1 && value != null)
                args[0] = value is IConvertible && ps[0].ParameterType.IsPrimitive ? Convert.ChangeType(value, ps[0].ParameterType) : value;
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException, b.GetType().Name, name);
            }
            return true;
        }

        static void LogException(Exception e, string script, string method) =>
            Log(e.GetType().Name + ": " + e.Message + " (" + script + "." + method + ")");

        internal static void Send(IEnumerable<GameObject> receivers, string method, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in receivers.ToList())
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                    received |= Call(b, method, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Log("SendMessage " + method + " has no receiver!");
        }
    }
}
