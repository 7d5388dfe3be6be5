// Stands in for the engine's Resources: reads the copied src/Resources folder beside the running
// assembly. A text file is a TextAsset (path without extension). Art that no file describes is a
// blank asset. A prefab is a ".prefab" description file, one entry a line, nested by indentation
// (two spaces a level; '#' starts a comment line):
//   object NAME              an object; the first one is the root (named after the file, as in the
//                            engine), an indented one is a child
//     tag TAG | layer N | active false | rect      (rect gives it a RectTransform)
//     position X Y Z | rotation X Y Z | scale X Y Z | size W H | pivot X Y | anchors MINX MINY MAXX MAXY
//     component TYPE         a component (type name, resolved in every loaded assembly), then its
//       FIELD VALUE          serialized fields or settable properties, one a line: numbers, text (\n for a
//                            line break), enum names, true/false, vectors "X Y [Z]", colours "R G B [A]"
//                            (0..1) or #RRGGBB[AA], asset paths (Resources paths; missing art is blank),
//                            @PATH for an object of this prefab ("@" the root, "@A/B" below it; a component
//                            field takes that object's component); a field line repeated fills an array/List.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Resources
    {
        // The folder read; tests may point it elsewhere.
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string argPath) => Load(argPath, typeof(Object));
        public static T Load<T>(string argPath) where T : Object => Load(argPath, typeof(T)) as T;
        public static Object Load(string argPath, Type argType)
        {
            var file = Files(Path.GetDirectoryName(argPath) ?? "").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(argPath));
            if (file == null)
            {
                // When no file matches, an art type gets a cached blank asset instead of the null
                // that Unity's Resources.Load returns for a missing path. Object, GameObject,
                // TextAsset and component types still give null.
                if (argType == typeof(Object) || argType == typeof(GameObject) || argType == typeof(TextAsset) || typeof(Component).IsAssignableFrom(argType)) return null;
                return Cached(argPath + ":" + argType.FullName, () => Placeholders.BlankAsset(argType, Path.GetFileName(argPath)));
            }
            var asset = Read(file);
            if (typeof(Component).IsAssignableFrom(argType)) return (asset as GameObject)?.GetComponent(argType);
            // A file matches only the type it was read as. Every file that is not a prefab reads
            // as a TextAsset, so asking for a Sprite or Texture from an image file gives null,
            // where Unity would return the imported asset.
            return argType.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] LoadAll<T>(string argPath) where T : Object =>
            Files(argPath).Select(Read).Select(a => typeof(Component).IsAssignableFrom(typeof(T)) ? (a as GameObject)?.GetComponent<T>() : a as T).Where(a => a != null).ToArray();

        // Files of a folder (not the engine's .meta files), in natural order: "2" before "10".
        static IEnumerable<string> Files(string argFolder)
        {
            var dir = Path.Combine(Root, argFolder);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => Regex.Replace(Path.GetFileName(f), @"\d+", m => m.Value.PadLeft(10, '0')), StringComparer.Ordinal);
        }

        static Object Cached(string argKey, Func<Object> argMake)
        {
            if (!_cache.TryGetValue(argKey, out var found) || found == null) _cache[argKey] = found = argMake();
            return found;
        }
        internal static void ClearCache() => _cache.Clear();

        static Object Read(string argFile) => Cached(argFile, () =>
        {
            string name = Path.GetFileNameWithoutExtension(argFile);
            if (argFile.EndsWith(".prefab")) return Prefab.Load(argFile);
            return new TextAsset(File.ReadAllText(argFile)) { name = name };
        });
    }

    static class Prefab
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Load(string argFile)
        {
            Engine._templateDepth++;
            try
            {
                GameObject root = null;
                var objects = new Stack<(int Indent, GameObject Object)>();
                (int Indent, Component Component) current = (-1, null);
                var links = new List<Action>();
                int number = 0;
                foreach (var raw in File.ReadAllLines(argFile))
                {
                    number++;
                    if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                    int indent = raw.Length - raw.TrimStart().Length;
                    var line = raw.Trim();
                    int space = line.IndexOf(' ');
                    string key = space < 0 ? line : line.Substring(0, space), value = space < 0 ? "" : line.Substring(space + 1).Trim();
                    if (current.Component != null && indent > current.Indent) { SetField(current.Component, key, value, () => root, links, argFile, number); continue; }
                    current = (-1, null);
                    while (objects.Count > 0 && objects.Peek().Indent >= indent) objects.Pop();
                    if (key == "object")
                    {
                        var go = new GameObject(value);
                        if (objects.Count > 0) go.transform.SetParent(objects.Peek().Object.transform, false);
                        else if (root == null) root = go;
                        objects.Push((indent, go));
                        continue;
                    }
                    if (objects.Count == 0) throw new FormatException(argFile + ":" + number + ": '" + key + "' outside an object");
                    var target = objects.Peek().Object;
                    var t = target.transform;
                    float[] v = key == "tag" ? null : value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0).ToArray();
                    switch (key)
                    {
                        case "tag": target.tag = value; break;
                        case "layer": target.layer = (int)v[0]; break;
                        case "active": target._activeSelf = bool.Parse(value); break;
                        case "rect": target.EnsureRectTransform(); break;
                        case "position": t.localPosition = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0); break;
                        case "rotation": t.localEulerAngles = new Vector3(v[0], v[1], v[2]); break;
                        case "scale": t.localScale = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 1); break;
                        case "size": target.EnsureRectTransform().sizeDelta = new Vector2(v[0], v[1]); break;
                        case "pivot": target.EnsureRectTransform().pivot = new Vector2(v[0], v[1]); break;
                        case "anchors": var r = target.EnsureRectTransform(); r.anchorMin = new Vector2(v[0], v[1]); r.anchorMax = new Vector2(v[2], v[3]); break;
                        case "component":
                            var type = FindType(value) ?? throw new FormatException(argFile + ":" + number + ": no component type " + value);
                            current = (indent, target.GetComponent(type) ?? target.AddComponent(type));
                            break;
                        default: throw new FormatException(argFile + ":" + number + ": unknown entry " + key);
                    }
                }
                foreach (var link in links) link();
                if (root != null) root.name = Path.GetFileNameWithoutExtension(argFile);
                return root;
            }
            finally { Engine._templateDepth--; }
        }

        internal static Type FindType(string argName)
        {
            if (_types.TryGetValue(argName, out var found)) return found;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
            return _types[argName] = all.FirstOrDefault(t => t.FullName == argName) ?? all.FirstOrDefault(t => t.Name == argName);
        }

        static void SetField(Component argTarget, string argName, string argValue, Func<GameObject> argRoot, List<Action> argLinks, string argFile, int argLine)
        {
            Type type = null;
            FieldInfo field = null;
            PropertyInfo property = null;
            for (var t = argTarget.GetType(); t != null && type == null; t = t.BaseType)
            {
                field = t.GetField(argName, Members | BindingFlags.DeclaredOnly);
                property = field == null ? t.GetProperty(argName, Members | BindingFlags.DeclaredOnly) : null;
                type = field?.FieldType ?? (property != null && property.CanWrite ? property.PropertyType : null);
            }
            if (type == null) throw new FormatException(argFile + ":" + argLine + ": " + argTarget.GetType().Name + " has no field " + argName);
            object Get() => field != null ? field.GetValue(argTarget) : property.GetValue(argTarget);
            void Set(object argObject) { if (field != null) field.SetValue(argTarget, argObject); else property.SetValue(argTarget, argObject); }

            var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            Func<object> parse = () => Parse(element ?? type, argValue, argRoot(), argFile, argLine);
            Action apply = () =>
            {
                if (element == null) { Set(parse()); return; }
                var list = new ArrayList((Get() as IEnumerable)?.Cast<object>().ToList() ?? new List<object>());
                if (!type.IsArray && Get() == null) Set(Activator.CreateInstance(type));
                if (type.IsArray) { list.Add(parse()); var array = Array.CreateInstance(element, list.Count); list.CopyTo(array); Set(array); }
                else ((IList)Get()).Add(parse());
            };
            if (argValue.StartsWith("@")) argLinks.Add(apply); else apply();
        }

        static object Parse(Type argType, string argValue, GameObject argRoot, string argFile, int argLine)
        {
            var inv = CultureInfo.InvariantCulture;
            float[] Floats() => argValue.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, inv)).ToArray();
            if (argValue.StartsWith("@") && (argType == typeof(GameObject) || typeof(Component).IsAssignableFrom(argType)))
            {
                var path = argValue.Substring(1).Trim('/');
                var t = path.Length == 0 ? argRoot.transform : argRoot.transform.Find(path) ?? throw new FormatException(argFile + ":" + argLine + ": no object " + argValue);
                return argType == typeof(GameObject) ? t.gameObject : typeof(Transform).IsAssignableFrom(argType) ? t : (object)t.GetComponent(argType);
            }
            if (argType == typeof(string)) return argValue.Replace("\\n", "\n");
            if (argType == typeof(bool)) return bool.Parse(argValue);
            if (argType.IsEnum) return Enum.Parse(argType, argValue, true);
            if (argType.IsPrimitive) return Convert.ChangeType(double.Parse(argValue, inv), argType, inv);
            if (argType == typeof(Vector2)) { var v = Floats(); return new Vector2(v[0], v[1]); }
            if (argType == typeof(Vector3)) { var v = Floats(); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0); }
            if (argType == typeof(Color) || argType == typeof(Color32))
            {
                Color c;
                if (argValue.StartsWith("#"))
                {
                    var hex = argValue.Substring(1);
                    Func<int, float> channel = i => i + 2 <= hex.Length ? Convert.ToInt32(hex.Substring(i, 2), 16) / 255f : 1;
                    c = new Color(channel(0), channel(2), channel(4), channel(6));
                }
                else { var v = Floats(); c = new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1); }
                return argType == typeof(Color) ? c : (object)(Color32)c;
            }
            if (typeof(Object).IsAssignableFrom(argType)) return Resources.Load(argValue, argType);
            throw new FormatException(argFile + ":" + argLine + ": can't read a " + argType.Name + " from '" + argValue + "'");
        }
    }
}
