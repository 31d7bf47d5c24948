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

    public Type type = Type.Simple;
    [SerializeField]
    float _fillAmount = 1f;
    public bool invert;

    public float fillAmount
    {
        get { return _fillAmount; }
        set { _fillAmount = Mathf.Clamp01(value); }
    }

}
