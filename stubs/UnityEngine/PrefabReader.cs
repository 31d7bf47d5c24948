// Reads the views (prefabs) that stand in for Unity's: a JSON hierarchy of objects, components and field values.
// A node may name another view as its "base" (a Resources path): it is that view with the node's changes (a prefab variant),
// and references inside it are relative to the node ("@/..." to the outermost view).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    static class PrefabReader
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static readonly string[] Reserved = { "type", "enabled" };
        static readonly string[] Merged = { "components", "children" };

        internal static GameObject Read(string file)
        {
            JObject json = JObject.Parse(File.ReadAllText(file));
            var fills = new List<Action>();
            Engine.creatingAssets++;
            try
            {
                GameObject root = Build(json, null, null, fills);
                foreach (Action fill in fills)
                {
                    fill();
                }
                return root;
            }
            finally
            {
                Engine.creatingAssets--;
            }
        }

        internal static Object ReadAsset(string file, Type type)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(file).Split('.')[0];
            Fill(asset, JObject.Parse(File.ReadAllText(file)), null);
            return asset;
        }

        static JObject WithBase(JObject node)
        {
            if (node["base"] == null)
            {
                return node;
            }
            return MergeNode(WithBase(JObject.Parse(File.ReadAllText(Path.Combine(Resources.root, (string)node["base"] + ".prefab.json")))), node);
        }

        static JObject MergeNode(JObject baseNode, JObject change)
        {
            var merged = (JObject)baseNode.DeepClone();
            foreach (JProperty p in change.Properties().Where(x => x.Name != "base" && !Merged.Contains(x.Name)))
            {
                merged[p.Name] = p.Value.DeepClone();
            }
            MergeList(merged, change, "components", "type", (b, o) => b.Merge(o, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace }));
            MergeList(merged, change, "children", "name", (b, o) => b.Replace(MergeNode(b, o)));
            return merged;
        }

        static void MergeList(JObject merged, JObject change, string list, string key, Action<JObject, JObject> merge)
        {
            if (change[list] == null)
            {
                return;
            }
            var items = (JArray)(merged[list] ?? (merged[list] = new JArray()));
            foreach (JObject c in change[list].Children<JObject>())
            {
                JObject match = items.Children<JObject>().FirstOrDefault(x => (string)x[key] == (string)c[key]);
                if (match == null)
                {
                    items.Add(c.DeepClone());
                }
                else
                {
                    merge(match, c);
                }
            }
        }

        static GameObject Build(JObject node, Transform parent, GameObject root, List<Action> fills)
        {
            bool variant = node["base"] != null;
            node = WithBase(node);
            var go = new GameObject((string)node["name"] ?? "GameObject", true);
            root = variant ? go : root ?? go;
            go._activeSelf = (bool?)node["active"] ?? true;
            go.tag = (string)node["tag"] ?? "Untagged";
            go.layer = (int?)node["layer"] ?? 0;
            if (parent != null)
            {
                go.transform._parent = parent;
                parent._children.Add(go.transform);
            }
            go.transform.localPosition = ToVector((JArray)node["pos"], Vector3.zero);
            go.transform.localRotation = Quaternion.Euler(ToVector((JArray)node["rot"], Vector3.zero));
            go.transform.localScale = ToVector((JArray)node["scale"], Vector3.one);
            foreach (JObject c in node["components"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                Type type = FindType((string)c["type"]);
                Component comp = go.AddComponent(type);
                if (comp is Behaviour b && c["enabled"] != null)
                {
                    b._enabled = (bool)c["enabled"];
                }
                GameObject r = root;
                fills.Add(() => Fill(comp, c, r));
            }
            foreach (JObject child in node["children"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                Build(child, go.transform, root, fills);
            }
            return go;
        }

        static Vector3 ToVector(JArray a, Vector3 def)
        {
            return a == null ? def : new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0f);
        }

        internal static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out Type t))
            {
                return t;
            }
            t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => SafeTypes(a)).FirstOrDefault(x => x.Name == name);
            if (t == null)
            {
                throw new InvalidDataException("Unknown type in view: " + name);
            }
            _types[name] = t;
            return t;
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null);
            }
        }

        static void Fill(object target, JObject values, GameObject root)
        {
            foreach (JProperty p in values.Properties())
            {
                if (Reserved.Contains(p.Name))
                {
                    continue;
                }
                // Any field, with or without SerializeField, and any writable property, public or
                // not, can be set from the view, where Unity's serializer fills only public or
                // SerializeField fields and never properties.
                MemberInfo member = FindMember(target.GetType(), p.Name);
                if (member == null)
                {
                    // A value that names no member fails the whole load, where Unity drops
                    // serialized data for a field that no longer exists without an error.
                    throw new InvalidDataException("No member " + p.Name + " in " + target.GetType().Name);
                }
                if (member is FieldInfo f)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, root));
                }
                else
                {
                    var prop = (PropertyInfo)member;
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, root));
                }
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetField(name, flags) ?? t.GetProperties(flags).FirstOrDefault(x => x.Name == name && x.CanWrite);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.Null)
            {
                // A JSON null leaves even an array, a list or a nested serializable object null,
                // where Unity's serializer restores these as empty or default-constructed.
                return null;
            }
            if (value.Type == JTokenType.String && typeof(Object).IsAssignableFrom(type))
            {
                return Reference((string)value, type, root);
            }
            if (type.IsEnum)
            {
                return value.Type == JTokenType.String ? Enum.Parse(type, (string)value) : Enum.ToObject(type, (int)value);
            }
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                Vector3 v = ToVector((JArray)value, Vector3.zero);
                return type == typeof(Vector3) ? (object)v : (Vector2)v;
            }
            if (type == typeof(Color))
            {
                var a = (JArray)value;
                return new Color((float)a[0], (float)a[1], (float)a[2], a.Count > 3 ? (float)a[3] : 1f);
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var items = ((JArray)value).Select(v => Convert(v, et, root)).ToArray();
                Array arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    arr.SetValue(items[i], i);
                }
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken v in (JArray)value)
                {
                    list.Add(Convert(v, et, root));
                }
                return list;
            }
            if (value is JObject obj)
            {
                // A "type" key picks the nested object's class at load time, which Unity's plain
                // field serialization cannot do: without SerializeReference it always builds the
                // declared type.
                Type t = obj["type"] != null ? FindType((string)obj["type"]) : type;
                object instance = Activator.CreateInstance(t, true);
                Fill(instance, obj, root);
                return instance;
            }
            return value.ToObject(type);
        }

        static Object Reference(string text, Type type, GameObject root)
        {
            if (text.StartsWith("res:"))
            {
                return Resources.Load(text.Substring(4), type);
            }
            if (!text.StartsWith("@"))
            {
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    throw new InvalidDataException("A reference must start with @ or res: " + text);
                }
                var blank = (Object)Activator.CreateInstance(type, true);
                blank.name = text;
                return blank;
            }
            string path = text.Substring(1);
            string typeName = null;
            int colon = path.IndexOf(':');
            if (colon >= 0)
            {
                typeName = path.Substring(colon + 1);
                path = path.Substring(0, colon);
            }
            Transform from = root.transform;
            if (path.StartsWith("/"))
            {
                from = from.root;
                path = path.Substring(1);
            }
            Transform t = path.Length == 0 ? from : from.Find(path);
            if (t == null)
            {
                throw new InvalidDataException("No object at " + text + " in " + root.name);
            }
            if (type == typeof(GameObject) || (typeName == null && type == typeof(Object)))
            {
                return t.gameObject;
            }
            Type want = typeName != null ? FindType(typeName) : type;
            return t.gameObject.GetComponent(want) ?? throw new InvalidDataException("No " + want.Name + " at " + text);
        }
    }
}
