// Stand-in for NGUI's UIProgressBar: holds its value between 0 and 1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField]
    float _value = 1f;

    /// <summary>
    /// Setting value fires no onChange, unlike NGUI.
    /// </summary>
    public float value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}
