// Stand-in for the Unity engine's player loop: lifecycle messages, coroutines, end-of-frame destroy, input and assets,
// driven by the host program (player/ or a test) that calls Frame() or Run*().
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Func<bool>> tickers = new List<Func<bool>>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly List<(object button, float seconds)> presses = new List<(object, float)>();
        static readonly HashSet<object> down = new HashSet<object>();
        static readonly Dictionary<object, float> held = new Dictionary<object, float>();
        internal static float time, deltaTime;
        static int tick;
        public static int frameCount { get; private set; }

        // ---- the loop ----
        public static void Frame()
        {
            float now = (float)clock.Elapsed.TotalSeconds;
            // deltaTime is the raw wall-clock gap since the last frame, or 1/60 s on the first
            // frame, with no cap. Unity clamps it by Time.maximumDeltaTime, so a long stall here
            // gives tweens, audio and timers one large step.
            deltaTime = frameCount == 0 ? 1 / 60f : now - time;
            time = now;
            frameCount++;
            lock (presses)
            {
                foreach (var (button, seconds) in presses) { down.Add(button); held[button] = time + seconds; }
                presses.Clear();
            }
            while (posted.TryDequeue(out var action)) Try(action);
            // As Unity does when a GameObject starts: OnApplicationPause(false) after Awake, then Start before the first Update.
            foreach (var b in Behaviours())
                if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Call(b, "OnApplicationPause", new object[] { false }); Call(b, "Start"); }
            // Only Update is sent each frame; Unity's FixedUpdate and LateUpdate messages are
            // never called here.
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            StepCoroutines(false);
            foreach (var t in tickers.ToArray()) { bool more = false; Try(() => more = t()); if (!more) tickers.Remove(t); }
            StepCoroutines(true);
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            coroutines.RemoveAll(c => c.done);
            down.Clear();
            foreach (var b in held.Where(h => time >= h.Value).Select(h => h.Key).ToList()) held.Remove(b);
        }

        /// <summary>Runs frames in real time, about 60 a second.</summary>
        public static void RunFor(float seconds)
        {
            float end = (float)clock.Elapsed.TotalSeconds + seconds;
            do FrameAndSleep(); while (clock.Elapsed.TotalSeconds < end);
        }
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10)
        {
            float end = (float)clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                FrameAndSleep();
                if (condition()) return true;
            }
            return false;
        }
        static void FrameAndSleep()
        {
            var start = clock.Elapsed;
            Frame();
            var rest = TimeSpan.FromMilliseconds(16) - (clock.Elapsed - start);
            if (rest > TimeSpan.Zero) Thread.Sleep(rest);
        }

        /// <summary>Runs an action on the main thread at the start of the next frame (any thread may call it).</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Drops the whole scene, its assets and pending work (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); tickers.Clear(); pendingDestroy.Clear(); assets.Clear();
            while (posted.TryDequeue(out _)) { }
            lock (presses) presses.Clear();
            down.Clear(); held.Clear();
        }

        /// <summary>The active root objects of the scene.</summary>
        public static GameObject[] Roots() => objects.Where(go => go.transform.parent == null && go.activeInHierarchy).ToArray();

        static IEnumerable<Behaviour> Behaviours() =>
            objects.ToArray().SelectMany(go => go.components.OfType<Behaviour>().ToArray());

        internal static void AddTicker(Func<bool> ticker) => tickers.Add(ticker);

        static void Try(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- messages ----
        internal static bool Call(Component target, string method, object[] args = null, bool sendMessage = false)
        {
            args ??= Array.Empty<object>();
            var m = Method(target.GetType(), method, args.Length);
            if (m == null && sendMessage && args.Length == 1) { m = Method(target.GetType(), method, 0); args = Array.Empty<object>(); }
            if (m == null) return false;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
        static MethodInfo Method(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(Component); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return methods[key] = found;
        }

        /// <summary>Sends OnApplicationPause(pause) to every behaviour, as the OS does.</summary>
        public static void ApplicationPause(bool pause) { foreach (var b in Behaviours()) if (b.awoken) Call(b, "OnApplicationPause", new object[] { pause }); }
        /// <summary>
        /// Only OnApplicationQuit is sent here. Unity then goes on to disable and destroy every
        /// object, but here OnDisable and OnDestroy are not called and the scene stays as it is.
        /// </summary>
        public static void ApplicationQuit() { foreach (var b in Behaviours()) if (b.awoken) Call(b, "OnApplicationQuit"); }

        // ---- activation ----
        internal static void ChangeActivation(GameObject root, Action change)
        {
            var tree = new List<GameObject>();
            Collect(root.transform, tree);
            var before = tree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                var go = tree[i];
                if (go.destroyed || go.activeInHierarchy == before[i]) continue;
                foreach (var b in go.components.OfType<Behaviour>().ToArray())
                {
                    if (go.activeInHierarchy) Awaken(b);
                    else if (b.awoken)
                    {
                        if (b.enabledFlag) Call(b, "OnDisable");
                        if (b is MonoBehaviour mb) StopCoroutines(mb);
                    }
                }
            }
        }
        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (var c in t.children) Collect(c, into);
        }
        internal static void Awaken(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        // As Unity's serializer does for a component's serialized fields: events and lists are never null.
        internal static void InitSerializedFields(Component c)
        {
            // Only string, array, List<> and UnityEvent fields are filled here. Unity's serializer
            // also creates instances for fields of [Serializable] classes, which stay null here.
            if (!(c is MonoBehaviour) || c.GetType().Assembly == typeof(Host).Assembly) return;
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t))
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        // ---- destroy / instantiate ----
        internal static void Destroy(Object o) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.awoken)
                {
                    if (b.isActiveAndEnabled) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            // Only prefabs registered through RegisterPrefab can be instantiated here. Unity can
            // clone any Object, including scene GameObjects and components, all of which throw
            // here.
            if (!(original is GameObject asset) || asset.prefab == null)
                throw new ArgumentException("The Object you want to instantiate is null or not a prefab.");
            var go = asset.prefab();
            go.name = asset.name + "(Clone)";
            if (parent != null) go.transform.SetParent(parent, false);
            if (position.HasValue) { go.transform.position = position.Value; go.transform.rotation = rotation; }
            // The clone is always activated here, whereas Unity keeps the original's own active
            // state, so a prefab saved inactive stays inactive there.
            go.SetActive(true);
            return go as T;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner) { foreach (var c in coroutines) if (c.owner == (object)owner) c.done = true; }
        static void StepCoroutines(bool endOfFrame)
        {
            tick++;
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.stepFrame >= tick) continue;
                bool ready = co.waitingFor switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && time >= co.resumeAt,
                    AsyncOperation op => !endOfFrame && op.isDone,
                    Coroutine other => !endOfFrame && other.done,
                    _ => !endOfFrame
                };
                if (ready) Step(co);
            }
        }
        static void Step(Coroutine co)
        {
            co.stepFrame = tick;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved = false;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (!moved) { co.stack.Pop(); co.done = co.stack.Count == 0; continue; }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = top.Current;
                if (top.Current is WaitForSeconds w) co.resumeAt = time + w.seconds;
                break;
            }
        }

        // ---- input: presses the host makes land on the next frame ----
        /// <summary>Presses a key or button (KeyCode, HVR ButtonType, Gvr's app button) for the next frame, held for the given seconds.</summary>
        public static void Press(object button, float holdSeconds = 0) { lock (presses) presses.Add((button, holdSeconds)); }
        internal static bool IsDown(object button) => down.Contains(button);
        internal static bool IsHeld(object button) => held.ContainsKey(button);

        // ---- assets ----
        /// <summary>Registers a prefab: Resources.Load(path) returns it, Instantiate builds a fresh copy with the builder (which returns an inactive root).</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            var asset = new GameObject(path.Split('/').Last());
            objects.Remove(asset);
            asset.prefab = build;
            assets[path] = asset;
        }
        public static void RegisterAsset(string path, Object asset) => assets[path] = asset;
        internal static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out var asset)) return asset as T;
            // A missing sprite path gives a blank Sprite, cached under that path, where Unity's
            // Resources.Load returns null. Other missing types give null, as in Unity.
            if (typeof(T) == typeof(Sprite)) return (T)(assets[path] = new Sprite { name = path });   // a blank placeholder
            return null;
        }
    }
}
