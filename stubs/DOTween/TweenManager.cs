// Stand-in for DOTween's hidden [DOTween] object: one MonoBehaviour that advances every running tween each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenManager : MonoBehaviour
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static TweenManager _instance;

        internal static void Add(Tween t)
        {
            if (!_instance)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenManager>();
            }
            _tweens.Add(t);
        }

        internal static IEnumerable<Tween> Find(object targetOrId)
        {
            if (targetOrId == null)
            {
                return Enumerable.Empty<Tween>();
            }
            return _tweens.Where(t => t._active && t._parent == null && t.Matches(targetOrId)).ToArray();
        }

        void Update()
        {
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t._active || t._parent != null || t._createdFrame == Time.frameCount)
                {
                    continue;
                }
                if (t._target is UnityEngine.Object o && !o)
                {
                    t._active = false;
                    continue;
                }
                try
                {
                    t.Advance(t._unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    t._active = false;
                }
            }
            _tweens.RemoveAll(t => !t._active || t._parent != null);
        }

        void OnDestroy()
        {
            if (!ReferenceEquals(_instance, this))
            {
                return;
            }
            foreach (Tween t in _tweens)
            {
                t._active = false;
            }
            _tweens.Clear();
            _instance = null;
        }
    }
}
