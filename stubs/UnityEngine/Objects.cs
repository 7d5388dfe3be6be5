// Stands in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour
// and the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name = "";
        static int _nextId;
        readonly int _id = ++_nextId;

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => _id;
        internal static bool IsNull(Object argObject) => ReferenceEquals(argObject, null) || argObject._destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object argObject) => !IsNull(argObject);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => _id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object argObject) => Engine.QueueDestroy(argObject);
        /// <summary>
        /// The delay is ignored and the object is queued for destruction at once, whereas Unity
        /// destroys it only after argDelay seconds have passed.
        /// </summary>
        public static void Destroy(Object argObject, float argDelay) => Engine.QueueDestroy(argObject);
        public static void DontDestroyOnLoad(Object argObject) => Engine.Keep(argObject);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type argType) => Engine.FindAll(argType).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T)).Cast<T>().ToArray();

        public static Object Instantiate(Object argOriginal) => Instantiator.Copy(argOriginal, null);
        public static Object Instantiate(Object argOriginal, Transform argParent) => Instantiator.Copy(argOriginal, argParent);
        public static Object Instantiate(Object argOriginal, Vector3 argPosition, Quaternion argRotation)
        {
            var copy = Instantiator.Copy(argOriginal, null);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = argPosition; t.rotation = argRotation; }
            return copy;
        }
        public static T Instantiate<T>(T argOriginal) where T : Object => (T)Instantiator.Copy(argOriginal, null);
        public static T Instantiate<T>(T argOriginal, Transform argParent) where T : Object => (T)Instantiator.Copy(argOriginal, argParent);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _template, _scene, _placeholder, _keep;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string argName)
        {
            name = argName;
            _template = Engine._templateDepth > 0;
            var t = new Transform();
            t._gameObject = this;
            _components.Add(t);
            Engine.Register(this);
        }
        public GameObject(string argName, params Type[] argComponents) : this(argName)
        {
            foreach (var type in argComponents) AddComponent(type);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity rejects a tag that is not defined in
        /// its tag manager.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && !_template && _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
        public bool CompareTag(string argTag) => _tag == argTag;

        public void SetActive(bool argValue)
        {
            if (_activeSelf == argValue) return;
            bool was = activeInHierarchy;
            _activeSelf = argValue;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type argType)
        {
            if (typeof(Transform).IsAssignableFrom(argType))
            {
                if (argType == typeof(RectTransform)) EnsureRectTransform();
                return transform;
            }
            foreach (RequireComponent need in argType.GetCustomAttributes(typeof(RequireComponent), true))
                if (need.m_Type0 != null && GetComponent(need.m_Type0) == null && !need.m_Type0.IsAbstract) AddComponent(need.m_Type0);
            if (Engine.IsUserInterface(argType)) EnsureRectTransform();
            var owner = Engine._constructingOwner;
            Engine._constructingOwner = this;
            Component component;
            try { component = (Component)Activator.CreateInstance(argType, true); }
            finally { Engine._constructingOwner = owner; }
            component._gameObject = this;
            _components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        // A UI component turns the object's Transform into a RectTransform, as in the engine.
        internal RectTransform EnsureRectTransform()
        {
            if (transform is RectTransform rect) return rect;
            var old = transform;
            var created = new RectTransform { _gameObject = this };
            created.Replace(old);
            _components[0] = created;
            old._destroyed = true;
            return created;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type argType)
        {
            foreach (var c in _components) if (!c._destroyed && argType.IsInstanceOfType(c)) return c;
            // Unity returns null when the object has no component of the type. Here a placeholder
            // object instead gets one added on demand by Placeholders.Supply, which gives null
            // only for types it will not make.
            return _placeholder ? Placeholders.Supply(this, argType) : null;
        }
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool argIncludeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), argIncludeInactive);
        public Component GetComponentInChildren(Type argType, bool argIncludeInactive = false)
        {
            var found = Collect(argType, argIncludeInactive, true).FirstOrDefault();
            return found ?? (_placeholder ? Placeholders.SupplyChild(this, argType) : null);
        }
        public T[] GetComponentsInChildren<T>(bool argIncludeInactive = false)
        {
            var found = Collect(typeof(T), argIncludeInactive, true).ToList();
            // On a placeholder the result is padded with new blank children up to
            // Placeholders.ArraySize entries. In Unity the array holds only components that
            // already exist.
            if (_placeholder && found.Count < Placeholders.ArraySize) found.AddRange(Placeholders.SupplyChildren(this, typeof(T), Placeholders.ArraySize - found.Count));
            return found.Cast<T>().ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t._parent)
                foreach (var c in t.gameObject._components) if (!c._destroyed && c is T match) return match;
            return default;
        }
        // The object asked is searched even when inactive; below it, inactive objects only on request.
        internal IEnumerable<Component> Collect(Type argType, bool argIncludeInactive, bool argTop = false)
        {
            if (!argIncludeInactive && !argTop && !_activeSelf) yield break;
            foreach (var c in _components.ToList()) if (!c._destroyed && argType.IsInstanceOfType(c)) yield return c;
            foreach (var child in transform._children.ToList())
                foreach (var c in child.gameObject.Collect(argType, argIncludeInactive)) yield return c;
        }

        // The first active object of that name ("a/b" paths look below a root named a).
        public static GameObject Find(string argName)
        {
            if (argName.Contains('/'))
            {
                var parts = argName.Trim('/').Split('/');
                foreach (var root in Engine.Roots()) if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.AllObjects.FirstOrDefault(g => g.name == argName && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _started;
        public Component() { _gameObject = Engine._constructingOwner; }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string argTag) => _gameObject.CompareTag(argTag);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type argType) => _gameObject.GetComponent(argType);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool argIncludeInactive = false) => _gameObject.GetComponentInChildren<T>(argIncludeInactive);
        public T[] GetComponentsInChildren<T>(bool argIncludeInactive = false) => _gameObject.GetComponentsInChildren<T>(argIncludeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awoken && _gameObject != null && _gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator argRoutine) => Coroutines.Start(this, argRoutine);
        public Coroutine StartCoroutine(string argMethodName)
        {
            var method = Engine.FindMethod(GetType(), argMethodName);
            if (method == null) { Debug.LogError("Coroutine '" + argMethodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
            return Coroutines.Start(this, (IEnumerator)method.Invoke(this, null), argMethodName);
        }
        public void StopCoroutine(Coroutine argCoroutine) => Coroutines.Stop(this, c => c == argCoroutine);
        public void StopCoroutine(IEnumerator argRoutine) => Coroutines.Stop(this, c => c._root == argRoutine);
        public void StopCoroutine(string argMethodName) => Coroutines.Stop(this, c => c._methodName == argMethodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal Func<bool> _waiting;
        internal bool _done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float argSeconds) { _seconds = argSeconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float argSeconds) { _until = Time.unscaledTime + argSeconds; }
        public override bool keepWaiting => Time.unscaledTime < _until;
    }

    // A yield that waits while keepWaiting is true (checked once a frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        internal int _buildIndex;
    }

    static class Coroutines
    {
        internal static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour argOwner, IEnumerator argRoutine, string argMethodName = null)
        {
            if (argRoutine == null) return null;
            if (argOwner == null || !argOwner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + argOwner?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = argOwner, _root = argRoutine, _methodName = argMethodName };
            co._stack.Push(argRoutine);
            _running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour argOwner, Func<Coroutine, bool> argMatch)
        {
            foreach (var co in _running.Where(c => c._owner == (object)argOwner && argMatch(c)).ToList()) Finish(co);
        }
        internal static void StopAll(GameObject argObject)
        {
            foreach (var co in _running.Where(c => c._owner._gameObject == argObject).ToList()) Finish(co);
        }
        static void Finish(Coroutine argCoroutine) { argCoroutine._done = true; _running.Remove(argCoroutine); }

        // Runs the coroutine until it yields something that waits.
        static void Advance(Coroutine co)
        {
            co._waiting = null;
            while (!co._done)
            {
                if (co._stack.Count == 0) { Finish(co); return; }
                var top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved) { co._stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: float until = Time.time + w._seconds; co._waiting = () => Time.time < until; return;
                    case Coroutine other: co._waiting = () => !other._done; return;
                    case AsyncOperation op: co._waiting = () => !op.isDone; return;
                    case IEnumerator nested: co._stack.Push(nested); continue;
                    // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included,
                    // resumes on the next frame. Unity resumes those at the end of the frame or at
                    // the next fixed step.
                    default: int frame = Time.frameCount; co._waiting = () => Time.frameCount <= frame; return;
                }
            }
        }

        internal static void ResumeAll()
        {
            foreach (var co in _running.ToList())
            {
                if (co._done) continue;
                if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (co._waiting == null || !co._waiting()) Advance(co);
            }
        }
    }
}
