// Instantiate's copy for the engine stand-in: the hierarchy, its components and their serialized fields, with inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                // An original that is neither a GameObject nor a Component yields a fresh default
                // instance with no field copied, while Unity's Instantiate copies its serialized
                // data.
                return (Object)Activator.CreateInstance(original.GetType(), true);
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(srcRoot, map);
            copy.name = srcRoot.name + "(Clone)";
            foreach (var kv in map.ToArray())
            {
                if (kv.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, (Component)kv.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform._parent = parent;
                parent._children.Add(copy.transform);
                if (worldStays && !position.HasValue)
                {
                    copy.transform.position = srcRoot.transform.position;
                    copy.transform.rotation = srcRoot.transform.rotation;
                }
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                copy.transform.rotation = rotation.Value;
            }
            if (copy.activeInHierarchy)
            {
                Engine.Activate(copy);
            }
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = go;
                go._components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform._children)
            {
                GameObject cc = CopyHierarchy(child.gameObject, map);
                cc.transform._parent = go.transform;
                go.transform._children.Add(cc.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType(), typeof(Component)))
            {
                if (Serializable(f.FieldType))
                {
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (t.IsValueType)
            {
                return true;
            }
            return t.IsSerializable && !t.IsGenericType && !typeof(IDictionary).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null and a subclass instance keeps its runtime type, whereas
            // Unity's serializer turns a null serializable-class field into a new instance and
            // rebuilds it as the declared type.
            if (v == null || depth > 10)
            {
                return v;
            }
            Type t = v.GetType();
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType)
            {
                return v;
            }
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                }
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    nl.Add(CopyValue(item, map, depth + 1));
                }
                return nl;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                copy = ctor.Invoke(null);
            }
            foreach (FieldInfo f in SerializedFields(t, null))
            {
                if (Serializable(f.FieldType))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                }
            }
            return copy;
        }
    }
}
