using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public float updateInterval = 0.5f;
    public float fps { get; private set; }

    int _frames;
    float _elapsed;

    void Update()
    {
        ++_frames;
        _elapsed += Time.unscaledDeltaTime;
        if (updateInterval <= _elapsed)
        {
            fps = _frames / _elapsed;
            _frames = 0;
            _elapsed = 0f;
        }
    }
}
