// Stand-in for UnityEngine.AssetBundle: a bundle is a folder under src/Assets/Resources whose assets load through Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
        static readonly string[] Extensions = { ".prefab", ".asset", ".mat", ".controller", ".wav", ".ogg", ".mp3", ".png", ".json", ".txt", ".bytes", ".xml" };
        string _folder;

        AssetBundle()
        {
        }

        /// <summary>
        /// crc and offset are ignored, and path names a folder rather than an archive; Unity checks
        /// a nonzero CRC and reads the archive from offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            string folder = ResolveFolder(path);
            if (folder == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            lock (_loaded)
            {
                if (_loaded.Any(b => b._folder == folder))
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                var bundle = new AssetBundle { _folder = folder, name = Path.GetFileName(folder) };
                _loaded.Add(bundle);
                return bundle;
            }
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return LoadFromFileAsync(path, 0u, 0ul);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            // Loads at once, so the request is already done when returned; Unity loads in the
            // background.
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path, crc, offset), isDone = true, progress = 1f };
        }

        static string ResolveFolder(string path)
        {
            string root = Resources.root;
            if (root == null || string.IsNullOrEmpty(path))
            {
                return null;
            }
            string normal = path.Replace('\\', '/');
            string rootNormal = root.Replace('\\', '/').TrimEnd('/') + "/";
            if (normal.StartsWith(rootNormal, StringComparison.Ordinal))
            {
                normal = normal.Substring(rootNormal.Length);
            }
            string[] parts = normal.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                string candidate = string.Join("/", parts.Skip(i));
                if (Directory.Exists(Path.Combine(root, candidate)))
                {
                    return candidate;
                }
            }
            return null;
        }

        static string StripExtension(string name)
        {
            string ext = Path.GetExtension(name);
            return Extensions.Contains(ext.ToLowerInvariant()) ? name.Substring(0, name.Length - ext.Length) : name;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (_folder == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            string asset = StripExtension(name.Replace('\\', '/'));
            Object found = Resources.Load(_folder + "/" + asset, type);
            if (found == null && asset.Contains("/"))
            {
                found = Resources.Load(_folder + "/" + asset.Substring(asset.LastIndexOf('/') + 1), type);
            }
            return found;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return new AssetBundleRequest { asset = asset, isDone = true, progress = 1f };
        }

        /// <summary>
        /// unloadAllLoadedObjects is ignored; in Unity, true also destroys the assets already
        /// loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (_loaded)
            {
                _loaded.Remove(this);
            }
            _folder = null;
            Engine.DestroyNow(this);
        }
    }
}
