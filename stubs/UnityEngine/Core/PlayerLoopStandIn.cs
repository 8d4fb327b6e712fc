// Stand-in for Unity's player loop (the engine's part, not Unity's code): it runs the
// [RuntimeInitializeOnLoadMethod] methods, builds the scenes the host registers, calls the MonoBehaviour
// messages found by reflection, steps frames, coroutines and destruction, and runs a main-thread
// SynchronizationContext so that async code resumes inside the loop as it does in Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoopStandIn
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_SentMessages = new Dictionary<(Type, string, bool), MethodInfo>();
        private static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        private static readonly MainThreadContext s_Context = new MainThreadContext();
        private static readonly List<MethodInfo> s_AfterSceneLoad = new List<MethodInfo>();
        private static int s_Loading;
        private static Thread s_MainThread;
        private static (string name, LoadSceneMode mode, AsyncOperation op)? s_PendingScene;

        /// <summary>Runs once a frame before the scripts' Update (web requests, devices).</summary>
        public static event Action EarlyUpdate;

        /// <summary>Runs once a frame at the fixed step (physics).</summary>
        public static event Action FixedStep;

        /// <summary>When set, each frame lasts at least Time.deltaTime of real time (the interactive host).</summary>
        public static bool RealTime { get; set; }

        public static bool QuitRequested { get; internal set; }

        public static bool IsMainThread => Thread.CurrentThread == s_MainThread;

        /// <summary>The host registers how each scene is built (scenes are not assets here).</summary>
        public static void RegisterScene(string name, Action build) => s_SceneBuilders[name] = build;

        /// <summary>Starts the player: the runtime-initialise methods, then the first scene.</summary>
        public static void Boot(string firstScene)
        {
            EnsureMainThread();
            RunInitialiseMethods(RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad);
            LoadSceneNow(firstScene, LoadSceneMode.Single);
            foreach (MethodInfo m in s_AfterSceneLoad) CallStatic(m);
        }

        /// <summary>Builds a scene from a host action; Awake and OnEnable run once every object is in place.</summary>
        public static void BuildScene(Action build)
        {
            EnsureMainThread();
            s_Loading++;
            try { build(); }
            finally { s_Loading--; }
            if (s_Loading == 0)
                foreach (GameObject go in GameObject.s_All.ToArray())
                    if (go.transform.m_Parent == null && go.activeInHierarchy) ActivateHierarchy(go);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        /// <summary>Steps frames until the condition holds or the real-time timeout passes.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (QuitRequested || watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        public static void Frame()
        {
            EnsureMainThread();
            var watch = Stopwatch.StartNew();
            Time.Advance();
            if (s_PendingScene.HasValue)
            {
                var pending = s_PendingScene.Value;
                s_PendingScene = null;
                LoadSceneNow(pending.name, pending.mode);
                pending.op?.Complete();
            }
            Networking.UnityWebRequest.PollAll();
            Safe(() => EarlyUpdate?.Invoke());
            s_Context.Drain();
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_Started && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            Time.s_InFixed = true;
            foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled && mb.m_Started) Call(mb, "FixedUpdate");
            // FixedUpdate, the physics step and the fixed-phase coroutines run exactly once a
            // frame here, each with one Time.fixedDeltaTime step. Unity instead runs them as many
            // times as whole fixed steps fit in the elapsed time, which can be zero or several
            // times in one frame.
            Physics.Simulate(Time.fixedDeltaTime);
            Safe(() => FixedStep?.Invoke());
            Coroutines.Step(Coroutines.Phase.Fixed);
            Time.s_InFixed = false;
            foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled && mb.m_Started) Call(mb, "Update");
            Coroutines.Step(Coroutines.Phase.Update);
            s_Context.Drain();
            foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled && mb.m_Started) Call(mb, "LateUpdate");
            Coroutines.Step(Coroutines.Phase.EndOfFrame);
            foreach (var entry in s_DestroyQueue.ToArray())
                if (entry.time <= Time.time)
                {
                    s_DestroyQueue.Remove(entry);
                    if (!Object.IsNull(entry.obj)) entry.obj.DestroyNow();
                }
            if (RealTime)
            {
                int rest = (int)(Time.deltaTime * 1000f - watch.ElapsedMilliseconds);
                if (rest > 0) Thread.Sleep(rest);
            }
        }

        /// <summary>Ends the player as Unity does on quit: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            foreach (MonoBehaviour mb in Behaviours()) if (mb.m_Awoken) Call(mb, "OnApplicationQuit");
            Reset();
        }

        /// <summary>Returns the engine to a fresh start (tests begin each case with it).</summary>
        public static void Reset()
        {
            EnsureMainThread();
            foreach (GameObject go in GameObject.s_All.Where(g => g.transform.m_Parent == null).ToArray())
                if (!go.m_Destroyed) DestroyGameObject(go);
            foreach (Object o in Object.s_Live.Values.ToArray()) o.DestroyNow();
            GameObject.s_All.Clear();
            Coroutines.Clear();
            Networking.UnityWebRequest.AbortAll();
            Input.Reset();
            Physics.Reset();
            XR.InputDevices.Reset();
            s_DestroyQueue.Clear();
            s_Context.Clear();
            s_PendingScene = null;
            s_AfterSceneLoad.Clear();
            QuitRequested = false;
            EarlyUpdate = null;
            FixedStep = null;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            AddressableAssets.Addressables.Reset();
            Application.Reset();
        }

        internal static void EnsureMainThread()
        {
            if (s_MainThread == null || !s_MainThread.IsAlive) s_MainThread = Thread.CurrentThread;
            if (SynchronizationContext.Current != s_Context) SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed) yield return mb;
            }
        }

        // ---- scenes ----

        internal static bool RequestSceneLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (!s_SceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            s_PendingScene = (name, mode, op);
            return true;
        }

        internal static bool HasScene(string name) => s_SceneBuilders.ContainsKey(name);

        private static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.s_All.Where(g => g.transform.m_Parent == null && !g.m_DontDestroyOnLoad).ToArray())
                    if (!go.m_Destroyed) DestroyGameObject(go);
                SceneManager.UnloadAll();
            }
            Scene scene = SceneManager.AddScene(name, mode == LoadSceneMode.Single);
            s_SceneBuilders.TryGetValue(name, out Action build);
            Scene active = SceneManager.s_ActiveScene;
            SceneManager.s_ActiveScene = scene; // the objects built now belong to the loading scene
            if (build != null) BuildScene(build);
            if (mode == LoadSceneMode.Additive) SceneManager.s_ActiveScene = active;
            SceneManager.RaiseSceneLoaded(scene, mode);
        }

        private static void RunInitialiseMethods(params RuntimeInitializeLoadType[] types)
        {
            var methods = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            foreach (Assembly assembly in ScriptAssemblies())
            {
                foreach (Type type in TypesOf(assembly))
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && m.GetParameters().Length == 0) methods.Add((attribute.loadType, m));
                    }
            }
            foreach (RuntimeInitializeLoadType type in types)
                foreach (var entry in methods.Where(e => e.Item1 == type)) CallStatic(entry.Item2);
            s_AfterSceneLoad.Clear();
            s_AfterSceneLoad.AddRange(methods.Where(e => e.Item1 == RuntimeInitializeLoadType.AfterSceneLoad).Select(e => e.Item2));
        }

        // The scripts are the loaded assemblies that reference the engine, and the ones they reference.
        private static IEnumerable<Assembly> ScriptAssemblies()
        {
            Assembly engine = typeof(Object).Assembly;
            var seen = new HashSet<Assembly>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null) queue.Enqueue(entry);
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                if (a == engine || a.IsDynamic || !seen.Add(a)) continue;
                AssemblyName[] references = a.GetReferencedAssemblies();
                if (!references.Any(r => r.Name == engine.GetName().Name)) continue;
                yield return a;
                foreach (AssemblyName r in references)
                {
                    try { queue.Enqueue(Assembly.Load(r)); }
                    catch (Exception) { }
                }
            }
        }

        // An assembly's types; those that load when some of them don't.
        internal static Type[] TypesOf(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        private static void CallStatic(MethodInfo m)
        {
            try { m.Invoke(null, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // ---- messages ----

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                if (found != null) break;
            }
            s_Messages[(type, name)] = found;
            return found;
        }

        internal static void Call(Object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                // Any message that returns an IEnumerator is started as a coroutine here,
                // including Update, FixedUpdate and LateUpdate. Unity accepts a coroutine only for
                // some messages, such as Start, and reports an error for Update-like ones.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
        }

        /// <summary>Calls a message that takes one argument (OnTriggerEnter, OnValidate-like hooks).</summary>
        public static void SendMessageTo(MonoBehaviour target, string methodName, object value)
        {
            var key = (target.GetType(), methodName, value == null);
            if (!s_SentMessages.TryGetValue(key, out MethodInfo m))
            {
                // Per class from the target's own: the first method taking the argument (or none without one),
                // else the first taking at most one.
                for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                {
                    MethodInfo loose = null;
                    foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (x.Name != methodName) continue;
                        int count = x.GetParameters().Length;
                        if (count == (value == null ? 0 : 1))
                        {
                            m = x;
                            break;
                        }
                        if (loose == null && count <= 1) loose = x;
                    }
                    m = m ?? loose;
                }
                s_SentMessages[key] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
                if (result is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
        }

        /// <summary>What the editor does when an inspector value changes: calls OnValidate.</summary>
        public static void Validate(Object target) => Call(target, "OnValidate");

        private static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- activation ----

        internal static void ActivateHierarchy(GameObject go)
        {
            if (s_Loading > 0) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Wake(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) ActivateHierarchy(child.gameObject);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) Sleep(mb);
            foreach (Transform child in go.transform.m_Children.ToArray()) DeactivateHierarchy(child.gameObject);
        }

        private static void Sleep(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb, true);
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_Loading == 0 && c is MonoBehaviour mb) Wake(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy || s_Loading > 0) return;
            if (mb.m_Enabled) Wake(mb);
            else if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_DestroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy) DeactivateHierarchy(go);
            DestroyContents(go);
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
        }

        private static void DestroyContents(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyContents(child.gameObject);
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, "OnDestroy");
                if (c is MonoBehaviour owner) Coroutines.StopAll(owner, true);
                c.MarkDestroyed();
            }
            go.MarkDestroyed();
            GameObject.s_All.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Transform) return;
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                if (mb.m_Awoken) Call(mb, "OnDestroy");
            }
            c.MarkDestroyed();
            c.gameObject.m_Components.Remove(c);
        }

        // ---- the main-thread synchronisation context ----

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    m_Queue.Enqueue((s => { try { d(s); } finally { done.Set(); } }, state));
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            public void Drain()
            {
                int count = m_Queue.Count;
                while (count-- > 0 && m_Queue.TryDequeue(out var work))
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            public void Clear()
            {
                while (m_Queue.TryDequeue(out _)) { }
            }
        }
    }
}
