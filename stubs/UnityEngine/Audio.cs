// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: holders of what is playing, with no sound.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField]
        int _samples = 44100;
        [SerializeField]
        int _channels = 1;
        [SerializeField]
        int _frequency = 44100;

        AudioClip()
        {
        }

        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
        }

        public int samples
        {
            get { return _samples; }
        }

        public int channels
        {
            get { return _channels; }
        }

        public int frequency
        {
            get { return _frequency; }
        }

        public bool LoadAudioData()
        {
            return true;
        }

        public bool UnloadAudioData()
        {
            return true;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip _clip;
        [SerializeField]
        float _volume = 1f;
        [SerializeField]
        float _pitch = 1f;
        [SerializeField]
        bool _loop;
        [SerializeField]
        bool _mute;
        [SerializeField]
        bool _playOnAwake = true;
        bool _playing;
        bool _paused;
        float _startTime;
        float _pausedAt;

        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public AudioClip lastOneShot { get; private set; }

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool mute
        {
            get { return _mute; }
            set { _mute = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused || _clip == null)
                {
                    return false;
                }
                if (!_loop && Elapsed() >= _clip.length)
                {
                    _playing = false;
                }
                return _playing;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying && !_paused)
                {
                    return 0f;
                }
                float t = _paused ? _pausedAt : Elapsed();
                return _clip != null && _clip.length > 0f ? t % _clip.length : 0f;
            }
            set { _startTime = Time.unscaledTime - value / (_pitch != 0f ? Mathf.Abs(_pitch) : 1f); }
        }

        float Elapsed()
        {
            return (Time.unscaledTime - _startTime) * Mathf.Abs(_pitch);
        }

        void OnEnable()
        {
            if (_playOnAwake && _clip != null)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            _playing = true;
            _paused = false;
            _startTime = Time.unscaledTime;
        }

        public void Play(ulong delay)
        {
            Play();
        }

        public void PlayDelayed(float delay)
        {
            Play();
            _startTime += delay;
        }

        public void PlayScheduled(double time)
        {
            Play();
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                _pausedAt = Elapsed();
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                _startTime = Time.unscaledTime - _pausedAt / (_pitch != 0f ? Mathf.Abs(_pitch) : 1f);
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            lastOneShot = clip;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
