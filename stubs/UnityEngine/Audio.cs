// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: holders of what is playing, with no sound.
namespace UnityEngine
{
    /// <summary>
    /// No sound is made: unless loop is set, isPlaying turns false once the unscaled time since
    /// Play, times the absolute pitch, reaches the clip length. That length is samples over
    /// frequency, one second by default.
    /// </summary>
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
        public AudioClip clip;
        [SerializeField]
        float _volume = 1f;
        [SerializeField]
        float _pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool _playing;
        float _startTime;

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null)
                {
                    return false;
                }
                if (!loop && Elapsed() >= clip.length)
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
            if (playOnAwake && clip != null)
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
            if (clip == null)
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
