// Stand-in support: the part of the Unity engine that runs the game — scenes, the object lifecycle, the frame loop,
// messages, coroutines, Invoke, Destroy and Instantiate. The start (host/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>The fixed length of a frame, so that runs repeat.</summary>
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> _roots = new List<GameObject>();
        static List<GameObject> _loadingRoots;
        static readonly Dictionary<object, Action> _scenes = new Dictionary<object, Action>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> _delayedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static object _pendingScene;
        static AsyncOperation _pendingOperation;

        /// <summary>Exceptions thrown by the game's callbacks: the engine logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static string CurrentScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static IList<GameObject> Roots { get { return _roots.AsReadOnly(); } }

        class Invocation { public Behaviour owner; public string method; public float due; }

        #region Scenes
        public static void RegisterScene(int index, string name, Action build)
        {
            _scenes[index] = build;
            _scenes[name] = build;
            _sceneNames[index] = name;
        }
        static readonly Dictionary<int, string> _sceneNames = new Dictionary<int, string>();

        internal static AsyncOperation RequestScene(object scene)
        {
            if (!_scenes.ContainsKey(scene)) { Debug.LogError("Scene not registered: " + scene); return new AsyncOperation { isDone = true }; }
            _pendingScene = scene;
            _pendingOperation = new AsyncOperation();
            return _pendingOperation;
        }

        /// <summary>Destroys every object (those kept on load too) and forgets scenes, timers and errors.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _roots.ToList()) DestroyNow(go);
            _roots.Clear(); _scenes.Clear(); _sceneNames.Clear(); _coroutines.Clear(); _invokes.Clear();
            _delayedDestroys.Clear(); _destroyQueue.Clear(); Errors.Clear();
            _pendingScene = null; _pendingOperation = null; CurrentScene = null; QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Application.ForgetDataPath();
            PlayerPrefs.Reload();
            PluginCallbacks.Reset();
        }

        /// <summary>Loads a registered scene at once (the start loads scene 0 this way).</summary>
        public static void LoadScene(object scene) { MainThread.Run(() => LoadSceneBody(scene)); }

        static void LoadSceneBody(object scene)
        {
            foreach (GameObject go in _roots.ToList())
                if (!go._keepOnLoad) DestroyNow(go);
            Time.timeSinceLevelLoad = 0f;
            CurrentScene = scene is int i ? _sceneNames[i] : (string)scene;
            _loadingRoots = new List<GameObject>();
            try { _scenes[scene](); }
            finally
            {
                List<GameObject> loaded = _loadingRoots;
                _loadingRoots = null;
                foreach (GameObject go in loaded) AddRoot(go);
                foreach (GameObject go in loaded) ActiveChanged(go, false);
            }
        }
        #endregion

        #region Hierarchy
        internal static void AddRoot(GameObject go)
        {
            if (_loadingRoots != null) { _loadingRoots.Add(go); return; }
            if (go._isRoot) return;
            go._isRoot = true;
            _roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go)
        {
            _loadingRoots?.Remove(go);
            if (!go._isRoot) return;
            go._isRoot = false;
            _roots.Remove(go);
        }
        internal static bool IsRoot(GameObject go) { return go._isRoot; }

        /// <summary>Places a detached object (a built view or a copy) in the scene, waking it as the engine does.</summary>
        internal static void Attach(GameObject go)
        {
            AddRoot(go);
            if (_loadingRoots == null) ActiveChanged(go, false);
        }

        public static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (GameObject root in _roots.ToList())
                foreach (GameObject g in Descendants(root, true))
                    yield return g;
        }

        /// <summary>The object and its descendants, depth first; inactive ones only when asked.</summary>
        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (Transform child in go.transform._children.ToList())
                foreach (GameObject g in Descendants(child.gameObject, includeInactive))
                    yield return g;
        }

        internal static GameObject Find(string name, bool includeInactive)
        {
            string[] parts = name.Split('/');
            IEnumerable<GameObject> candidates = name.StartsWith("/")
                ? _roots.Where(r => r.name == parts[1])
                : AllSceneObjects().Where(g => g.name == parts[0]);
            int skip = name.StartsWith("/") ? 2 : 1;
            foreach (GameObject c in candidates.ToList())
            {
                Transform t = parts.Length > skip ? c.transform.Find(string.Join("/", parts.Skip(skip))) : c.transform;
                if (t != null && (includeInactive || t.gameObject.activeInHierarchy)) return t.gameObject;
            }
            return null;
        }

        /// <summary>The object at a scene path such as "/UI Root/Title Screen/Play", active or not.</summary>
        public static GameObject FindPath(string path) { return Find(path.StartsWith("/") ? path : "/" + path, true); }

        public static string PathOf(GameObject go)
        {
            string path = "";
            for (Transform t = go.transform; t != null; t = t._parent) path = "/" + t.name + path;
            return path;
        }
        #endregion

        #region Lifecycle
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) ActivateTree(go);
            else if (was && !now) DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go._components.ToList())
                if (go.activeInHierarchy) Activate(c);
            foreach (Transform child in go.transform._children.ToList())
                if (child.gameObject._activeSelf && go.activeInHierarchy) ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go._components.ToList())
                if (c is Behaviour b && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable", null); }
            StopCoroutines(c => c.owner.gameObject == go);
            foreach (Transform child in go.transform._children.ToList())
                if (child.gameObject._activeSelf) DeactivateTree(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || c._destroyed) return;
            if (!b._awoken) { b._awoken = true; Call(b, "Awake", null); }
            if (b.enabled && !b._onEnabled && b.gameObject.activeInHierarchy && !b._destroyed)
            {
                b._onEnabled = true;
                Call(b, "OnEnable", null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) Activate(b);
            else if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable", null); }
        }
        #endregion

        #region Messages
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (_methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            _methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a method by name (private too) with no argument or one; exceptions are logged, as Unity does.</summary>
        internal static object Call(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
                args = new object[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogError(e.InnerException); }
            catch (ArgumentException e) { LogError(e); }
            return null;
        }

        public static void LogError(Exception e)
        {
            Errors.Add(e);
            string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
            Console.Error.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + at);
        }

        internal static void Send(GameObject go, string method, object value)
        {
            foreach (Component c in go._components.ToList())
                if (c is MonoBehaviour && !c._destroyed) Call(c, method, value);
        }
        #endregion

        #region Coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            Coroutine c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            StopCoroutines(c => c.owner == owner && which(c));
        }
        static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in _coroutines.Where(which).ToList()) { c.done = true; _coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.ready != null && !c.ready()) return;
                c.ready = null;
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogError(e); more = false; c.stack.Clear(); }
                if (c.done) return;
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; _coroutines.Remove(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.ready = WaitFor(y);
                return;
            }
        }

        static Func<bool> WaitFor(object y)
        {
            int frame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: float end = Time.time + w.seconds; return () => Time.time >= end - 1e-4f;
                case Coroutine other: return () => other.done;
                case AsyncOperation op: return () => op.isDone;
                case WWW www: return () => www.isDone;
                default: return () => Time.frameCount > frame;
            }
        }

        internal static void AddInvoke(Behaviour owner, string method, float time)
        {
            _invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time });
        }
        #endregion

        #region Frame loop
        /// <summary>Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, then destroys and scene loads.</summary>
        public static void Frame() { MainThread.Run(FrameBody); }

        static void FrameBody()
        {
            // Each frame moves game time on by the fixed FrameTime, however much real time it
            // takes. Unity moves each frame on by the real time it took.
            Time.Advance(FrameTime);
            Input.BeginFrame();
            List<MonoBehaviour> behaviours = AllSceneObjects().SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (!b._started && Live(b))
                {
                    b._started = true;
                    if (Call(b, "Start", null) is IEnumerator routine) StartCoroutine(b, routine, "Start");
                }
            // Only Start, Update and LateUpdate run in each frame. Unlike Unity, there is no
            // FixedUpdate call and no physics or rendering step.
            foreach (MonoBehaviour b in behaviours)
                if (b._started && Live(b)) Call(b, "Update", null);
            foreach (Invocation i in _invokes.Where(i => Time.time >= i.due - 1e-4f).ToList())
            {
                _invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method, null);
            }
            foreach (Coroutine c in _coroutines.ToList())
                if (!c.owner) { c.done = true; _coroutines.Remove(c); } else Step(c);
            foreach (MonoBehaviour b in behaviours)
                if (b._started && Live(b)) Call(b, "LateUpdate", null);
            EndOfFrame();
        }

        static bool Live(Behaviour b) { return !b._destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void EndOfFrame()
        {
            foreach (var d in _delayedDestroys.Where(d => Time.time >= d.Value - 1e-4f).ToList())
            {
                _delayedDestroys.Remove(d);
                DestroyNow(d.Key);
            }
            while (_destroyQueue.Count > 0)
            {
                Object o = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (_pendingScene != null)
            {
                object scene = _pendingScene;
                AsyncOperation op = _pendingOperation;
                _pendingScene = null;
                LoadSceneBody(scene);
                // The operation goes from not done, at progress 0, to done, at progress 1, in this
                // single step at the end of the frame that requested the scene. Unity's
                // asynchronous load raises its progress step by step while the scene loads in the
                // background.
                op.isDone = true;
                op.progress = 1f;
            }
        }

        /// <summary>Runs frames for the given game seconds (at the fixed frame length).</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }
        #endregion

        #region Destroy
        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0f) _delayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                foreach (GameObject g in Descendants(go, true).ToList())
                {
                    foreach (Component c in g._components.ToList())
                    {
                        if (c is Behaviour b && b._awoken) Call(b, "OnDestroy", null);
                        c._destroyed = true;
                    }
                    g._destroyed = true;
                    _invokes.RemoveAll(i => i.owner != null && i.owner.gameObject == g);
                }
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                RemoveRoot(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable", null); }
                    if (b._awoken) Call(b, "OnDestroy", null);
                }
                if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); _invokes.RemoveAll(i => i.owner == mb); }
                c._destroyed = true;
                c.gameObject._components.Remove(c);
            }
            else obj._destroyed = true;
        }
        #endregion

        #region Instantiate
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name;
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject made = CloneTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            made.name = source.name + "(Clone)";
            if (position.HasValue) made.transform.localPosition = position.Value;
            if (rotation.HasValue) made.transform.localRotation = rotation.Value;
            Attach(made);
            return original is Component comp ? (Object)map[comp] : made;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            dst._activeSelf = src._activeSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = dst;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledQuietly(b.enabled);
                dst._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform._children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform._parent = dst.transform;
                dst.transform._children.Add(childCopy.transform);
            }
            return dst;
        }

        static readonly Assembly _standIns = typeof(Engine).Assembly;

        /// <summary>Copies what the engine would serialize: every field of a stand-in's type, the inspector fields
        /// (public or [SerializeField]) of the game's; references inside the copied hierarchy point at the copies.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly != _standIns && !View.IsSerialized(f)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            object mapped;
            if (value is Object && map.TryGetValue(value, out mapped)) return mapped;
            if (value is Array a && !a.GetType().GetElementType().IsValueType)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && !(value is Array))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // a serializable object of the game's or the stand-ins' (an EventDelegate, an anchor): a copy of its own
            Type type = value.GetType();
            if (type.IsClass && type.IsSerializable && !(value is string) && !(value is Delegate) && type.Assembly != typeof(object).Assembly)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
        #endregion
    }

    /// <summary>The game's thread: frames run as tasks on it, so task continuations that the game's code makes
    /// (ContinueWith) come back to it, between frames, as they would to the engine's main thread.</summary>
    sealed class MainThread : System.Threading.Tasks.TaskScheduler
    {
        static readonly MainThread _instance = new MainThread();
        readonly Queue<System.Threading.Tasks.Task> _queue = new Queue<System.Threading.Tasks.Task>();

        public static void Run(Action body)
        {
            if (Current == _instance) { body(); return; }
            var task = new System.Threading.Tasks.Task(body);
            task.Start(_instance);
            _instance.Drain(task);
            if (task.Exception != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }

        void Drain(System.Threading.Tasks.Task own)
        {
            while (true)
            {
                System.Threading.Tasks.Task next;
                lock (_queue) { if (_queue.Count == 0) return; next = _queue.Dequeue(); }
                TryExecuteTask(next);
                if (next != own && next.Exception != null) Engine.LogError(next.Exception.InnerException);
            }
        }

        protected override void QueueTask(System.Threading.Tasks.Task task) { lock (_queue) _queue.Enqueue(task); }
        protected override bool TryExecuteTaskInline(System.Threading.Tasks.Task task, bool queued) { return false; }
        protected override IEnumerable<System.Threading.Tasks.Task> GetScheduledTasks() { lock (_queue) return _queue.ToArray(); }
    }
}
