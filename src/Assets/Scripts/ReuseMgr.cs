/*
 * Pools GameObject instances so spawned objects can be reused instead of destroyed. PrefabCache is
 * a last-in, first-out pool for one prefab, kept under its own container object. ReuseMgr maps
 * each prefab to its pool and each active instance to the pool it came from. Use takes an instance
 * from a pool and activates it, Disuse deactivates it and returns it, and Clear returns all active
 * instances and then destroys every pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrefabCache
{
    GameObject _goParent;
    GameObject _prefab;

    List<GameObject> _objects;

    public PrefabCache()
    {
    }

    /// <summary>
    /// Must run before Push or Pop. It creates the container object that holds idle instances under
    /// thatParent.
    /// </summary>
    public void Initialize(Transform thatParent, GameObject thatPrefab)
    {
        _goParent = new GameObject(GHelper.TryStringFormat("cached:{0}", thatPrefab.name));
        _goParent.transform.SetParent(thatParent);
        _prefab = thatPrefab;
        _objects = new List<GameObject>();
    }

    public void Push(GameObject go)
    {
        go.transform.SetParent(_goParent.transform);
        _objects.Add(go);
    }

    /// <summary>
    /// Reuses the most recently pushed instance, or instantiates a new one named with the prefab
    /// name and instance ID when the pool is empty. A reused object keeps the container as its
    /// parent.
    /// </summary>
    public GameObject Pop()
    {
        if (0 < _objects.Count)
        {
            int lastIndex = _objects.Count - 1;
            GameObject popup = _objects[lastIndex];
            _objects.RemoveAt(lastIndex);
            return popup;
        }

        GameObject go = GameObject.Instantiate(_prefab);
        go.name = GHelper.TryStringFormat("{0}_{1}", _prefab.name, go.GetInstanceID());
        return go;
    }

    /// <summary>
    /// Destroys idle instances and the container. Instances handed out by Pop are not in the list
    /// and are not destroyed.
    /// </summary>
    public void Clear()
    {
        foreach (GameObject go in _objects)
        {
            GameObject.Destroy(go);
        }
        _objects.Clear();

        if (null != _goParent)
        {
            GameObject.Destroy(_goParent);
        }
    }
}

public class ReuseMgr : MonoBehaviour
{
    /// <summary>
    /// Prefab to its pool. Prefab objects are used as dictionary keys, so pools are shared by every
    /// caller that passes the same prefab.
    /// </summary>
    public Dictionary<GameObject, PrefabCache> _prefabCached = new Dictionary<GameObject, PrefabCache>();
    /// <summary>
    /// Active instance to its owning pool. An entry exists only between Use and Disuse.
    /// </summary>
    public Dictionary<GameObject, PrefabCache> _cachedObjects = new Dictionary<GameObject, PrefabCache>();
    public List<GameObject> _queue = new List<GameObject>();

    public ReuseMgr()
    {
    }

    public void Clear()
    {
        if (null != _cachedObjects &&
            0 < _cachedObjects.Count)
        {
            // The keys are copied first because Disuse removes entries from _cachedObjects, which
            // would break enumeration of the live key collection.
            List<GameObject> moveRemains = new List<GameObject>(_cachedObjects.Keys);

            foreach (GameObject go in moveRemains)
            {
                Disuse(go);
            }
        }

        foreach (KeyValuePair<GameObject, PrefabCache> pCache in _prefabCached)
        {
            pCache.Value.Clear();
        }
        _prefabCached.Clear();
    }

    public void OnEnable()
    {
    }

    public GameObject Use(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (null == prefab)
        {
            return null;
        }

        PrefabCache pCache = null;
        if (!_prefabCached.TryGetValue(prefab, out pCache))
        {
            pCache = new PrefabCache();
            pCache.Initialize(transform, prefab);
            _prefabCached.Add(prefab, pCache);
        }

        GameObject go = pCache.Pop();
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);
        // Dictionary.Add throws if this instance is already registered as in use.
        _cachedObjects.Add(go, pCache);

        return go;
    }

    /// <summary>
    /// Objects that did not come from Use are destroyed instead of pooled.
    /// </summary>
    public void Disuse(GameObject go)
    {
        go.SetActive(false);

        PrefabCache pCache = null;
        if (!_cachedObjects.TryGetValue(go, out pCache))
        {
            GameObject.Destroy(go);
            return;
        }

        pCache.Push(go);
        _cachedObjects.Remove(go);
    }
}
