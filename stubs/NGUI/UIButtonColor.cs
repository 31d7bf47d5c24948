// Stand-in for NGUI's UIButtonColor: the base of buttons, which only knows whether it takes input.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }
}
