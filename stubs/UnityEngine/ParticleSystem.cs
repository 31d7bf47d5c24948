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
        bool _playOnAwake = true;
        [SerializeField]
        float _simulationSpeed = 1f;
        [SerializeField]
        float _startDelay;
        [SerializeField]
        float _startLifetime = 5f;
        bool _playing;
        bool _paused;
        bool _emitting;
        float _startTime;
        float _pausedAt;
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
                set { _ps._duration = value; }
            }

            public bool loop
            {
                get { return _ps._loop; }
                set { _ps._loop = value; }
            }

            public bool playOnAwake
            {
                get { return _ps._playOnAwake; }
                set { _ps._playOnAwake = value; }
            }

            public float simulationSpeed
            {
                get { return _ps._simulationSpeed; }
                set { _ps._simulationSpeed = value; }
            }

            public float startDelay
            {
                get { return _ps._startDelay; }
                set { _ps._startDelay = value; }
            }

            public float startLifetime
            {
                get { return _ps._startLifetime; }
                set { _ps._startLifetime = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public float duration
        {
            get { return _duration; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        public float startDelay
        {
            get { return _startDelay; }
            set { _startDelay = value; }
        }

        public float startLifetime
        {
            get { return _startLifetime; }
            set { _startLifetime = value; }
        }

        public float playbackSpeed
        {
            get { return _simulationSpeed; }
            set { _simulationSpeed = value; }
        }

        public int particleCount
        {
            get { return 0; }
        }

        float Elapsed()
        {
            return _paused ? _pausedAt : (Time.time - _startTime) * _simulationSpeed;
        }

        public float time
        {
            get { return _playing ? Elapsed() % Mathf.Max(_duration, 0.0001f) : 0f; }
            set { _startTime = Time.time - value / Mathf.Max(_simulationSpeed, 0.0001f); }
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
            if (Emitting() || _paused)
            {
                return true;
            }
            if ((Time.time - _stopTime) * _simulationSpeed >= _startLifetime)
            {
                _playing = false;
            }
            return _playing;
        }

        public bool isPlaying
        {
            get { return Alive() && !_paused; }
        }

        public bool isEmitting
        {
            get { return Emitting(); }
        }

        public bool isPaused
        {
            get { return _playing && _paused; }
        }

        public bool isStopped
        {
            get { return !Alive(); }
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
                if (ps._paused)
                {
                    ps._startTime = Time.time - ps._pausedAt / Mathf.Max(ps._simulationSpeed, 0.0001f);
                    ps._paused = false;
                }
                else if (!ps.isPlaying)
                {
                    ps._startTime = Time.time;
                }
                ps._playing = true;
                ps._emitting = true;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.Emitting())
                {
                    ps._emitting = false;
                    ps._stopTime = Time.time;
                }
                ps._paused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps._playing && !ps._paused)
                {
                    ps._pausedAt = ps.Elapsed();
                    ps._paused = true;
                }
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (!ps._emitting)
                {
                    ps._playing = false;
                }
            }
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps._playing = true;
                ps._emitting = true;
                ps._paused = false;
                ps._startTime = Time.time - t / Mathf.Max(ps._simulationSpeed, 0.0001f);
                ps.Pause(false);
            }
        }

        public void Emit(int count)
        {
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.Alive())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
