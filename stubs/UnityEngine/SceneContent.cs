// Stands in for what the engine's scene files and Instantiate would supply: blank placeholders for
// the serialized fields of scene components, and the deep copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    static class Placeholders
    {
        // Blank entries of a serialized array (and of a placeholder's GetComponentsInChildren): the
        // largest index the game uses is a mode's sprite, _modeSprites[(int)Modes.Creator].
        public const int ArraySize = 11;
        // Blank entries of an asset's own array: a skin's sprite sheet is read up to [5 + 10 + 4].
        const int SheetSize = 20;

        static readonly Assembly _engine = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static IEnumerable<FieldInfo> Serialized(Type argType)
        {
            for (var t = argType; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        // Gives each null serialized field of a scene component its placeholder or blank asset.
        internal static void Fill(Component argOwner)
        {
            if (argOwner.GetType().Assembly == _engine) return;
            foreach (var f in Serialized(argOwner.GetType()))
            {
                if (f.GetValue(argOwner) != null) continue;
                // Unity leaves an unassigned object reference field null. Here each null
                // serialized field of a scene component gets a blank placeholder object, component
                // or asset from Make.
                var value = Make(argOwner, Nicify(f.Name), f.FieldType);
                if (value != null) f.SetValue(argOwner, value);
            }
        }

        static bool IsSceneRef(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour));
        static bool IsAsset(Type t) => typeof(Object).IsAssignableFrom(t) && !typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !t.IsAbstract;

        static object Make(Component argOwner, string argLabel, Type argType)
        {
            if (argType.IsArray)
            {
                var element = argType.GetElementType();
                bool scene = argOwner != null && IsSceneRef(element) && !Cycle(argOwner, element);
                if (!scene && !IsAsset(element)) return Array.CreateInstance(element, 0);
                // Unity gives an unassigned array field zero entries. Here an array of scene
                // references gets ArraySize blank entries, and an asset's own array gets
                // SheetSize.
                int size = argOwner == null ? SheetSize : ArraySize;
                var array = Array.CreateInstance(element, size);
                var holder = scene ? Holder(argOwner.transform, argLabel) : null;
                for (int i = 0; i < size; i++)
                {
                    string label = argLabel + " (" + i + ")";
                    array.SetValue(scene ? SceneRef(Holder(holder, label), element, label) : BlankAsset(element, label), i);
                }
                return array;
            }
            if (argType.IsGenericType && argType.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(argType);
            if (argType == typeof(string)) return "";
            if (IsSceneRef(argType)) return argOwner == null || Cycle(argOwner, argType) ? null : SceneRef(Holder(argOwner.transform, argLabel), argType, argLabel);
            if (IsAsset(argType)) return BlankAsset(argType, argLabel);
            if (argType.IsClass && !argType.IsAbstract && argType.IsDefined(typeof(SerializableAttribute), false) && argType.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(argType);
            return null;
        }

        // A type already carried by the placeholders above (or by the owner) is not made again. An
        // engine type fills no fields of its own, so it cannot recur and is always made.
        static bool Cycle(Component argOwner, Type argType)
        {
            if (argType.IsInstanceOfType(argOwner)) return true;
            if (argType.Assembly == _engine) return false;
            int depth = 0;
            for (var t = argOwner.transform; t != null && t.gameObject._placeholder; t = t._parent, depth++)
                if (depth > 16 || t.gameObject._components.Any(c => argType.IsInstanceOfType(c) && !(c is Transform))) return true;
            return false;
        }

        static GameObject Blank(Transform argParent, string argName)
        {
            var go = new GameObject(argName) { _scene = true, _placeholder = true };
            go.EnsureRectTransform();
            go.transform.SetParent(argParent, false);
            return go;
        }
        static Transform Holder(Transform argParent, string argLabel) => Blank(argParent, argLabel + " Holder").transform;

        static object SceneRef(Transform argHolder, Type argType, string argLabel)
        {
            var go = Blank(argHolder, argLabel);
            if (argType == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(argType)) return go.transform;
            return go.AddComponent(argType);
        }

        // A blank asset of the type, named; its own asset fields get blanks too (a skin's sprite list).
        internal static Object BlankAsset(Type argType, string argName)
        {
            var asset = typeof(ScriptableObject).IsAssignableFrom(argType) ? ScriptableObject.CreateInstance(argType) : (Object)Activator.CreateInstance(argType, true);
            asset.name = argName;
            foreach (var f in Serialized(argType))
                if (f.GetValue(asset) == null && f.DeclaringType.Assembly != _engine)
                {
                    var value = Make(null, argName + " " + Nicify(f.Name), f.FieldType);
                    if (value != null) f.SetValue(asset, value);
                }
            return asset;
        }

        // The component asked of a placeholder that has none is added to it.
        internal static Component Supply(GameObject argObject, Type argType) => IsSceneRef(argType) ? argObject.AddComponent(argType) : null;
        internal static Component SupplyChild(GameObject argObject, Type argType) => IsSceneRef(argType) ? SupplyChildren(argObject, argType, 1).FirstOrDefault() : null;
        // Blank children carrying the type (or nothing, for GetChild).
        internal static List<Component> SupplyChildren(GameObject argObject, Type argType, int argCount)
        {
            var made = new List<Component>();
            if (argType != null && !IsSceneRef(argType)) return made;
            for (int i = 0; i < argCount; i++)
            {
                var child = Blank(argObject.transform, argObject.name + " " + (argType?.Name ?? "Child") + " " + argObject.transform.childCount);
                made.Add(argType == null ? child.transform : child.GetComponent(argType));
            }
            return made;
        }

        // "_modeSelectMenu" gives "Mode Select Menu", "_UICamera" gives "UI Camera".
        internal static string Nicify(string argName)
        {
            if (argName.StartsWith("m_")) argName = argName.Substring(2);
            argName = argName.TrimStart('_');
            var sb = new StringBuilder();
            for (int i = 0; i < argName.Length; i++)
            {
                char c = argName[i], prev = i > 0 ? argName[i - 1] : ' ';
                bool next = i + 1 < argName.Length && char.IsLower(argName[i + 1]);
                if (i > 0 && ((char.IsUpper(c) && (char.IsLower(prev) || char.IsDigit(prev) || (char.IsUpper(prev) && next))) || (char.IsDigit(c) && !char.IsDigit(prev)))) sb.Append(' ');
                sb.Append(i == 0 ? char.ToUpperInvariant(c) : c);
            }
            return sb.ToString();
        }
    }

    // Instantiate: a deep copy of the object, its children and components with their field values;
    // references into the original's hierarchy point into the copy. Engine components keep all their
    // fields, the game's components their serialized ones; [Serializable] values are copied deeply.
    static class Instantiator
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly _engine = typeof(Object).Assembly;
        static readonly HashSet<Type> _bases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        internal static Object Copy(Object argOriginal, Transform argParent)
        {
            if (Object.IsNull(argOriginal)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = argOriginal as GameObject ?? (argOriginal as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                var asset = (Object)Activator.CreateInstance(argOriginal.GetType(), true);
                CopyFields(argOriginal, asset, map);
                asset.name = argOriginal.name + "(Clone)";
                return asset;
            }
            var pairs = new List<(Component From, Component To)>();
            var root = Shell(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
                if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            }
            if (argParent != null) { root.transform._parent = argParent; argParent._children.Add(root.transform); }
            foreach (var (_, to) in pairs) Engine.ComponentAdded(to);
            return map[argOriginal] as Object;
        }

        static GameObject Shell(GameObject argSource, Dictionary<object, object> argMap, List<(Component, Component)> argPairs)
        {
            var go = new GameObject(argSource.name) { _activeSelf = argSource._activeSelf, tag = argSource.tag, layer = argSource.layer };
            if (argSource.transform is RectTransform) go.EnsureRectTransform();
            go.transform.CopyFrom(argSource.transform);
            argMap[argSource] = go;
            argMap[argSource.transform] = go.transform;
            foreach (var c in argSource._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                var owner = Engine._constructingOwner;
                Engine._constructingOwner = go;
                Component copy;
                try { copy = (Component)Activator.CreateInstance(c.GetType(), true); }
                finally { Engine._constructingOwner = owner; }
                copy._gameObject = go;
                go._components.Add(copy);
                argMap[c] = copy;
                argPairs.Add((c, copy));
            }
            foreach (var child in argSource.transform._children.ToList())
            {
                var copy = Shell(child.gameObject, argMap, argPairs);
                copy.transform._parent = go.transform;
                go.transform._children.Add(copy.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> Copied(Type argType)
        {
            for (var t = argType; t != null && !_bases.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (t.Assembly == _engine ? !f.IsInitOnly || f.FieldType.IsValueType : Placeholders.Serialized(t).Contains(f)) yield return f;
        }

        static void CopyFields(object argFrom, object argTo, Dictionary<object, object> argMap)
        {
            foreach (var f in Copied(argFrom.GetType()))
                if (!f.IsInitOnly) f.SetValue(argTo, Remap(f.GetValue(argFrom), argMap));
        }

        static object Remap(object argValue, Dictionary<object, object> argMap)
        {
            switch (argValue)
            {
                case null: return null;
                case Object o: return argMap.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return argValue;
                case Delegate _: return null;
            }
            var type = argValue.GetType();
            if (type.IsValueType) return argValue;
            if (argMap.TryGetValue(argValue, out var done)) return done;
            if (argValue is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                argMap[argValue] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), argMap), i);
                return copy;
            }
            if (argValue is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                argMap[argValue] = copy;
                foreach (var item in list) if (!(item is Delegate)) copy.Add(Remap(item, argMap));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), true) && !(argValue is IEnumerable))
            {
                var copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                argMap[argValue] = copy;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields)) if (!f.IsNotSerialized) f.SetValue(copy, Remap(f.GetValue(argValue), argMap));
                return copy;
            }
            // Any other class value, a Dictionary for example, is shared by the original and the
            // copy. Unity does not serialize such values, so its clone keeps what its own field
            // initializers gave.
            return argValue;
        }
    }
}
