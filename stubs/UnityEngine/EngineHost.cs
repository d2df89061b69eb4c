// Stand-in for the Unity player loop: EngineHost lets a host run frames (Awake/OnEnable/Start, Update, Invoke, coroutines, LateUpdate, destroys, level loads).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string resourcesPath, persistentDataPath, temporaryCachePath, dataPath;

        // Frame time: a fixed 1/30 s per Step unless RealTime is set, then the real time since the last Step.
        public static bool RealTime { get; set; }

        public static bool HasQuit { get { return EngineLoop.quitRequested; } }

        public static string ResourcesPath
        {
            get { return resourcesPath ?? Path.Combine(GameFolder(), "Resources"); }
            set { resourcesPath = value; }
        }

        public static string PersistentDataPath
        {
            get
            {
                // Unity picks a folder for each platform; here a path set by the host comes first,
                // then UNITY_PERSISTENT_DATA_PATH when it is set and not empty, else a data folder
                // beside the running program. Setting the path also calls PlayerPrefs.Reload.
                if (persistentDataPath != null) return persistentDataPath;
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                return !string.IsNullOrEmpty(env) ? env : Path.Combine(AppContext.BaseDirectory, "data");
            }
            set { persistentDataPath = value; PlayerPrefs.Reload(); }
        }

        public static string TemporaryCachePath
        {
            get { return temporaryCachePath ?? Path.Combine(AppContext.BaseDirectory, "cache"); }
            set { temporaryCachePath = value; }
        }

        // Application.dataPath: on the device this is the installed package; here installed.pkg of the
        // persistent data folder when the folder holds one (a device with its installed client), else the game's folder.
        public static string DataPath
        {
            get
            {
                if (dataPath != null) return dataPath;
                string installed = Path.Combine(PersistentDataPath, "installed.pkg");
                return File.Exists(installed) ? installed : GameFolder();
            }
            set { dataPath = value; }
        }

        internal static Assembly GameAssembly()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (a.GetName().Name == "Assembly-CSharp") return a;
            return null;
        }

        static string GameFolder()
        {
            Assembly a = GameAssembly();
            if (a != null && !string.IsNullOrEmpty(a.Location)) return Path.GetDirectoryName(a.Location);
            return AppContext.BaseDirectory.TrimEnd('/', '\\');
        }

        // Scenes are not written: the host puts a loaded level's root objects in place here.
        public static event Action<string> LevelLoaded;

        internal static void OnLevelLoaded(string name)
        {
            if (LevelLoaded != null) LevelLoaded(name);
        }

        public static void Step() { EngineLoop.Step(); }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) EngineLoop.Step();
        }

        // Frames here take at least 1/30 s of real time, so downloads, sockets and other background work
        // have time to finish: maxFrames is also a time limit.
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                EngineLoop.Step();
                int wait = (int)((i + 1) * 1000L / 30 - clock.ElapsedMilliseconds);
                if (wait > 0) System.Threading.Thread.Sleep(wait);
            }
            return done();
        }

        // Sends OnApplicationQuit to every live script (once, also when the game quit itself).
        public static void Quit() { EngineLoop.SendQuit(); }

        public static void Reset() { EngineLoop.Reset(); }
    }

    internal static class EngineLoop
    {
        internal static bool buildingAsset;
        internal static bool quitRequested;
        static bool quitSent;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Stopwatch frameClock = Stopwatch.StartNew();
        static double lastFrameSeconds = -1;
        static PendingLevel pendingLevel;

        class InvokeEntry
        {
            public MonoBehaviour mb;
            public string method;
            public float at;
            public float repeat;
        }

        class PendingLevel
        {
            public string name;
            public int index;
            public bool additive;
            public AsyncOperation op;
        }

        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

        // Awake (once), then OnEnable when enabled; Start waits for the next frame.
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awakened)
            {
                mb.awakened = true;
                Messages.Call(mb, "Awake", null, false);
                if (mb.destroyed || !mb.go.activeInHierarchy) return;
            }
            if (mb.enabledFlag && !mb.enableSent)
            {
                mb.enableSent = true;
                Messages.Call(mb, "OnEnable", null, false);
                if (!mb.started) pendingStart.Add(mb);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableSent) return;
            mb.enableSent = false;
            Messages.Call(mb, "OnDisable", null, false);
        }

        // The object and its descendants; with activeOnly, subtrees below an inactive child are left out.
        static void Collect(GameObject go, List<GameObject> into, bool activeOnly)
        {
            into.Add(go);
            foreach (Transform c in go.tr.children.ToArray())
                if (!activeOnly || c.gameObject.activeFlag) Collect(c.gameObject, into, activeOnly);
        }

        internal static void ActivateTree(GameObject root)
        {
            if (!root.InScene || !root.activeInHierarchy) return;
            List<GameObject> list = new List<GameObject>();
            Collect(root, list, true);
            foreach (GameObject g in list)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !g.destroyed && g.activeInHierarchy) Activate(mb);
                }
            }
        }

        internal static void DeactivateTree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(root, list, true);
            foreach (GameObject g in list)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    Disable(mb);
                    mb.StopAllCoroutines();
                }
            }
        }

        internal static void DestroyTree(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(root, all, false);
            foreach (GameObject g in all)
            {
                g.dying = true;
                foreach (Component c in g.components) c.dying = true;
            }
            if (root.InScene)
            {
                foreach (GameObject g in all)
                {
                    if (!g.activeInHierarchy) continue;
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour) Disable((MonoBehaviour)c);
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && mb.awakened && !mb.destroyed) Messages.Call(mb, "OnDestroy", null, false);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                    c.destroyed = true;
                    Object.live.Remove(c.instanceId);
                }
                g.destroyed = true;
                Object.live.Remove(g.instanceId);
            }
            if (root.tr.parentTr != null) root.tr.parentTr.children.Remove(root.tr);
        }

        internal static void DestroyComponent(Component c)
        {
            c.dying = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (c.go.InScene)
                {
                    Disable(mb);
                    if (mb.awakened) Messages.Call(mb, "OnDestroy", null, false);
                }
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
            Object.live.Remove(c.instanceId);
            c.go.components.Remove(c);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                if (obj.destroyQueued) return;
                obj.destroyQueued = true;
            }
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { mb = mb, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(e => e.mb == (object)mb && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Exists(e => e.mb == (object)mb && (method == null || e.method == method));
        }

        internal static AsyncOperation RequestLevel(string name, int index, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            pendingLevel = new PendingLevel { name = name, index = index, additive = additive, op = op };
            return op;
        }

        static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                List<MonoBehaviour> now = pendingStart;
                pendingStart = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in now)
                {
                    if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Messages.Call(mb, "Start", null, false);
                }
            }
        }

        static void CallEach(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.isActiveAndEnabled) continue;
                if (Messages.Find(mb.GetType(), message, 0) == null) continue;
                Messages.Call(mb, message, null, false);
            }
        }

        internal static void Step()
        {
            double now = frameClock.Elapsed.TotalSeconds;
            float dt = RealTimeDelta(now);
            lastFrameSeconds = now;
            Time.Advance(dt);

            Device.Deliver();
            RunPendingStarts();
            // Unlike Unity's player loop, a frame here has no FixedUpdate, OnGUI or rendering
            // step. Only Update and LateUpdate are sent, with invokes and coroutines run between
            // them.
            CallEach("Update");
            RunInvokes();
            RunCoroutines(false);
            CallEach("LateUpdate");
            RunCoroutines(true);
            RunDestroyQueue();
            RunPendingLevel();
            behaviours.RemoveAll(mb => mb.destroyed);
            coroutines.RemoveAll(c => c.done);
            Time.EndFrame();
        }

        static float RealTimeDelta(double now)
        {
            // Unity caps deltaTime at Time.maximumDeltaTime. Here real-time frames are not capped,
            // so a long pause gives one large step, and an interval of zero or less becomes 0.0001
            // s.
            if (!EngineHost.RealTime || lastFrameSeconds < 0) return 1f / 30f;
            double d = now - lastFrameSeconds;
            return (float)(d <= 0 ? 1e-4 : d);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.mb.destroyed) { invokes.Remove(e); continue; }
                if (Time.time < e.at) continue;
                if (e.repeat > 0f) e.at += e.repeat;
                else invokes.Remove(e);
                if (Messages.Find(e.mb.GetType(), e.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Messages.Call(e.mb, e.method, null, false);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.Stop(); continue; }
                if (endOfFrame ? c.atEndOfFrame : c.Ready()) c.Advance();
            }
        }

        static void RunDestroyQueue()
        {
            if (destroyQueue.Count == 0) return;
            List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time);
            destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due)
                if (!p.Key.destroyed) p.Key.DestroyNow();
        }

        static void RunPendingLevel()
        {
            PendingLevel lv = pendingLevel;
            if (lv == null) return;
            pendingLevel = null;
            if (!lv.additive)
            {
                foreach (GameObject root in GameObject.SceneRoots())
                    if (!root.dontDestroyOnLoad && !root.destroyed) root.DestroyNow();
                Application.SetLoadedLevel(lv.name, lv.index);
            }
            lv.op.Finish();
            EngineHost.OnLevelLoaded(lv.name);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.go.InScene || !mb.go.activeInHierarchy) continue;
                if (Messages.Find(mb.GetType(), "OnLevelWasLoaded", 1) != null)
                    Messages.Call(mb, "OnLevelWasLoaded", lv.index, true);
            }
        }

        // Once per run: Application.Quit and the host's Quit together send it a single time.
        internal static void SendQuit()
        {
            if (quitSent) return;
            quitSent = true;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.go.InScene) continue;
                if (Messages.Find(mb.GetType(), "OnApplicationQuit", 0) != null)
                    Messages.Call(mb, "OnApplicationQuit", null, false);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject root in GameObject.SceneRoots())
                if (!root.destroyed) root.DestroyNow();
            foreach (Object o in new List<Object>(Object.live.Values)) o.destroyed = true;
            Object.live.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingStart.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingLevel = null;
            Device.Reset();
            quitRequested = false;
            quitSent = false;
            buildingAsset = false;
            lastFrameSeconds = -1;
            Time.ResetClock();
            Application.ResetState();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }
    }
}
