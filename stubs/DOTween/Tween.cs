// Stand-in for DOTween's Tween and Tweener: a position on a timeline with loops, ease and an OnComplete callback.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float _duration;
        internal int _loops = 1;
        internal LoopType _loopType = LoopType.Restart;
        internal Ease _ease = Ease.OutQuad;
        internal bool _unscaled;
        internal bool _isRelative;
        internal bool _active = true;
        internal bool _started;
        internal bool _complete;
        internal float _position;
        internal int _loop;
        internal readonly int _createdFrame;
        internal readonly object _target;
        internal Sequence _parent;
        internal TweenCallback _onComplete;

        internal Tween(object target, float duration)
        {
            _target = target;
            _duration = Math.Max(0f, duration);
            _createdFrame = Time.frameCount;
            TweenManager.Add(this);
        }

        internal int Loops
        {
            get { return _loops < 0 && _parent != null ? 1 : _loops; }
        }

        internal bool Alive
        {
            get { return _parent != null ? _parent.Alive : _active; }
        }

        internal float NestedDuration
        {
            get { return _duration * Math.Max(1, _loops); }
        }

        internal float FullDuration
        {
            get { return Loops < 0 ? float.PositiveInfinity : _duration * Loops; }
        }

        internal void Advance(float deltaTime)
        {
            Goto(_position + deltaTime);
            if (_complete)
            {
                _active = false;
            }
        }

        internal void Goto(float position)
        {
            if (_complete)
            {
                return;
            }
            if (!_started)
            {
                _started = true;
                Startup();
            }
            int loops = Loops;
            bool end = _duration <= 0f || (loops >= 0 && position >= _duration * loops);
            int loop;
            float local;
            if (end)
            {
                loop = Math.Max(loops, 1) - 1;
                local = _duration;
                position = _duration * Math.Max(loops, 1);
            }
            else
            {
                loop = (int)(position / _duration);
                local = position - loop * _duration;
            }
            while (_loop < loop && Alive)
            {
                EndLoop();
                _loop++;
            }
            _position = position;
            if (!Alive)
            {
                return;
            }
            Apply(local, loop);
            if (end && Alive)
            {
                _complete = true;
                Call(_onComplete);
            }
        }

        internal void Rewind()
        {
            if (!_started)
            {
                return;
            }
            _position = 0f;
            _loop = 0;
            _complete = false;
            RewindValues();
        }

        internal void DoKill(bool complete)
        {
            if (!_active || _parent != null)
            {
                return;
            }
            if (complete && Loops >= 0)
            {
                Goto(FullDuration);
            }
            _active = false;
        }

        internal bool Playing()
        {
            return _active && !_complete;
        }

        internal bool Matches(object targetOrId)
        {
            return ReferenceEquals(this, targetOrId) || ReferenceEquals(_target, targetOrId);
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        internal virtual void Startup()
        {
        }

        internal virtual void EndLoop()
        {
        }

        internal abstract void Apply(float local, int loop);

        internal abstract void RewindValues();
    }

    public sealed class Tweener : Tween
    {
        internal Action _startup;
        internal Action<float> _setter;

        internal Tweener(object target, float duration, Action startup, Action<float> setter) : base(target, duration)
        {
            _startup = startup;
            _setter = setter;
        }

        internal override void Startup()
        {
            _startup?.Invoke();
        }

        internal override void Apply(float local, int loop)
        {
            if (_setter == null)
            {
                return;
            }
            float ratio = _duration > 0f ? local / _duration : 1f;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                ratio = 1f - ratio;
            }
            _setter(EaseCurve.Evaluate(_ease, ratio));
        }

        internal override void RewindValues()
        {
            _setter?.Invoke(EaseCurve.Evaluate(_ease, 0f));
        }

        internal static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Vector(target, () => new Vector3(getter(), 0f, 0f), v => setter(v.x), new Vector3(endValue, 0f, 0f), duration);
        }

        internal static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero, to = endValue;
            Tweener t = new Tweener(target, duration, null, null);
            t._startup = () =>
            {
                from = getter();
                to = t._isRelative ? from + endValue : endValue;
            };
            t._setter = r => setter(from + (to - from) * r);
            return t;
        }

        internal static Tweener Euler(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero, change = Vector3.zero;
            Tweener t = new Tweener(target, duration, null, null);
            t._startup = () =>
            {
                from = getter();
                change = t._isRelative ? endValue : new Vector3(Wrap(endValue.x - from.x), Wrap(endValue.y - from.y), Wrap(endValue.z - from.z));
            };
            t._setter = r => setter(from + change * r);
            return t;
        }

        internal static Tweener Shake(object target, float duration, float strength, int vibrato, float randomness, Action capture, Action<Vector3> applyOffset)
        {
            Vector3[] points = new Vector3[0];
            Tweener t = new Tweener(target, duration, null, null);
            t._ease = Ease.Linear;
            t._startup = () =>
            {
                capture();
                points = ShakePoints(duration, strength, vibrato, randomness);
            };
            t._setter = r =>
            {
                int last = points.Length - 1;
                float p = Mathf.Clamp01(r) * last;
                int i = Math.Min((int)p, last - 1);
                applyOffset(points[i] + (points[i + 1] - points[i]) * (p - i));
            };
            return t;
        }

        static Vector3[] ShakePoints(float duration, float strength, int vibrato, float randomness)
        {
            int count = Math.Max(2, (int)Math.Round(vibrato * duration));
            var points = new Vector3[count + 1];
            Vector3 dir = RandomDirection();
            for (int i = 1; i < count; i++)
            {
                dir = (-dir + RandomDirection() * (randomness / 90f)).normalized;
                if (dir == Vector3.zero)
                {
                    dir = RandomDirection();
                }
                points[i] = dir * (strength * (1f - (float)i / count));
            }
            return points;
        }

        static readonly System.Random _random = new System.Random();

        static Vector3 RandomDirection()
        {
            Vector3 v = new Vector3((float)_random.NextDouble() * 2f - 1f, (float)_random.NextDouble() * 2f - 1f, (float)_random.NextDouble() * 2f - 1f);
            return v == Vector3.zero ? Vector3.up : v.normalized;
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }
            return angle;
        }
    }
}
