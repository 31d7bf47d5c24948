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

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = Mathf.Clamp01(value); }
    }

    public virtual void MakePixelPerfect()
    {
    }
}
