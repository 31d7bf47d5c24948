// Stand-in for DOTween's Sequence: tweens placed on one timeline (Append, Join, Insert), looping by restart.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _children = new List<KeyValuePair<float, Tween>>();
        float _lastStart;

        internal Sequence() : base(null, 0f)
        {
            _ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Add(_duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Add(_lastStart, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            return Add(Math.Max(0f, atPosition), t);
        }

        Sequence Add(float start, Tween t)
        {
            if (t == null || t._parent != null || !t._active || t._started || ReferenceEquals(t, this))
            {
                return this;
            }
            t._parent = this;
            _lastStart = start;
            int index = _children.FindLastIndex(c => c.Key <= start) + 1;
            _children.Insert(index, new KeyValuePair<float, Tween>(start, t));
            _duration = Math.Max(_duration, start + t.NestedDuration);
            return this;
        }

        /// <summary>
        /// Ease is ignored here, while DOTween eases a Sequence's whole timeline.
        /// </summary>
        internal override void Apply(float local, int loop)
        {
            foreach (KeyValuePair<float, Tween> c in _children.ToArray())
            {
                if (!Alive)
                {
                    return;
                }
                if (local >= c.Key && !c.Value._complete)
                {
                    c.Value.Goto(local - c.Key);
                }
            }
        }

        internal override void EndLoop()
        {
            Apply(_duration, _loop);
            if (Alive)
            {
                RewindValues();
            }
        }

        internal override void RewindValues()
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                _children[i].Value.Rewind();
            }
        }
    }
}
