// Stand-in for NGUI's UIGrid: lays its active children out in cells of cellWidth x cellHeight, on Reposition or when repositionNow is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
        Custom
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow;
    public Comparison<Transform> onCustomSort;

    readonly HashSet<Transform> _removed = new HashSet<Transform>();

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public List<Transform> GetChildList()
    {
        _removed.RemoveWhere(t => t == null || t.parent != transform);
        IEnumerable<Transform> children = transform.Cast<Transform>()
            .Where(t => t != null && !_removed.Contains(t) && (!hideInactive || t.gameObject.activeSelf));
        switch (sorting)
        {
            case Sorting.Alphabetic:
                children = children.OrderBy(t => t.name, StringComparer.Ordinal);
                break;
            case Sorting.Horizontal:
                children = children.OrderBy(t => t.localPosition.x);
                break;
            case Sorting.Vertical:
                children = children.OrderBy(t => -t.localPosition.y);
                break;
        }
        if (sorting == Sorting.Custom && onCustomSort != null)
        {
            children = children.OrderBy(t => t, Comparer<Transform>.Create(onCustomSort));
        }
        return children.ToList();
    }

    public bool RemoveChild(Transform t)
    {
        if (t == null || t.parent != transform)
        {
            return false;
        }
        _removed.Add(t);
        return true;
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0;
        int y = 0;
        int maxX = 0;
        int maxY = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            maxX = Math.Max(maxX, x);
            maxY = Math.Max(maxY, y);
            x++;
            if (maxPerLine > 0 && x >= maxPerLine)
            {
                x = 0;
                y++;
            }
        }
        if (pivot == UIWidget.Pivot.TopLeft || list.Count == 0)
        {
            return;
        }
        float spanX = (arrangement == Arrangement.Horizontal ? maxX : maxY) * cellWidth;
        float spanY = (arrangement == Arrangement.Horizontal ? maxY : maxX) * cellHeight;
        int p = (int)pivot;
        var shift = new Vector3(-spanX * (p % 3) * 0.5f, spanY * (p / 3) * 0.5f, 0f);
        foreach (Transform t in list)
        {
            t.localPosition += shift;
        }
    }
}
