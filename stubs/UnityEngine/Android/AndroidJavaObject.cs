// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: Java calls are recorded in AndroidPlugins.calls and answer defaults.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidPlugins.Record(className, methodName, args);
            AndroidPlugins.Answer(className, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Default<T>();
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        T Default<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className);
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
