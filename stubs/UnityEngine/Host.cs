// Stand-in for the Unity engine: the host's frame loop, messages, coroutines, time, input, scenes and application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The part of the engine that the example drives: it builds a scene, wakes it and runs frames.
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static float fixedTime;
        static string sceneToLoad;

        public static int frameCount { get; private set; }
        public static float frameTime = 1f / 60f;
        // Builds the named scene's objects; SceneManager.LoadScene calls it.
        public static Action<string> sceneBuilder;

        // A prefab: kept out of the scene, never woken, only instantiated.
        public static GameObject MakeAsset(GameObject go)
        {
            go.asset = true;
            return go;
        }

        // Wakes everything built since the last wake, in the order made.
        public static void Wake()
        {
            foreach (GameObject go in objects.ToList())
                if (!go.released && go.inScene && go.transform.parent == null) Release(go);
        }

        internal static void Release(GameObject root)
        {
            var tree = root.Tree().ToList();
            foreach (GameObject go in tree) go.released = true;
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToList()) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || !c.gameObject.activeInHierarchy || c is Transform) return;
            c.awoken = true;
            Send(c, "Awake");
            if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go.released) return;
            foreach (GameObject g in go.Tree(true).ToList())
                foreach (Component c in g.components.ToList())
                {
                    if (active && !c.awoken) { Wake(c); continue; }
                    if (!(c is Behaviour b) || !b.enabled || !c.awoken) continue;
                    if (!active) StopCoroutines(c);
                    Send(c, active ? "OnEnable" : "OnDisable");
                }
        }

        static void StopCoroutines(Component c)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == c) co.done = true;
        }

        // Calls a message by name, found on the class or its bases whatever its access.
        internal static object Send(Component c, string method, params object[] args)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                methods[(type, method)] = m;
            }
            if (m == null) return null;
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && method == "Start" && c is MonoBehaviour mb)
                    StartCoroutine(mb, null, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, string name, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, name = name, routine = routine, startFrame = frameCount };
            if (routine == null) return co;
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            // Any yield other than WaitForSeconds, including a yielded Coroutine, resumes on the
            // next frame; Unity instead waits for a yielded coroutine to finish.
            co.waitUntil = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) destroys.Add((obj, Time.time + t));
        }

        /// <summary>
        /// DestroyNow sends no OnDestroy, unlike Unity, which sends OnDestroy to a destroyed
        /// object's scripts.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                go.transform.parent?.children.Remove(go.transform);
                foreach (GameObject g in go.Tree().ToList())
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) { c.destroyed = true; StopCoroutines(c); }
                    objects.Remove(g);
                }
                return;
            }
            if (obj is Component comp)
            {
                if (comp is Behaviour b && b.enabled && b.awoken && comp.gameObject.activeInHierarchy) Send(b, "OnDisable");
                StopCoroutines(comp);
                comp.gameObject.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        static IEnumerable<Behaviour> Running(bool startedOnly = true) =>
            objects.ToList().Where(g => g.released && g.inScene && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Behaviour>().ToList())
                .Where(b => b.enabled && b.awoken && !b.destroyed && (b.started || !startedOnly));

        // One frame: Start, fixed steps and triggers, Update, coroutines, LateUpdate, animators, destroys.
        public static void Frame()
        {
            Wake();
            frameCount++;
            Graphics.calls.Clear();
            Time.deltaTime0 = frameTime;
            Time.time += Time.deltaTime;
            foreach (Behaviour b in Running(false))
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            fixedTime += Time.deltaTime;
            Time.inFixedStep = true;
            for (; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                foreach (Behaviour b in Running()) if (b.isActiveAndEnabled) Send(b, "FixedUpdate");
                CheckTriggers();
            }
            Time.inFixedStep = false;
            foreach (Behaviour b in Running()) if (b.isActiveAndEnabled) Send(b, "Update");
            coroutines.RemoveAll(c => c.done);
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.startFrame == frameCount) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Time.time >= co.waitUntil) Step(co);
            }
            foreach (Behaviour b in Running()) if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            // Animators advance after LateUpdate here, while Unity runs its animation update
            // between Update and LateUpdate.
            foreach (Animator a in Running().OfType<Animator>()) a.Advance(Time.deltaTime);
            foreach (var d in destroys.ToList())
                if (d.time <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            if (sceneToLoad != null) LoadNow();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        // The editor's part: sends OnDrawGizmos (and OnDrawGizmosSelected) to the scene's objects.
        public static void DrawGizmos(bool selected = false)
        {
            Gizmos.calls.Clear();
            foreach (GameObject g in objects.ToList().Where(g => g.inScene && g.activeInHierarchy))
                foreach (Component c in g.components.ToList())
                {
                    Send(c, "OnDrawGizmos");
                    if (selected) Send(c, "OnDrawGizmosSelected");
                }
        }

        static void CheckTriggers()
        {
            var colliders = objects.Where(g => g.released && g.inScene && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Only OnTriggerEnter is sent for new pairs, whereas Unity also sends
                    // OnTriggerStay and OnTriggerExit.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Physics.Overlaps(a, b)) now.Add((a, b));
                }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                foreach (Component c in pair.Item1.gameObject.components.ToList()) Send(c, "OnTriggerEnter", pair.Item2);
                foreach (Component c in pair.Item2.gameObject.components.ToList()) Send(c, "OnTriggerEnter", pair.Item1);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        internal static void LoadScene(string name) { sceneToLoad = name; }

        static void LoadNow()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            destroys.Clear();
            sceneBuilder?.Invoke(name);
            Wake();
        }

        // Clears the scene and every record, for a new run.
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            touching.Clear();
            sceneToLoad = null;
            frameCount = 0;
            fixedTime = 0f;
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.Clear();
            Graphics.calls.Clear();
            Gizmos.calls.Clear();
            Application.quitCount = 0;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) yield return f;
        }

        // As Unity's serializer does: a serialized array, string or serializable class is never null.
        internal static void FillSerialized(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }
    }

    public static class Time
    {
        internal static float deltaTime0;
        internal static bool inFixedStep;
        /// <summary>
        /// Time.time is a writable field advanced by Host.Frame, whereas Unity's is read-only.
        /// </summary>
        public static float time;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : deltaTime0 * timeScale;
    }

    /// <summary>
    /// Only these keys exist, numbered in this order; Unity's KeyCode has many more keys with other
    /// values.
    /// </summary>
    public enum KeyCode { None, A, D, Q, S, W, Z, Space, Escape, Return }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], lastButtons = new bool[3];
        /// <summary>
        /// This is a writable field set by the host, whereas Unity's mousePosition is read-only and
        /// follows the real mouse.
        /// </summary>
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttons[button] && !lastButtons[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && lastButtons[button];
        public static bool anyKeyDown => keys.Any(k => !lastKeys.Contains(k)) || Enumerable.Range(0, 3).Any(GetMouseButtonDown);

        // For the host: press or release a key or a mouse button before the next frame.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key); else keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down) { buttons[button] = down; }

        internal static void EndFrame()
        {
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
            Array.Copy(buttons, lastButtons, 3);
        }

        internal static void Clear()
        {
            keys.Clear();
            lastKeys.Clear();
            Array.Clear(buttons, 0, 3);
            Array.Clear(lastButtons, 0, 3);
        }
    }

    public static class Application
    {
        public static int quitCount;
        /// <summary>
        /// These values are fixed here, whereas Unity reports whether it runs in the editor and in
        /// play mode.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// This only counts calls, whereas Unity's Quit closes a built player.
        /// </summary>
        public static void Quit() { quitCount++; }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Debug
    {
        /// <summary>
        /// Both write to the process's console and error stream, not to Unity's console and log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
    }
}
