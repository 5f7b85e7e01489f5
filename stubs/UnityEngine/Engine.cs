// Stand-in for the Unity engine: the player loop that the start program drives (not a Unity type).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 60f;
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested { get; internal set; }
        public static event Action<string> SceneLoaded;

        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> assets = new List<Object>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Timed> timed = new List<Timed>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<int, Scene> scenes = new Dictionary<int, Scene>();
        static int deferDepth, nextSceneHandle = 2;
        internal static int activeSceneHandle = 1;
        static string pendingScene;
        static AsyncOperation pendingOp;
        static float fixedAccumulator;

        class Timed
        {
            public float due, repeat;
            public int frame;
            public Action action;
            public MonoBehaviour owner;
            public string name;
        }

        internal const int DontDestroyHandle = -1;

        static Engine() { scenes[1] = new Scene(1, "", -1); }
        internal static bool Deferring { get { return deferDepth > 0; } }
        internal static int CurrentSceneHandle { get { return activeSceneHandle; } }

        public static void RegisterScene(string name, Action build)
        {
            if (!builders.ContainsKey(name)) sceneNames.Add(name);
            builders[name] = build;
        }

        // Runs build with Awake/OnEnable held back until it returns, as a scene file's objects get
        // their inspector values before any message.
        public static void Build(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth == 0) WakeAll();
        }

        // Marks a GameObject made by the start program as a prefab asset: outside every scene, never
        // woken, only Instantiate'd.
        public static GameObject Prefab(GameObject root)
        {
            root.transform.SetParent(null, false);
            root.sceneHandle = 0;
            return root;
        }

        public static void Schedule(float seconds, Action action)
        {
            timed.Add(new Timed { due = Time.time + seconds, frame = Time.frameCount, action = action, repeat = -1f });
        }

        public static void SetFocus(bool focus) { SendToAll("OnApplicationFocus", focus); }

        // A new run of the player in this process: the last run's objects are destroyed (as at
        // quitting), its host, timers and pending load dropped, and the clock and quit flag reset.
        public static void Reset()
        {
            foreach (Networking.NetworkClient c in Networking.NetworkClient.allClients.ToArray()) c.Disconnect();
            if (Networking.NetworkServer.active) Networking.NetworkServer.Shutdown();
            foreach (GameObject g in all.ToArray())
                if (!g.destroyed && g.transform.parentT == null) DestroyNow(g);
            all.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            timed.Clear();
            pendingScene = null;
            pendingOp = null;
            fixedAccumulator = 0f;
            QuitRequested = false;
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = Time.fixedTime = Time.levelLoadTime = 0f;
            Time.frameCount = 0;
        }

        public static void Step()
        {
            // Unlike Unity, where deltaTime follows the real time between frames, each step here
            // advances by the fixed FrameTime (or by 1/captureFramerate when that is above zero)
            // and then scales it by timeScale.
            float unscaled = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : FrameTime;
            Time.frameCount++;
            Time.unscaledDeltaTime = unscaled;
            Time.deltaTime = unscaled * Time.timeScale;
            Time.unscaledTime += unscaled;
            Time.time += Time.deltaTime;

            fixedAccumulator += Time.deltaTime;
            // Nothing here caps how many fixed steps one frame runs, unlike Unity's
            // Time.maximumDeltaTime, so a large FrameTime or timeScale runs as many FixedUpdate
            // calls as the accumulator covers in that frame.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                RunStarts();
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                try { CallAll("FixedUpdate"); Coroutines.Tick(Coroutines.Phase.Fixed); }
                finally { Time.inFixedStep = false; }
            }

            // Only OnMouseDown is sent here, on the press of the left button, whereas Unity also
            // sends OnMouseUp, OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseDrag.
            if (Input.GetMouseButtonDown(0)) MouseDown();
            RunStarts();
            CallAll("Update");
            Coroutines.Tick(Coroutines.Phase.Update);
            RunTimed();
            CallAll("LateUpdate");
            // OnGUI runs exactly once per frame here, while Unity calls it at least twice per
            // frame (layout and repaint) and again for each input event.
            CallAll("OnGUI");
            Coroutines.Tick(Coroutines.Phase.EndOfFrame);
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            if (pendingScene != null) LoadPending();
            all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
        }

        static void MouseDown()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane, ~(1 << 2)))
                Messages.SendTo(hit.collider.gameObject, "OnMouseDown", null);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Messages.Lifecycle(mb, "Start");
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) Messages.Lifecycle(mb, message);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && mb.isActiveAndEnabled) Messages.Lifecycle(mb, message, arg);
        }

        static void RunTimed()
        {
            foreach (Timed t in timed.ToArray())
            {
                if (t.frame >= Time.frameCount || t.due > Time.time + 1e-4f) continue;
                if (t.owner != null)
                {
                    if (!Object.Alive(t.owner)) { timed.Remove(t); continue; }
                    Messages.Call(t.owner, t.name, null, false);
                }
                else
                {
                    try { t.action(); } catch (Exception e) { Debug.LogException(e); }
                }
                if (t.repeat > 0f) t.due += t.repeat;
                else timed.Remove(t);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            timed.Add(new Timed { due = Time.time + time, frame = time > 0f ? -1 : Time.frameCount, owner = owner, name = name, repeat = repeat });
        }

        // ---- registry and lifecycle ----

        internal static void Register(GameObject go) { all.Add(go); }
        internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }

        internal static int RootHandle(GameObject go)
        {
            Transform t = go.transform;
            while (t.parentT != null) t = t.parentT;
            return t.gameObject.sceneHandle;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in all.ToArray())
                if (!go.destroyed && RootHandle(go) != 0) yield return go;
        }

        internal static IEnumerable<Object> FindLive(Type type, bool everything)
        {
            bool gameObjects = type.IsAssignableFrom(typeof(GameObject));
            for (int i = 0; i < all.Count; i++)
            {
                GameObject go = all[i];
                if (go.destroyed) continue;
                int state = 0;
                if (gameObjects)
                {
                    state = everything || RootHandle(go) != 0 && go.activeInHierarchy ? 1 : 2;
                    if (state == 1) yield return go;
                }
                for (int j = 0; j < go.components.Count && state != 2; j++)
                {
                    Component c = go.components[j];
                    if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                    if (state == 0) state = everything || RootHandle(go) != 0 && go.activeInHierarchy ? 1 : 2;
                    if (state == 1) yield return c;
                }
            }
            foreach (Object o in assets.ToArray())
                if (!o.destroyed && type.IsInstanceOfType(o)) yield return o;
        }

        internal static Array ToArray(IEnumerable<Object> items, Type type)
        {
            List<Object> l = new List<Object>(items);
            Array a = Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
            return a;
        }

        internal static T[] Cast<T>(List<Component> l)
        {
            T[] a = new T[l.Count];
            for (int i = 0; i < l.Count; i++) a[i] = (T)(object)l[i];
            return a;
        }

        static void WakeAll()
        {
            foreach (GameObject go in all.ToArray())
                if (!go.woken && !go.destroyed && go.activeInHierarchy && RootHandle(go) != 0) Wake(go);
        }

        internal static void Wake(GameObject go)
        {
            if (Deferring || !go.activeInHierarchy || RootHandle(go) == 0) return;
            go.woken = true;
            foreach (Component c in go.components.ToArray()) WakeComponent(c);
        }

        internal static void WakeComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Lifecycle(mb, "Awake");
            }
            if (!mb.onEnabled && mb.isActiveAndEnabled)
            {
                mb.onEnabled = true;
                Messages.Lifecycle(mb, "OnEnable");
            }
        }

        internal static void ActivityChanged(GameObject go, bool active)
        {
            if (RootHandle(go) == 0 || Deferring && !go.woken) return;
            foreach (GameObject g in Subtree(go))
            {
                if (active)
                {
                    if (!g.activeInHierarchy) continue;
                    if (!g.woken) Wake(g);
                    else foreach (Component c in g.components.ToArray()) WakeComponent(c);
                }
                else
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb == null || !mb.onEnabled) continue;
                        mb.onEnabled = false;
                        Coroutines.Stop(mb, x => true);
                        Messages.Lifecycle(mb, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken) return;
            if (enabled) WakeComponent(mb);
            else if (mb.onEnabled)
            {
                mb.onEnabled = false;
                Messages.Lifecycle(mb, "OnDisable");
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> l = new List<GameObject> { root };
            for (int i = 0; i < l.Count; i++)
                foreach (Transform c in l[i].transform.children) l.Add(c.gameObject);
            return l;
        }

        internal static void ParentChanged(GameObject go, int oldRootHandle)
        {
            if (go.transform.parentT == null) go.sceneHandle = oldRootHandle;
        }

        internal static void DontDestroy(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Transform t = go.transform;
            while (t.parentT != null) t = t.parentT;
            // A non-root target silently marks its whole root here, whereas Unity logs a warning
            // that DontDestroyOnLoad only works for root objects.
            if (t.gameObject.sceneHandle != 0) t.gameObject.sceneHandle = DontDestroyHandle;
        }

        // ---- destruction ----

        internal static void MarkDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = Subtree(go);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) Disable(c);
                // An object that an earlier OnDestroy moved out of the hierarchy gets none.
                foreach (GameObject g in tree)
                {
                    Transform t = g.transform;
                    while (t != null && t != go.transform) t = t.parentT;
                    if (t != null) foreach (Component c in g.components.ToArray()) SendDestroy(c);
                }
                // What OnDestroy moved out of the hierarchy stays.
                tree = Subtree(go);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // Destroying a Transform is silently ignored here, whereas Unity logs an error
                // saying the Transform component cannot be destroyed.
                if (comp is Transform) return;
                Disable(comp);
                SendDestroy(comp);
                comp.destroyed = true;
                comp.go.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
            assets.Remove(obj);
        }

        static void Disable(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !mb.onEnabled || mb.destroyed) return;
            mb.onEnabled = false;
            Messages.Lifecycle(mb, "OnDisable");
        }

        static void SendDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            Coroutines.Stop(mb, x => true);
            timed.RemoveAll(t => t.owner == mb);
            if (mb.awoken) Messages.Lifecycle(mb, "OnDestroy");
        }

        // ---- scenes ----

        internal static Scene SceneOf(int handle)
        {
            Scene s;
            return scenes.TryGetValue(handle, out s) ? s : new Scene(handle, handle == DontDestroyHandle ? "DontDestroyOnLoad" : null, -1);
        }
        internal static Scene ActiveScene { get { return SceneOf(activeSceneHandle); } }

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        static void LoadPending()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null;
            pendingOp = null;
            Action build;
            if (!builders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in all.ToArray())
                if (!go.destroyed && go.transform.parentT == null && go.sceneHandle == activeSceneHandle && go.sceneHandle > 0) DestroyNow(go);
            pendingDestroy.RemoveAll(o => o.destroyed);
            int handle = nextSceneHandle++;
            scenes[handle] = new Scene(handle, name, sceneNames.IndexOf(name));
            activeSceneHandle = handle;
            Time.levelLoadTime = Time.time;
            Build(build);
            SceneLoaded?.Invoke(name);
            // As in a player build, the first scene of the run gets no OnLevelWasLoaded.
            if (handle > 2) SendToAll("OnLevelWasLoaded", scenes[handle].buildIndex);
            op.Finish();
        }

        internal static void Quit()
        {
            SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
