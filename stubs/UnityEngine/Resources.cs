// Stand-in for UnityEngine.Resources: reads what the game loads from src/Assets/Resources (views, texts, animator controllers as .controller.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static string _root;
        static readonly string[] TextExtensions = { ".bytes", ".txt", ".xml", ".json", ".csv" };
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        public static string root
        {
            get
            {
                if (_root == null)
                {
                    _root = Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory());
                }
                return _root;
            }
            set { _root = value; }
        }

        static string FindRoot(string from)
        {
            for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "src", "Assets", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (root == null)
            {
                return null;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab != null)
                {
                    return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
                }
            }
            if (type == typeof(RuntimeAnimatorController))
            {
                string controller = Path.Combine(root, path + ".controller.json");
                return File.Exists(controller) ? PrefabReader.ReadAsset(controller, type) : null;
            }
            if (!(type == typeof(Object) || type == typeof(TextAsset)))
            {
                return null;
            }
            string file = TextExtensions.Select(e => Path.Combine(root, path + e)).FirstOrDefault(File.Exists);
            if (file == null)
            {
                return null;
            }
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }

        static GameObject LoadPrefab(string path)
        {
            if (!_prefabs.TryGetValue(path, out GameObject prefab))
            {
                string file = Path.Combine(root, path + ".prefab.json");
                prefab = File.Exists(file) ? PrefabReader.Read(file) : null;
                _prefabs[path] = prefab;
            }
            return prefab;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Loads at once and returns a request that is already done, whereas Unity loads in the
            // background and completes the request on a later frame.
            return new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1f };
        }
    }
}
