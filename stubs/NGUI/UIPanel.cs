// Stand-in for NGUI's UIPanel: holds the alpha and depth of the widgets under it.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField]
    float _alpha = 1f;
    [SerializeField]
    int _depth;

    public override float alpha
    {
        get { return _alpha; }
        set { _alpha = Mathf.Clamp01(value); }
    }
}
