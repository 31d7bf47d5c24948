// Stand-in for DOTween's entry points (DOTween, DOVirtual), its delegates and LoopType.
using System.Linq;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Tweener.Float(null, () => startValue, v => setter(v), endValue, duration);
        }

        public static bool IsTweening(object targetOrId)
        {
            // Counts only playing tweens here; DOTween's IsTweening by default also returns true
            // for an active tween that is paused.
            return TweenManager.Find(targetOrId).Any(t => t.Playing());
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            Tween[] found = TweenManager.Find(targetOrId).ToArray();
            foreach (Tween t in found)
            {
                t.DoKill(complete);
            }
            return found.Length;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tweener t = new Tweener(null, delay, null, null);
            t._onComplete = callback;
            t._unscaled = ignoreTimeScale;
            return t;
        }
    }
}
