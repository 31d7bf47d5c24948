// Stand-in for NGUI's NGUITools: sound volume setting, adding an instantiated child, destroying.
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume { get; set; } = 1f;

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (parent == null)
        {
            return Object.Instantiate(prefab);
        }
        GameObject go = Object.Instantiate(prefab, parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static void Destroy(Object obj)
    {
        if (obj != null)
        {
            Object.Destroy(obj);
        }
    }
}
