// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject?.transform; }
        }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public bool CompareTag(string t)
        {
            return _gameObject.tag == t;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return _gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return transform.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return transform.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return transform.GetComponentInChildren(type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return transform.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(transform.GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            return transform.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>()
        {
            return transform.GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return transform.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            _gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            _gameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            _gameObject.SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            _gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            _gameObject.SendMessageUpwards(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            _gameObject.BroadcastMessage(methodName, parameter, options);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        internal bool _enabled = true;
        internal bool _awoken;
        internal bool _started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (_gameObject != null && _awoken && _gameObject.activeInHierarchy && !_destroyed)
                {
                    if (value)
                    {
                        Engine.Invoke(this, "OnEnable", null, false);
                        Engine.QueueStart(this);
                    }
                    else
                    {
                        Engine.Invoke(this, "OnDisable", null, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator e = Engine.CallEnumerator(this, methodName, value);
            if (e == null || _gameObject == null || !_gameObject.activeInHierarchy)
            {
                return null;
            }
            return Engine.StartRoutine(this, e, methodName);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopRoutines(this, r => r.root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopRoutines(this, r => r == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopRoutines(this, r => r.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopRoutines(this, r => true);
        }

        public void Invoke(string methodName, float time)
        {
            StartInvoke(methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            StartInvoke(methodName, time, repeatRate);
        }

        void StartInvoke(string methodName, float time, float repeatRate)
        {
            if (_gameObject != null && _gameObject.activeInHierarchy)
            {
                Engine.StartRoutine(this, InvokeRoutine(methodName, time, repeatRate), "__invoke:" + methodName);
            }
        }

        IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
        {
            if (time > 0f)
            {
                yield return new WaitForSeconds(time);
            }
            else
            {
                yield return null;
            }
            Engine.Invoke(this, methodName, null, false);
            while (repeatRate >= 0f)
            {
                yield return new WaitForSeconds(repeatRate);
                Engine.Invoke(this, methodName, null, false);
            }
        }

        public void CancelInvoke()
        {
            Engine.StopRoutines(this, r => r.methodName != null && r.methodName.StartsWith("__invoke:"));
        }

        public void CancelInvoke(string methodName)
        {
            Engine.StopRoutines(this, r => r.methodName == "__invoke:" + methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.HasRoutine(this, "__invoke:" + methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
