// Stand-in for NGUI's UIRect: the common base of widgets and panels, which both carry an alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}
