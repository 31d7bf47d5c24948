/*
 * Slides a menu between its starting local position and a spot downOffsetY lower, using a DOTween
 * on local Y. Calls that ask for the state the menu is already in are ignored, and a new slide
 * kills the running one.
 */
using UnityEngine;
using DG.Tweening;

public class UIBottomMenu : MonoBehaviour
{
    public float downOffsetY = -200f;
    public float duration = 0.3f;

    Vector3 _upPosition;
    bool _isDown;
    Tween _tween;

    void Awake()
    {
        // The position at Awake becomes the "up" rest spot for every later slide.
        _upPosition = transform.localPosition;
    }

    public void MenuUp()
    {
        Slide(false);
    }

    public void MenuDown()
    {
        Slide(true);
    }

    void Slide(bool isDown)
    {
        if (_isDown == isDown)
        {
            return;
        }
        _isDown = isDown;

        if (null != _tween)
        {
            _tween.Kill();
        }

        // With the defaults, down targets up.y − 200 over 0.3 s. The tween starts from the current
        // Y, so a reversal mid-slide starts from where it stopped.
        float toY = isDown ? _upPosition.y + downOffsetY : _upPosition.y;
        _tween = DOTween.To(
            delegate(float y)
            {
                transform.localPosition = new Vector3(_upPosition.x, y, _upPosition.z);
            },
            transform.localPosition.y, toY,
            duration
        ).SetEase(isDown ? Ease.InCubic : Ease.OutCubic);
    }
}
