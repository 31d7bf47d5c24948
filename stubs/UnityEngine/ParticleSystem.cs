// Stand-in for UnityEngine.ParticleSystem: play state and timing only, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField]
        float _duration = 5f;
        [SerializeField]
        bool _loop = true;
        [SerializeField]
        float _simulationSpeed = 1f;
        [SerializeField]
        float _startDelay;
        [SerializeField]
        float _startLifetime = 5f;
        bool _playing;
        bool _emitting;
        float _startTime;
        float _stopTime;

        public struct MainModule
        {
            readonly ParticleSystem _ps;

            internal MainModule(ParticleSystem ps)
            {
                _ps = ps;
            }

            public float duration
            {
                get { return _ps._duration; }
                // Any duration is stored here even while the system plays, where Unity refuses the
                // change with an error until the system has stopped.
                set { _ps._duration = value; }
            }

            public bool loop
            {
                get { return _ps._loop; }
                set { _ps._loop = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        float Elapsed()
        {
            return (Time.time - _startTime) * _simulationSpeed;
        }

        bool Emitting()
        {
            if (!_playing || !_emitting)
            {
                return false;
            }
            if (!_loop && Elapsed() >= _startDelay + _duration)
            {
                _emitting = false;
                _stopTime = _startTime + (_startDelay + _duration) / Mathf.Max(_simulationSpeed, 0.0001f);
            }
            return _emitting;
        }

        bool Alive()
        {
            if (!_playing)
            {
                return false;
            }
            if (Emitting())
            {
                return true;
            }
            // With no particles to track, playing ends a full _startLifetime of scaled time after
            // emission stops, where Unity ends it once the last real particle dies.
            if ((Time.time - _stopTime) * _simulationSpeed >= _startLifetime)
            {
                _playing = false;
            }
            return _playing;
        }

        public bool isPlaying
        {
            get { return Alive(); }
        }

        ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (!ps.isPlaying)
                {
                    ps._startTime = Time.time;
                }
                ps._playing = true;
                ps._emitting = true;
            }
        }
    }
}
