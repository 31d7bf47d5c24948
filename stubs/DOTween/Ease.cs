// Stand-in for DOTween's Ease and its easing curves (the standard Penner formulas).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Only a subset of DOTween's values, without Unset and in other positions, so their numbers
    /// differ from DOTween's.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        OutQuart,
        InOutQuart,
        InExpo,
        OutExpo,
        InCirc,
        OutCirc,
        InBack,
        OutBack,
        OutBounce
    }

    internal static class EaseCurve
    {
        /// <summary>
        /// Fixed here, whereas DOTween takes the overshoot per tween and uses this as its default.
        /// </summary>
        const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            t = t < 0f ? 0f : t > 1f ? 1f : t;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return u * u * u + 1f;
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f + 4f * u * u * u;
                case Ease.OutQuart:
                    return 1f - u * u * u * u;
                case Ease.InOutQuart:
                    return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * u * u * u * u;
                case Ease.InExpo:
                    return t == 0f ? 0f : (float)Math.Pow(2.0, 10.0 * u);
                case Ease.OutExpo:
                    return t == 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - u * u);
                case Ease.InBack:
                    return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                    return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                case Ease.OutBounce:
                    return Bounce(t);
                default:
                    return t;
            }
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
