// The engine stand-in's runtime: it keeps the live objects and the loaded scenes, calls the
// scripts' messages in Unity's order frame by frame, runs coroutines, and lets
// a host program register scenes and prefabs, feed input and read what was drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Runtime
    {
        public enum Phase { Start, FixedUpdate, Update, EndOfFrame }

        internal class SceneData
        {
            public string name;
            public int handle;
            public int buildIndex;
            public bool loaded;
        }

        /// <summary>One thing drawn by the immediate-mode GUI during the last frame.</summary>
        public class DrawRecord
        {
            public string kind;
            public Rect rect;
            public string text;
            public string texture;

            public override string ToString()
            {
                string r = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "({0:0},{1:0} {2:0}x{3:0})", rect.x, rect.y, rect.width, rect.height);
                return kind + " " + r + (text != null ? " \"" + text + "\"" : "") + (texture != null ? " [" + texture + "]" : "");
            }
        }

        internal const int DontDestroyScene = -1;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_PendingAwake = new List<Component>();
        static readonly List<(Object obj, float due)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<AsyncOperation> s_AsyncOps = new List<AsyncOperation>();
        static readonly List<(string name, LoadSceneMode mode)> s_PendingLoads = new List<(string, LoadSceneMode)>();
        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> s_SceneOrder = new List<string>();
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_DeferAwake;
        static int s_NextSceneHandle = 1;
        static SceneData s_ActiveScene = new SceneData { name = "", handle = 0, loaded = true };

        internal static bool BuildingAsset;

        /// <summary>What the GUI drew in the last repaint pass.</summary>
        public static readonly List<DrawRecord> Draws = new List<DrawRecord>();

        /// <summary>Errors and exceptions logged through Debug, in order.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Where Debug output goes; the host may replace it.</summary>
        public static Action<LogType, string> LogHandler = (type, message) =>
        {
            if (type != LogType.Log) Console.Error.WriteLine("[" + type + "] " + message);
        };

        /// <summary>Called with each URL the game opens and each scene it loads.</summary>
        public static Action<string> OnUrlOpened;
        public static Action<string> OnSceneLoaded;

        /// <summary>The type of a blank placeholder for a missing asset loaded without a type (null: none).</summary>
        public static Func<string, Type> PlaceholderType = path => typeof(Texture2D);

        /// <summary>Called before each OnGUI call, so the GUI state starts from its defaults.</summary>
        public static Action BeforeOnGUI;

        /// <summary>Raised once a frame in the Update phase, after the async operations advance (libraries resume their tasks here).</summary>
        public static event Action FrameUpdate;

        public static bool QuitRequested { get; internal set; }

        internal static int ActiveSceneHandle => s_DeferAwake > 0 && s_Building != null ? s_Building.handle : s_ActiveScene.handle;
        static SceneData s_Building;

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go)
        {
            if (!go.m_IsAsset) s_Objects.Add(go);
        }

        internal static GameObject[] LiveObjects() => s_Objects.Where(g => !g.m_Destroyed).ToArray();

        /// <summary>The root objects of a loaded scene, in creation order.</summary>
        internal static GameObject[] RootsOf(int handle) =>
            s_Objects.Where(g => !g.m_Destroyed && g.m_Scene == handle && g.transform.parent == null).ToArray();

        internal static Scene SceneOf(GameObject go) =>
            go.m_Scene == DontDestroyScene ? new Scene(new SceneData { name = "DontDestroyOnLoad", handle = DontDestroyScene, loaded = true })
            : new Scene(s_Scenes.FirstOrDefault(s => s.handle == go.m_Scene) ?? s_ActiveScene);

        internal static void OnComponentAdded(Component c)
        {
            if (c.gameObject.m_IsAsset) return;
            if (s_DeferAwake > 0) { s_PendingAwake.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed) return;
            c.m_Awoken = true;
            if (!(c is MonoBehaviour)) return;
            Send(c, "Awake", null);
            if (c.m_Enabled && !c.m_Destroyed) Send(c, "OnEnable", null);
        }

        internal static void OnActivationChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset || s_DeferAwake > 0) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (active)
                {
                    if (!c.m_Awoken) Awaken(c);
                    else if (c.m_Enabled && c is MonoBehaviour) Send(c, "OnEnable", null);
                }
                else if (c.m_Awoken && c.m_Enabled && c is MonoBehaviour) Send(c, "OnDisable", null);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) OnActivationChanged(child.gameObject, active);
            }
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (!b.m_Awoken || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy || !(b is MonoBehaviour)) return;
            Send(b, enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.m_DestroyQueued && delay <= 0f) return;
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj) => DestroyNow(obj, false);

        static void DestroyNow(Object obj, bool disabled)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject, disabled);
                    bool active = go.activeInHierarchy && !disabled;
                    foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
                    go.transform.DetachFromParent();
                    go.m_Destroyed = true;
                    s_Objects.Remove(go);
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component; destroy the GameObject instead.");
                    break;
                case Component comp:
                    DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                    comp.gameObject.m_Components.Remove(comp);
                    break;
                default:
                    obj.m_Destroyed = true;
                    obj.OnEngineDestroy();
                    break;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb && c.m_Awoken)
            {
                if (active && c.m_Enabled) Send(c, "OnDisable", null);
                Send(c, "OnDestroy", null);
                mb.m_Coroutines.Clear();
            }
            c.m_Destroyed = true;
            c.OnEngineDestroy();
        }

        /// <summary>Clones an object and its children, copying what Unity would serialize.</summary>
        internal static GameObject CloneGameObject(GameObject original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // Only the clone wakes here: a scene still waking (its context making the project context) wakes after.
            int pending = s_PendingAwake.Count;
            s_DeferAwake++;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(original, null, map);
                clone.name = original.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
                }
            }
            finally { s_DeferAwake--; }
            if (s_DeferAwake == 0) FlushAwake(pending);
            return clone;
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            bool asset = BuildingAsset;
            BuildingAsset = false;
            var go = new GameObject(original.name);
            BuildingAsset = asset;
            go.layer = original.layer;
            go.tag = original.tag;
            go.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = go;
            map[original.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                copy.m_Enabled = c.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
                OnComponentAdded(copy);
            }
            foreach (Transform child in original.transform.m_Children)
                CloneHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Engine components keep their state but what is marked NonSerialized; scripts keep what Unity serializes.
                    if (t.Assembly == typeof(Object).Assembly ? f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) : !IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                // Any generic list type is rebuilt here, item by item. Unity's serializer copies
                // only arrays and List<T>.
                case System.Collections.IList list when value.GetType().IsGenericType:
                    var copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            Type type = value.GetType();
            // Here a struct of any type, a delegate, or an object whose class is not marked
            // Serializable passes to the clone as the same value or reference. Unity leaves fields
            // of types it can't serialize, delegates among them, at the clone's initial value.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute)) || type.IsSubclassOf(typeof(Delegate))) return value;
            object clone;
            try { clone = Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return value; }
            CopyFields(value, clone, map);
            return clone;
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        internal static bool Has(object target, string name) => FindMethod(target.GetType(), name) != null;

        /// <summary>Calls a message on a script; an exception is logged and the frame goes on.</summary>
        public static object Send(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static List<MonoBehaviour> RunningBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && c.m_Enabled && c.m_Awoken && !c.m_Destroyed) list.Add(mb);
                }
            }
            return list;
        }

        static bool Running(MonoBehaviour mb) =>
            !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy;

        static void Broadcast(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Started && Running(mb)) Send(mb, message, null);
            }
        }

        static void StepCoroutines(List<MonoBehaviour> behaviours, Phase phase)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Coroutines.Count == 0 || !Running(mb)) continue;
                foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Step(phase);
                mb.m_Coroutines.RemoveAll(c => c.m_Done);
            }
        }

        // ---------------------------------------------------------------- frame

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            s_Stepping = true;
            // Time moves on by a fixed 1/targetFrameRate each step (1/30, about 0.033 s, at the
            // default 30), not by the wall-clock time between frames as in Unity.
            Time.Advance();
            Input.BeginFrame();

            List<MonoBehaviour> behaviours = RunningBehaviours();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Started && Running(mb))
                {
                    mb.m_Started = true;
                    // The value Start returns is dropped, so a Start written as an IEnumerator
                    // never runs its body here, unlike Unity, which runs such a Start as a
                    // coroutine.
                    Send(mb, "Start", null);
                }
            }

            // FixedUpdate runs exactly once per frame here, whatever fixedDeltaTime is. Unity runs
            // it zero or more times a frame, once for each fixedDeltaTime step that fits into the
            // elapsed time.
            Broadcast(behaviours, "FixedUpdate");
            StepCoroutines(behaviours, Phase.FixedUpdate);
            // Physics is stepped by the frame's deltaTime here. Unity steps it by fixedDeltaTime,
            // once per fixed update.
            Physics.Simulate(Time.deltaTime);
            Camera.SendMouseEvents();
            Broadcast(behaviours, "Update");
            StepCoroutines(behaviours, Phase.Update);
            foreach (AsyncOperation op in s_AsyncOps.ToArray())
            {
                if (op.Advance()) s_AsyncOps.Remove(op);
            }
            FrameUpdate?.Invoke();
            Broadcast(RunningBehaviours(), "LateUpdate");

            RunGUI();

            StepCoroutines(RunningBehaviours(), Phase.EndOfFrame);
            ProcessDestroys();
            while (s_PendingLoads.Count > 0)
            {
                var (name, mode) = s_PendingLoads[0];
                s_PendingLoads.RemoveAt(0);
                LoadSceneNow(name, mode);
            }
            Input.EndFrame();
            s_Stepping = false;
            if (QuitRequested && !s_QuitSent) SendQuit();
        }

        static void RunGUI()
        {
            // OnGUI gets no Layout event ahead of these passes, unlike Unity, which sends one
            // before each event. Only mouse button 0 makes GUI mouse events here.
            var passes = new List<EventType>();
            if (Input.GetMouseButtonDown(0)) passes.Add(EventType.MouseDown);
            if (Input.GetMouseButtonUp(0)) passes.Add(EventType.MouseUp);
            if (Input.m_KeysDown.Count > 0 || Input.m_Character != '\0') passes.Add(EventType.KeyDown);
            passes.Add(EventType.Repaint);
            List<MonoBehaviour> behaviours = RunningBehaviours().Where(mb => Has(mb, "OnGUI")).ToList();
            foreach (EventType pass in passes)
            {
                Event.current = new Event { type = pass, mousePosition = Input.GuiMousePosition, keyCode = Input.m_KeysDown.FirstOrDefault(), character = Input.m_Character };
                if (pass == EventType.Repaint) Draws.Clear();
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (!mb.m_Started || !Running(mb)) continue;
                    BeforeOnGUI?.Invoke();
                    Send(mb, "OnGUI", null);
                }
            }
            Event.current = new Event { type = EventType.Layout };
        }

        static void ProcessDestroys()
        {
            foreach (var item in s_DestroyQueue.ToArray())
            {
                if (Time.time + 1e-4f < item.due) continue;
                s_DestroyQueue.Remove(item);
                DestroyNow(item.obj);
            }
        }

        internal static void FlushAwake(int from = 0)
        {
            while (s_PendingAwake.Count > from)
            {
                Component c = s_PendingAwake[from];
                s_PendingAwake.RemoveAt(from);
                if (!c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.activeInHierarchy) Awaken(c);
            }
        }

        /// <summary>Records something drawn during the repaint pass.</summary>
        public static void RecordDraw(string kind, Rect rect, string text, Texture texture)
        {
            if (Event.current != null && Event.current.type != EventType.Repaint) return;
            Draws.Add(new DrawRecord { kind = kind, rect = rect, text = text, texture = texture != null ? texture.name : null });
        }

        internal static void Log(LogType type, string message)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Errors.Add(message);
            LogHandler?.Invoke(type, message);
        }

        internal static void OpenURL(string url)
        {
            OnUrlOpened?.Invoke(url);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            // As the engine does, a quit asked for during a frame waits for the frame's end.
            if (!s_Stepping) SendQuit();
        }

        static bool s_Stepping, s_QuitSent;

        static void SendQuit()
        {
            s_QuitSent = true;
            foreach (MonoBehaviour mb in RunningBehaviours()) Send(mb, "OnApplicationQuit", null);
            // Then every object still loaded is unloaded as a scene is: the scenes' objects, then those kept across loads.
            UnloadObjects(s_Objects.Where(g => g.m_Scene != DontDestroyScene && g.transform.parent == null).ToArray());
            UnloadObjects(RootsOf(DontDestroyScene));
        }

        // ---------------------------------------------------------------- scenes and prefabs

        /// <summary>Registers the function that builds a scene's objects, as the scene file would hold them.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_SceneOrder.Contains(name)) s_SceneOrder.Add(name);
            s_SceneBuilders[name] = build;
        }

        /// <summary>Registers the function that builds a prefab loaded from Resources by path.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) => s_PrefabBuilders[path] = build;

        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        internal static GameObject LoadPrefab(string path)
        {
            if (s_Prefabs.TryGetValue(path, out GameObject prefab) && !prefab.m_Destroyed) return prefab;
            if (!s_PrefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            bool was = BuildingAsset;
            BuildingAsset = true;
            try { prefab = build(); }
            finally { BuildingAsset = was; }
            prefab.name = path.Substring(path.LastIndexOf('/') + 1);
            s_Prefabs[path] = prefab;
            return prefab;
        }

        internal static Scene ActiveScene => new Scene(s_ActiveScene);

        internal static Scene GetSceneByName(string name)
        {
            SceneData data = s_Scenes.LastOrDefault(s => s.name == name);
            return new Scene(data ?? new SceneData { name = name, handle = 0, buildIndex = s_SceneOrder.IndexOf(name), loaded = false });
        }

        /// <summary>Queues a scene load for the end of the frame, as Unity does.</summary>
        internal static void QueueLoad(string name, LoadSceneMode mode) => s_PendingLoads.Add((name, mode));

        internal static AsyncOperation LoadAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.m_Activate = () => LoadSceneNow(name, mode);
            s_AsyncOps.Add(op);
            return op;
        }

        /// <summary>Unloads objects as Unity unloads a scene: every script is disabled first, then all are destroyed.</summary>
        static void UnloadObjects(GameObject[] roots)
        {
            foreach (GameObject root in roots)
            {
                foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed) Send(mb, "OnDisable", null);
                }
            }
            foreach (GameObject root in roots) DestroyNow(root, true);
        }

        /// <summary>Unloads the current scenes (but the objects kept across loads) and builds the named one.</summary>
        public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (name == null || !s_SceneBuilders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                UnloadObjects(s_Objects.Where(g => g.m_Scene != DontDestroyScene && g.transform.parent == null).ToArray());
                s_DestroyQueue.RemoveAll(d => d.obj.m_Destroyed);
                foreach (SceneData old in s_Scenes) old.loaded = false;
                s_Scenes.Clear();
            }
            var scene = new SceneData { name = name, handle = s_NextSceneHandle++, buildIndex = s_SceneOrder.IndexOf(name), loaded = true };
            s_Scenes.Add(scene);
            if (mode == LoadSceneMode.Single || s_Scenes.Count == 1) s_ActiveScene = scene;
            s_DeferAwake++;
            SceneData outer = s_Building;
            s_Building = scene;
            try { build(); }
            finally
            {
                s_Building = outer;
                s_DeferAwake--;
            }
            if (s_DeferAwake == 0) FlushAwake();
            if (mode == LoadSceneMode.Single)
            {
                foreach (MonoBehaviour mb in RunningBehaviours()) Send(mb, "OnLevelWasLoaded", scene.buildIndex);
            }
            OnSceneLoaded?.Invoke(name);
        }

        /// <summary>Puts the engine back as it was at start: no objects, no scenes, time zero, random numbers from seed 0.</summary>
        public static void Reset()
        {
            UnloadObjects(s_Objects.Where(g => !g.m_Destroyed && g.transform.parent == null).ToArray());
            s_Objects.Clear();
            s_PendingAwake.Clear();
            s_DestroyQueue.Clear();
            s_AsyncOps.Clear();
            s_PendingLoads.Clear();
            s_Scenes.Clear();
            s_Prefabs.Clear();
            s_ActiveScene = new SceneData { name = "", handle = 0, loaded = true };
            Draws.Clear();
            Errors.Clear();
            QuitRequested = s_QuitSent = s_Stepping = false;
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            Resources.ClearCache();
        }
    }
}
