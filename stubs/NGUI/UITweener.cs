// Stand-in for NGUI's UITweener: plays a 0..1 factor over simulated time (delay, duration, style, ease method) and runs onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool _started;
    float _startTime;
    float _direction = 1f;
    float _factor;

    public float amountPerDelta
    {
        get { return _direction * (duration > 0f ? 1f / duration : 1000f); }
    }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!_started)
        {
            _started = true;
            _startTime = time + delay;
        }
        if (time < _startTime)
        {
            return;
        }
        _factor += amountPerDelta * delta;
        if (style == Style.Loop && (_factor > 1f || _factor < 0f))
        {
            _factor -= Mathf.Floor(_factor);
        }
        else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
        {
            float over = _factor > 1f ? _factor - 1f : -_factor;
            over -= Mathf.Floor(over);
            _factor = _factor > 1f ? 1f - over : over;
            _direction = -_direction;
        }
        if (style == Style.Once && (duration == 0f || _factor > 1f || _factor < 0f))
        {
            _factor = Mathf.Clamp01(_factor);
            Sample(_factor, true);
            enabled = false;
            UITweener previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onFinished);
            }
            finally
            {
                current = previous;
            }
            return;
        }
        Sample(_factor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = Mathf.Sin(0.5f * Mathf.PI * val);
                break;
            case Method.EaseInOut:
                val -= Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
                break;
            case Method.BounceIn:
                val = 1f - DG.Tweening.EaseCurve.Evaluate(DG.Tweening.Ease.OutBounce, 1f - val);
                break;
            case Method.BounceOut:
                val = DG.Tweening.EaseCurve.Evaluate(DG.Tweening.Ease.OutBounce, val);
                break;
        }
        // Passes the eased value straight on; NGUI's tweener also runs it through its
        // animationCurve field, which this stub lacks.
        OnUpdate(val, isFinished);
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void Play(bool forward)
    {
        _direction = forward ? 1f : -1f;
        // Only enables the component; NGUI's Play also restarts the delay when the tweener was
        // disabled and samples at once.
        enabled = true;
    }

    public void ResetToBeginning()
    {
        _started = false;
        _factor = _direction < 0f ? 1f : 0f;
        Sample(_factor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}
