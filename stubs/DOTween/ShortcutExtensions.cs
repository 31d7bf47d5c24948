// Stand-in for DOTween's shortcut extensions on Transform, Rigidbody and Component.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Takes no snapping flag, unlike DOTween's DOMoveY, which has an optional one.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Tweener.Vector(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Euler(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        /// <summary>
        /// DOTween also offers optional snapping and fadeOut flags here; this stub has neither and
        /// always shrinks the shake toward zero.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Vector3 start = Vector3.zero;
            return Tweener.Shake(target, duration, strength, vibrato, randomness, () => start = target.position, o => target.position = start + o);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Quaternion start = Quaternion.identity;
            return Tweener.Shake(target, duration, strength, vibrato, randomness, () => start = target.localRotation, o => target.localRotation = start * Quaternion.Euler(o));
        }

        public static Tweener DOMoveX(this Rigidbody target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.position.x, v => target.MovePosition(new Vector3(v, target.position.y, target.position.z)), endValue, duration);
        }

        public static Tweener DOMoveZ(this Rigidbody target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.position.z, v => target.MovePosition(new Vector3(target.position.x, target.position.y, v)), endValue, duration);
        }

        public static Tweener DORotate(this Rigidbody target, Vector3 endValue, float duration)
        {
            return Tweener.Euler(target, () => target.rotation.eulerAngles, v => target.MoveRotation(Quaternion.Euler(v)), endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
