// Stand-in for NGUI's UIBasicSprite: holds the sprite type and fill state.
using UnityEngine;

public class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced
    }

    [SerializeField]
    Type _type = Type.Simple;
    [SerializeField]
    float _fillAmount = 1f;
    [SerializeField]
    bool _invert;

    public Type type
    {
        get { return _type; }
        set { _type = value; }
    }

    public float fillAmount
    {
        get { return _fillAmount; }
        set { _fillAmount = Mathf.Clamp01(value); }
    }

    public bool invert
    {
        get { return _invert; }
        set { _invert = value; }
    }
}
