// Stand-in for NGUI's UIScrollView: nothing scrolls; ResetPosition puts the view back where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    Vector3 _startPosition;
    bool _remembered;

    void Awake()
    {
        Remember();
    }

    void Remember()
    {
        if (!_remembered)
        {
            _remembered = true;
            _startPosition = transform.localPosition;
        }
    }

    public void ResetPosition()
    {
        Remember();
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null)
        {
            spring.enabled = false;
        }
        transform.localPosition = _startPosition;
    }

    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        return false;
    }
}
