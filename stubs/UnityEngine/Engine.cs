// Stands in for the engine's player loop and scene loading: the frame loop that the host drives,
// the lifecycle calls, end-of-frame destruction, SceneManager and Scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static Action<string> Log = Console.WriteLine;
        // Raised once a frame after the coroutines, with (scaled, unscaled) delta; tweens advance on it.
        public static event Action<float, float> FrameTick;

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Component> _components = new List<Component>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly Dictionary<int, (string Name, Action Build)> _scenes = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> _building;
        static int? _pendingLoad;
        static AsyncOperation _pendingAsync;
        internal static GameObject _constructingOwner;
        internal static int _templateDepth;
        internal static Scene _activeScene = new Scene(-1, "", false);

        public static void RegisterScene(int argBuildIndex, string argName, Action argBuild) => _scenes[argBuildIndex] = (argName, argBuild);

        // Live objects of the running game in creation order (prefab templates excluded).
        public static IEnumerable<GameObject> AllObjects => _objects.Where(g => !g._destroyed).ToList();
        internal static IEnumerable<GameObject> Roots() => AllObjects.Where(g => g.transform._parent == null);
        // The first active object of that name, or, when none is active, the first of that name.
        public static GameObject FindObject(string argName, bool argActiveOnly = true) =>
            AllObjects.FirstOrDefault(g => g.name == argName && g.activeInHierarchy) ?? (argActiveOnly ? null : AllObjects.FirstOrDefault(g => g.name == argName));
        public static string PathOf(GameObject argObject) => argObject.transform._parent == null ? argObject.name : PathOf(argObject.transform._parent.gameObject) + "/" + argObject.name;

        // Loads a scene at once (the host's first load); SceneManager.LoadScene waits for the frame's end.
        public static void LoadScene(int argBuildIndex) => ApplyLoad(argBuildIndex);

        public static void Step(float argDelta = 1f / 60)
        {
            Time.Advance(argDelta);
            foreach (var c in Live()) if (!c._started && c._awoken && c.isActiveAndEnabled)
                {
                    c._started = true;
                    if (Call(c, "Start") is IEnumerator routine) c.StartCoroutine(routine);
                }
            foreach (var c in Live()) if (c._started && c.isActiveAndEnabled) Call(c, "Update");
            Coroutines.ResumeAll();
            foreach (var tick in FrameTick?.GetInvocationList() ?? new Delegate[0])
            {
                try { ((Action<float, float>)tick)(Time.deltaTime, Time.unscaledDeltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var c in Live()) if (c._started && c.isActiveAndEnabled) Call(c, "LateUpdate");
            DestroyPending();
            Input.EndFrame();
            if (_pendingAsync != null)
            {
                // Progress here counts frames and is not tied to any loading work. It rises 0.45
                // per Step, so from 0 it reads 0.45 and then 0.9, and the scene is applied on that
                // second Step if allowSceneActivation is true. In Unity, progress follows the real
                // load, though it also holds at 0.9 until activation is allowed.
                _pendingAsync.progress = Math.Min(0.9f, _pendingAsync.progress + 0.45f);
                if (_pendingAsync.progress >= 0.9f && _pendingAsync.allowSceneActivation)
                {
                    var op = _pendingAsync;
                    _pendingAsync = null;
                    ApplyLoad(op._buildIndex);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
            if (_pendingLoad is int index) { _pendingLoad = null; ApplyLoad(index); }
        }

        public static void Reset()
        {
            foreach (var g in _objects.ToList()) if (g.transform._parent == null) DestroyNow(g);
            _objects.Clear(); _components.Clear(); _toDestroy.Clear(); _scenes.Clear();
            Coroutines._running.Clear();
            _pendingLoad = null; _pendingAsync = null; _building = null; _templateDepth = 0;
            _activeScene = new Scene(-1, "", false);
            FrameTick = null;
            DG.Tweening.DOTween.Clear();
            Time.Reset();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            Input.Reset();
            Application.IsQuitting = false;
        }

        // Before the player stops, every live behaviour gets OnApplicationQuit.
        internal static void Quit() { foreach (var c in Live()) if (c._awoken) Call(c, "OnApplicationQuit"); }

        static List<MonoBehaviour> Live() => _components.OfType<MonoBehaviour>().Where(c => !c._destroyed).ToList();

        internal static IEnumerable<Object> FindAll(Type argType) =>
            _components.Where(c => !c._destroyed && argType.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).Cast<Object>().ToList();

        internal static void Register(GameObject argObject)
        {
            if (argObject._template) return;
            _objects.Add(argObject);
            argObject._scene = _building != null;
        }

        internal static bool IsUserInterface(Type argType)
        {
            for (var t = argType; t != null; t = t.BaseType) if (t.Name == "UIBehaviour") return true;
            return false;
        }

        internal static void ComponentAdded(Component argComponent)
        {
            var go = argComponent.gameObject;
            if (go._template) return;
            _components.Add(argComponent);
            if (_building != null) { _building.Add(argComponent); return; }
            if (go._scene) Placeholders.Fill(argComponent);
            if (go.activeInHierarchy) Wake(argComponent);
        }

        static void Wake(Component argComponent)
        {
            if (argComponent._awoken || argComponent._destroyed) return;
            argComponent._awoken = true;
            Call(argComponent, "Awake");
            if (argComponent is Behaviour b && b.enabled && !b._destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject argObject, bool argActive)
        {
            foreach (var c in argObject._components.ToList())
            {
                if (c._destroyed) continue;
                if (argActive) { if (!c._awoken) Wake(c); else if (c is Behaviour b && b.enabled) Call(c, "OnEnable"); }
                else if (c._awoken && c is Behaviour b && b.enabled) Call(c, "OnDisable");
            }
            if (!argActive) Coroutines.StopAll(argObject);
            foreach (var child in argObject.transform._children.ToList())
                if (child.gameObject._activeSelf) ActivationChanged(child.gameObject, argActive);
        }

        internal static MethodInfo FindMethod(Type argType, string argName)
        {
            if (_methods.TryGetValue((argType, argName), out var found)) return found;
            for (var t = argType; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(argName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return _methods[(argType, argName)] = found;
        }

        // Calls a lifecycle method by name if the component has it; an exception is logged.
        internal static object Call(Component argComponent, string argName)
        {
            if (!(argComponent is MonoBehaviour)) return null;
            var method = FindMethod(argComponent.GetType(), argName);
            if (method == null) return null;
            try { return method.Invoke(argComponent, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static void Keep(Object argObject)
        {
            var go = argObject as GameObject ?? (argObject as Component)?.gameObject;
            if (go == null) return;
            // The scene would hold a kept object at its root; a placeholder-made one is moved there.
            if (go.transform._parent != null) go.transform.SetParent(null, true);
            go._keep = true;
        }

        internal static void QueueDestroy(Object argObject)
        {
            if (!Object.IsNull(argObject) && !_toDestroy.Contains(argObject)) _toDestroy.Add(argObject);
        }

        static void DestroyPending()
        {
            var list = _toDestroy.ToList();
            _toDestroy.Clear();
            foreach (var o in list)
            {
                if (o._destroyed) continue;
                if (o is GameObject g) DestroyNow(g);
                else if (o is Transform t) DestroyNow(t.gameObject);
                else if (o is Component c) DestroyComponent(c);
                else o._destroyed = true;
            }
        }

        static void DestroyComponent(Component argComponent)
        {
            if (argComponent._awoken && argComponent is Behaviour b && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
            if (argComponent._awoken) Call(argComponent, "OnDestroy");
            argComponent._destroyed = true;
            if (argComponent is MonoBehaviour m) Coroutines.Stop(m, c => true);
            argComponent.gameObject._components.Remove(argComponent);
            _components.Remove(argComponent);
        }

        static void DestroyNow(GameObject argObject)
        {
            if (argObject._destroyed) return;
            bool active = argObject.activeInHierarchy;
            foreach (var c in argObject._components.ToList())
            {
                if (c is Transform || c._destroyed) continue;
                if (active && c._awoken && c is Behaviour b && b.enabled) Call(b, "OnDisable");
                if (c._awoken) Call(c, "OnDestroy");
                if (c is MonoBehaviour m) Coroutines.Stop(m, x => true);
            }
            foreach (var child in argObject.transform._children.ToList()) DestroyNow(child.gameObject);
            argObject._destroyed = true;
            foreach (var c in argObject._components) { c._destroyed = true; _components.Remove(c); }
            argObject.transform._parent?._children.Remove(argObject.transform);
            _objects.Remove(argObject);
        }

        internal static void RequestLoad(int argBuildIndex)
        {
            // In this stub, a build index missing from the scene table throws ArgumentException,
            // and an unknown scene name reaches this point as -1 through IndexOf. Unity logs an
            // error instead and loads nothing.
            if (!_scenes.ContainsKey(argBuildIndex)) throw new ArgumentException("Scene " + argBuildIndex + " couldn't be loaded: it is not in the scene table");
            _pendingLoad = argBuildIndex;
        }
        internal static AsyncOperation RequestLoadAsync(int argBuildIndex)
        {
            // Async loads get the same throwing check in this stub, where Unity logs an error
            // rather than throwing.
            if (!_scenes.ContainsKey(argBuildIndex)) throw new ArgumentException("Scene " + argBuildIndex + " couldn't be loaded: it is not in the scene table");
            return _pendingAsync = new AsyncOperation { _buildIndex = argBuildIndex };
        }
        internal static int IndexOf(string argName) => _scenes.Where(s => s.Value.Name == argName).Select(s => s.Key).DefaultIfEmpty(-1).First();

        // Destroys what is not kept, builds the scene, then fills placeholders and wakes the new
        // components in creation order, once every object of the scene exists.
        static void ApplyLoad(int argBuildIndex)
        {
            DestroyPending();
            foreach (var root in Roots().Where(g => !g._keep).ToList()) DestroyNow(root);
            var scene = _scenes[argBuildIndex];
            _activeScene = new Scene(argBuildIndex, scene.Name, false);
            var built = _building = new List<Component>();
            try { scene.Build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            for (int i = 0; i < built.Count; i++) if (!built[i]._destroyed) Placeholders.Fill(built[i]);
            _building = null;
            foreach (var c in built) if (!c._destroyed && c.gameObject.activeInHierarchy) Wake(c);
            _activeScene = new Scene(argBuildIndex, scene.Name, true);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(int argBuildIndex, string argName, bool argLoaded) { buildIndex = argBuildIndex; name = argName; _loaded = argLoaded; }
        readonly bool _loaded;
        public int buildIndex { get; }
        public string name { get; }
        public bool isLoaded => _loaded || (Engine._activeScene.buildIndex == buildIndex && Engine._activeScene._loaded);
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine._activeScene;
        public static void LoadScene(int argBuildIndex) => Engine.RequestLoad(argBuildIndex);
        public static void LoadScene(string argName) => Engine.RequestLoad(Engine.IndexOf(argName));
        public static AsyncOperation LoadSceneAsync(int argBuildIndex) => Engine.RequestLoadAsync(argBuildIndex);
        public static AsyncOperation LoadSceneAsync(string argName) => Engine.RequestLoadAsync(Engine.IndexOf(argName));
    }
}
