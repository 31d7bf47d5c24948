// Stand-in for NGUI's EventDelegate: a serializable target behaviour + method name (with bound parameters), or a plain callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;

        public Parameter()
        {
        }

        public object GetValue(Type expected)
        {
            object v = obj ? obj : null;
            if (v != null && !string.IsNullOrEmpty(field))
            {
                v = ReadMember(v, field);
            }
            return Convert(v, expected);
        }

        static object ReadMember(object source, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = source.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f.GetValue(source);
                }
                PropertyInfo p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    return p.GetValue(source);
                }
            }
            Debug.LogError("EventDelegate parameter: no field or property '" + name + "' on " + source.GetType().Name);
            return null;
        }

        static object Convert(object v, Type expected)
        {
            if (v == null || (v is UnityEngine.Object o && !o))
            {
                return expected.IsValueType ? Activator.CreateInstance(expected) : null;
            }
            if (expected.IsInstanceOfType(v))
            {
                return v;
            }
            if (typeof(Component).IsAssignableFrom(expected))
            {
                GameObject go = v as GameObject ?? (v as Component)?.gameObject;
                return go != null ? go.GetComponent(expected) : null;
            }
            if (expected == typeof(GameObject) && v is Component c)
            {
                return c.gameObject;
            }
            if (expected.IsEnum && v is string s)
            {
                return Enum.Parse(expected, s);
            }
            return System.Convert.ChangeType(v, expected);
        }
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters;
    public bool oneShot;

    Callback _callback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        _callback = call;
    }

    public bool isValid
    {
        get
        {
            if (_callback != null)
            {
                return !(_callback.Target is UnityEngine.Object o) || o;
            }
            return target && !string.IsNullOrEmpty(methodName);
        }
    }

    public bool Execute()
    {
        if (!isValid)
        {
            return false;
        }
        if (_callback != null)
        {
            _callback();
            return true;
        }
        MethodInfo mi = FindMethod(target.GetType(), methodName, parameters != null ? parameters.Length : 0);
        if (mi == null)
        {
            Debug.LogError("EventDelegate: no method '" + methodName + "' on " + target.GetType().Name);
            return false;
        }
        ParameterInfo[] ps = mi.GetParameters();
        var args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            Parameter p = parameters != null && i < parameters.Length ? parameters[i] : null;
            Type pt = ps[i].ParameterType;
            args[i] = p != null ? p.GetValue(pt) : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
        }
        try
        {
            mi.Invoke(target, args);
        }
        catch (TargetInvocationException ex) when (ex.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
        }
        return true;
    }

    static MethodInfo FindMethod(Type type, string name, int argCount)
    {
        MethodInfo fallback = null;
        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || m.IsGenericMethodDefinition)
                {
                    continue;
                }
                if (m.GetParameters().Length == argCount)
                {
                    return m;
                }
                fallback = fallback ?? m;
            }
        }
        return fallback;
    }

    /// <summary>
    /// Unlike NGUI, which skips null entries and catches and logs each delegate's exception, this
    /// removes null entries and lets an exception stop the loop before later delegates run.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            if (i >= list.Count)
            {
                break;
            }
            if (!ReferenceEquals(list[i], del))
            {
                continue;
            }
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            i++;
        }
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        var del = new EventDelegate(callback);
        Set(list, del);
        return del;
    }

    /// <summary>
    /// A null list throws from Clear in both overloads; NGUI ignores a null list, and its callback
    /// overload then returns null.
    /// </summary>
    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        list.Clear();
        list.Add(del);
    }
}
