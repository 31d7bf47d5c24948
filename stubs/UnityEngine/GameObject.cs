// Stand-in for UnityEngine.GameObject: components, activation and the messages it sends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroy;
        Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Engine.creatingAssets > 0)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _isAsset = asset;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!asset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        /// <summary>
        /// Any string is accepted as a tag and layer takes any int, where Unity throws for a tag
        /// missing from the project's tag list and reports an error for a layer outside 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || _isAsset || !_activeSelf)
                {
                    return false;
                }
                Transform p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            if (value)
            {
                _activeSelf = true;
                if (activeInHierarchy)
                {
                    Engine.Activate(this);
                }
            }
            else
            {
                if (activeInHierarchy)
                {
                    Engine.Deactivate(this);
                }
                _activeSelf = false;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return _transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (!_isAsset && activeInHierarchy)
            {
                Engine.AwakeAndEnable(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return _transform.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _transform.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _transform.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour && !c._destroyed)
                {
                    received |= Engine.Invoke(c, methodName, value, true);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored: each object in the active hierarchy is sent the
            // message with DontRequireReceiver, so no error is logged when nothing receives it,
            // where Unity logs one under RequireReceiver.
            foreach (Transform t in _transform.GetComponentsInChildren<Transform>(false))
            {
                t.gameObject.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
                {
                    string rest = path.Length > first.Length ? path.Substring(first.Length + 1) : "";
                    Transform t = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
