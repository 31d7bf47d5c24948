// Stand-in for NGUI's UIWidget: holds color, alpha and size (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight
    }

    [SerializeField]
    Color _color = Color.white;
    [SerializeField]
    int _width = 100;
    [SerializeField]
    int _height = 100;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public override float alpha
    {
        get { return _color.a; }
        set { _color.a = Mathf.Clamp01(value); }
    }

    public int width
    {
        get { return _width; }
        set { _width = value; }
    }

    public int height
    {
        get { return _height; }
        set { _height = value; }
    }

    public virtual void MakePixelPerfect()
    {
    }
}
