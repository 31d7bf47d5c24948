// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chained settings and control of a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t._ease = ease;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null)
            {
                // Applies even after the tween has started, whereas DOTween ignores SetLoops on a
                // started tween.
                t._loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                t.SetLoops(loops);
                t._loopType = loopType;
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null)
            {
                t._unscaled = isIndependentUpdate;
            }
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null && !t._started)
            {
                t._isRelative = true;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t._onComplete = action;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t._complete;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.Playing();
        }
    }
}
