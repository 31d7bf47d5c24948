// Stand-in for DOTween's shortcut extensions on AudioSource (the audio module).
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }
    }
}
