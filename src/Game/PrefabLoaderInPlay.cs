/*
 * Prefab cache for play. Ready preloads a fixed pair of prefabs plus each drop-item and projectile
 * prefab path from the item data, loading them from Resources one at a time. LoadPrefab pulls a
 * named prefab from a StreamingAssets asset bundle into the same cache. GetPrefab reads the cache
 * and returns null for anything not loaded yet, which callers use to decide whether to load.
 * Bundles stay open until this object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PrefabLoaderInPlay : MonoBehaviour
{
    Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
    Dictionary<string, AssetBundleCreateRequest> _bundles = new Dictionary<string, AssetBundleCreateRequest>();

    public IEnumerator Ready()
    {
        // Paths are deduplicated as they are added, so items that share a prefab load it once.
        List<string> prefabPaths = new List<string>();
        prefabPaths.Add("Prefabs/Environment/CameraMgr");
        prefabPaths.Add("Prefabs/Props/PropItemMoney");

        Singleton<GameMgr>.Instance.dataMgr.ForEachItemPack((ItemData itemData) =>
        {
            DropItem dropItem = itemData as DropItem;
            if (null != dropItem && !prefabPaths.Contains(dropItem.prefabPath))
            {
                prefabPaths.Add(dropItem.prefabPath);
            }

            WeaponRangeData weaponData = itemData as WeaponRangeData;
            if (null != weaponData && !prefabPaths.Contains(weaponData.prefabPathProjectile))
            {
                prefabPaths.Add(weaponData.prefabPathProjectile);
            }
        });

        // A failed load is skipped silently; GetPrefab later returns null for that path.
        for (int i = 0; i < prefabPaths.Count; ++i)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>(prefabPaths[i]);
            yield return request;

            GameObject prefab = request.asset as GameObject;
            if (null != prefab)
            {
                _prefabs[prefabPaths[i]] = prefab;
            }
        }
    }

    public GameObject GetPrefab(string path)
    {
        GameObject prefab = null;
        _prefabs.TryGetValue(path, out prefab);
        return prefab;
    }

    public IEnumerator LoadPrefab(string bundlePath, string prefabName)
    {
        AssetBundleCreateRequest bundleRequest = null;
        // The bundle request is cached per path, so later or overlapping calls wait on the same
        // load instead of opening the bundle again.
        if (!_bundles.TryGetValue(bundlePath, out bundleRequest))
        {
            bundleRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, bundlePath));
            _bundles.Add(bundlePath, bundleRequest);
        }
        yield return bundleRequest;

        AssetBundle bundle = bundleRequest.assetBundle;
        if (null == bundle)
        {
            // A failed bundle request stays cached, so later calls for that path also end here.
            yield break;
        }

        AssetBundleRequest assetRequest = bundle.LoadAssetAsync<GameObject>(prefabName);
        yield return assetRequest;

        GameObject prefab = assetRequest.asset as GameObject;
        if (null != prefab)
        {
            // Stored under the prefab name, so GetPrefab must be called with that same string.
            _prefabs[prefabName] = prefab;
        }
    }

    void OnDestroy()
    {
        foreach (AssetBundleCreateRequest bundleRequest in _bundles.Values)
        {
            if (null != bundleRequest.assetBundle)
            {
                // Unload(false) frees the bundle but keeps the prefabs already loaded from it.
                bundleRequest.assetBundle.Unload(false);
            }
        }
        _bundles.Clear();
    }
}
