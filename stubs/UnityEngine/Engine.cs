// Host side of the Unity engine stand-in (not Unity API): the frame loop, time, the destroy queue,
// coroutines, scene builders and physics contacts. Tests and the start drive the project through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        /// <summary>Called after each frame; the tweens stand-in hooks in here.</summary>
        public static event Action<float> FrameEnded;
        /// <summary>Each URL that Application.OpenURL was asked to open, and whether Quit was called.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested;

        internal static void AddRoot(GameObject go) { objects.Add(go); }
        internal static void RemoveRoot(GameObject go) { objects.Remove(go); }
        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => o).ToArray(); }
        internal static void Track(MonoBehaviour mb) { if (!live.Contains(mb)) live.Add(mb); }
        internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsAbstract);
            methodCache[key] = m;
            return m;
        }

        /// <summary>An asset (prefab) outside the scene: it and its components stay asleep until instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            RemoveRoot(go);
            go.activeState = false;
            return go;
        }

        /// <summary>Registers what a scene holds: the builder creates its objects when the scene loads.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        internal static bool HasScene(string name) { return scenes.ContainsKey(name); }
        static readonly List<(string name, bool additive, AsyncOperation op)> sceneQueue = new List<(string, bool, AsyncOperation)>();
        internal static void QueueScene(string name, bool additive, AsyncOperation op) { sceneQueue.Add((name, additive, op)); }
        static void LoadScene(string name, bool additive)
        {
            if (!additive)
                foreach (var go in objects.ToArray())
                    if (go && go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
            SceneManagement.SceneManager.active = new SceneManagement.Scene { name = name };
            scenes[name]();
        }

        /// <summary>Clears every object, scene, setting and clock, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go && go.transform.parent == null) go.DestroyNow();
            objects.Clear(); live.Clear(); destroyQueue.Clear(); scenes.Clear(); OpenedURLs.Clear();
            QuitRequested = false;
            Time.Reset(); Input.Reset(); Screen.Reset(); AudioListener.volume = 1;
            UnityEngine.Analytics.Analytics.Events.Clear(); PlayerPrefs.Reload(); Random.InitState(1); AssetBundle.UnloadAll();
            SceneManagement.SceneManager.active = new SceneManagement.Scene { name = "Main" };
            sceneQueue.Clear(); Debug.Errors.Clear();
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        /// <summary>One frame: Start, FixedUpdate, the physics step's forces, Update, coroutines, LateUpdate, OnGUI, invokes, destroys.</summary>
        public static void Step(float dt = 1f / 30f)
        {
            Time.Advance(dt);
            ForEachLive(mb => { if (!mb.started) { mb.started = true; mb.Call("Start"); } });
            // FixedUpdate runs exactly once per Step whatever dt and timeScale are; Unity runs it
            // as many times as fixedDeltaTime fits into the elapsed scaled time, which can be
            // none.
            ForEachLive(mb => mb.Call("FixedUpdate"));
            Rigidbody.Simulate();
            ForEachLive(mb => mb.Call("Update"));
            ForEachLive(mb =>
            {
                foreach (var c in mb.routines.ToArray()) if (!c.done && c.lastFrame != Time.frameCount) Advance(c);
                mb.routines.RemoveAll(c => c.done);
            });
            ForEachLive(mb => mb.Call("LateUpdate"));
            // The animators' IK pass.
            ForEachLive(mb => { var a = mb.GetComponent<Animator>(); if (a && a.enabled && !mb.Call("OnAnimatorIK", 0)) mb.Call("OnAnimatorIK"); });
            ForEachLive(mb => mb.Call("OnGUI"));
            foreach (var mb in live.ToArray())
            {
                if (!mb || !mb.isActiveAndEnabled && mb.invokes.Count == 0) continue;
                var due = mb.invokes.Where(i => i.at <= Time.time + 1e-5f).ToList();
                foreach (var i in due)
                {
                    mb.invokes.Remove(i);
                    if (i.repeat > 0) mb.invokes.Add((i.method, i.at + i.repeat, i.repeat));
                    if (mb) mb.Call(i.method);
                }
            }
            FrameEnded?.Invoke(Time.deltaTime);
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-5f).ToList())
            {
                destroyQueue.Remove(d);
                if (d.obj) d.obj.DestroyNow();
            }
            live.RemoveAll(m => !m);
            foreach (var s in sceneQueue.ToArray())
            {
                sceneQueue.Remove(s);
                LoadScene(s.name, s.additive);
                s.op.isDone = true;
            }
        }

        static void ForEachLive(Action<MonoBehaviour> a)
        {
            foreach (var mb in live.ToArray()) if (mb && mb.isActiveAndEnabled) a(mb);
        }

        /// <summary>Runs a coroutine on until its next wait that is not over yet.</summary>
        internal static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            while (!c.done)
            {
                if (!Ready(c)) return;
                c.waitFor = null;
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { c.done = true; Debug.LogException(ex); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y == null) { c.waitFor = Frame; return; }
                if (y is WaitForSeconds w) { c.waitFor = w; c.waitUntil = Time.time + w.seconds; return; }
                if (y is Coroutine inner) { c.waitFor = inner; continue; }
                if (y is IEnumerator e) { c.stack.Push(e); continue; }
                // Any other yield, WaitForEndOfFrame and WaitForFixedUpdate included, resumes in
                // the next frame's coroutine pass; Unity resumes WaitForEndOfFrame later in the
                // same frame.
                c.waitFor = y is AsyncOperation ? y : Frame;
                return;
            }
        }
        static readonly object Frame = new object();
        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= c.waitUntil;
                case Coroutine inner: return inner.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>A physics contact between two objects: OnTriggerEnter (or OnCollisionEnter) on both sides.</summary>
        public static void Contact(GameObject a, GameObject b, bool trigger = true)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self || !self.activeInHierarchy) continue;
                foreach (var mb in self.GetComponents<MonoBehaviour>())
                {
                    if (!mb.isActiveAndEnabled) continue;
                    if (trigger) mb.Call("OnTriggerEnter", other.GetComponent<Collider>());
                    else mb.Call("OnCollisionEnter", new Collision { gameObject = other, collider = other.GetComponent<Collider>() });
                }
            }
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        /// <summary>
        /// Only 0 or 1; Unity reports values in between while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public static class Time
    {
        /// <summary>
        /// Always the frame's step, even inside FixedUpdate, where Unity returns fixedDeltaTime.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Grows only with the dt given to Step, not with the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // No cap applies here, while Unity limits deltaTime to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
            frameCount++;
        }
        internal static void Reset() { deltaTime = 0; time = 0; realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }
}
