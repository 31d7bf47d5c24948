// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Component passes lookups and messages to its GameObject or transform. Behaviour's enabled
    /// setter runs OnEnable or OnDisable at once and queues Start, but only after Awake and only on
    /// an active object that is not destroyed. MonoBehaviour hands coroutines to Engine, refuses an
    /// inactive object with a logged error and null, and stops coroutines by owner.
    /// </summary>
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

        public bool CompareTag(string t)
        {
            return _gameObject.tag == t;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return transform.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return transform.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return transform.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return transform.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value)
        {
            _gameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            _gameObject.SendMessage(methodName, value, options);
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
            return Engine.StartRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopRoutines(this, r => r == routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopRoutines(this, r => true);
        }
    }
}
