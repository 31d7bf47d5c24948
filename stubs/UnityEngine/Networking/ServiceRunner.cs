// Stand-in helper for native plugin callbacks: delivers the service stand-ins' answers on a later frame, as the device plugins do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class ServiceRunner : MonoBehaviour
    {
        static readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();
        static ServiceRunner _instance;

        internal static void Later(Action action)
        {
            if (_instance == null)
            {
                _pending.Clear();
                var go = new GameObject("ServiceRunner");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ServiceRunner>();
            }
            _pending.Add(new KeyValuePair<int, Action>(Time.frameCount + 1, action));
        }

        void Update()
        {
            var due = _pending.FindAll(p => p.Key <= Time.frameCount);
            _pending.RemoveAll(p => p.Key <= Time.frameCount);
            foreach (var p in due)
            {
                try
                {
                    p.Value();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
            {
                _pending.Clear();
                _instance = null;
            }
        }
    }
}
