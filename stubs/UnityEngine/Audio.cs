// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: holders of what is playing, with no sound.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField]
        int _samples = 44100;
        [SerializeField]
        int _frequency = 44100;

        AudioClip()
        {
        }

        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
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
        bool _playOnAwake = true;
        bool _playing;
        float _startTime;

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

        public bool isPlaying
        {
            get
            {
                if (!_playing || _clip == null)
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
            _startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
