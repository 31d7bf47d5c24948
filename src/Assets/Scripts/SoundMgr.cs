/*
 * Manages game audio built from the AudioSource children under this object. Ready indexes each
 * child source by its clip name, adds a SoundMarker to it and moves it under a new holder object
 * named after the clip. Other code then looks sounds up by clip. It plays one-shots through copies
 * that are reused while idle, or cloned when all copies are busy. One source at a time is the
 * looping background track, with DOTween volume fades. The static helpers apply the saved sound
 * flag and track which owner last played a marker.
 */
using UnityEngine;
using System.Collections.Generic;
using DG;
using DG.Tweening;

public class SoundMgr : MonoBehaviour
{
    SavedData _savedData;
    AudioSource _bgm;

    public Dictionary<string, SoundMarker> soundPack = new Dictionary<string, SoundMarker>();
    public List<GameObject> cloneSounds = new List<GameObject>();

    /// <summary>
    /// Returns the clip name of the current background track, or empty when none has been chosen.
    /// </summary>
    public string bgmName
    {
        get
        {
            if (null == _bgm)
            {
                return string.Empty;
            }

            return _bgm.clip.name;
        }
    }

    /// <summary>
    /// Must run before any lookup or playback. The search runs first, so the sources are indexed
    /// before the holder objects change the hierarchy.
    /// </summary>
    public void Ready(SavedData savedData)
    {
        _savedData = savedData;

        SearchRecursive(transform, soundPack);

        foreach (KeyValuePair<string, SoundMarker> marker in soundPack)
        {
            GameObject go = new GameObject(marker.Key);
            go.transform.SetParent(transform);

            // The holder gives each sound a parent, and FindSourceCopy uses the holder's children
            // as that sound's copies.
            marker.Value.transform.SetParent(go.transform);
        }
    }

    /// <summary>
    /// Depth-first: nested children are searched before the child itself is checked. A child with a
    /// source but no clip still gets a marker and has playOnAwake turned off, but it is not
    /// indexed. Two sources with the same clip name make Dictionary.Add throw.
    /// </summary>
    static private void SearchRecursive(Transform tr, Dictionary<string, SoundMarker> soundMarkers)
    {
        foreach (Transform child in tr)
        {
            SearchRecursive(child, soundMarkers);

            if (null == child.GetComponent<AudioSource>())
            {
                continue;
            }

            SoundMarker marker = child.gameObject.AddComponent<SoundMarker>();
            AudioSource source = child.gameObject.GetComponent<AudioSource>();
            source.playOnAwake = false;

            if (null == source.clip)
            {
                continue;
            }

            soundMarkers.Add(source.clip.name, marker);
        }
    }

    public SoundMarker FindSource(AudioClip audioClip)
    {
        if (null == audioClip)
        {
            return null;
        }

        return FindSource(audioClip.name);
    }

    public SoundMarker FindSource(string objectName)
    {
        if (soundPack.ContainsKey(objectName))
        {
            return soundPack[objectName];
        }

        return null;
    }

    public SoundMarker FindSourceCopy(AudioClip audioClip)
    {
        if (null == audioClip)
        {
            return null;
        }

        return FindSourceCopy(audioClip.name);
    }

    /// <summary>
    /// Returns the first idle copy under the sound's holder, which may be the original. If every
    /// copy is playing, it clones the original and renames the holder to show the copy count.
    /// Clones are tracked for ReleaseCloneSounds.
    /// </summary>
    public SoundMarker FindSourceCopy(string soundName)
    {
        if (soundPack.ContainsKey(soundName))
        {
            SoundMarker sm = soundPack[soundName];

            foreach (Transform child in sm.transform.parent)
            {
                if (false == child.GetComponent<AudioSource>().isPlaying)
                {
                    return child.GetComponent<SoundMarker>();
                }
            }

            GameObject go = GameObject.Instantiate(sm.gameObject, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(sm.transform.parent);
            sm.transform.parent.gameObject.name = GHelper.TryStringFormat("{0} : {1}", sm.name, sm.transform.parent.childCount);
            cloneSounds.Add(go);
            return go.GetComponent<SoundMarker>();
        }

        return null;
    }

    /// <summary>
    /// Destroys the clones only, so the original indexed sources remain usable.
    /// </summary>
    public void ReleaseCloneSounds()
    {
        foreach (GameObject go in cloneSounds)
        {
            go.SetActive(false);
            GameObject.Destroy(go);
        }
        cloneSounds.Clear();
    }

    /// <summary>
    /// Stops the indexed sources that are active and playing, except the background track. Clones
    /// are not in soundPack, so they are not stopped here.
    /// </summary>
    public void StopEFXSound()
    {
        foreach (KeyValuePair<string, SoundMarker> soundMarker in soundPack)
        {
            if (false == soundMarker.Value.gameObject.activeSelf)
            {
                continue;
            }

            if (false == soundMarker.Value.GetComponent<AudioSource>().isPlaying)
            {
                continue;
            }

            if (_bgm == soundMarker.Value.GetComponent<AudioSource>())
            {
                continue;
            }

            soundMarker.Value.GetComponent<AudioSource>().Stop();
        }
    }

    public void BGM(bool onoff)
    {
        if (null == _bgm)
        {
            return;
        }

        if (false == onoff)
        {
            _bgm.Stop();
        }
        else
        {
            _bgm.Play();
        }
    }

    /// <summary>
    /// Asking for the track that is already playing does nothing. An unknown name stops the current
    /// track but leaves it as _bgm.
    /// </summary>
    public void PlayBGM(string bgmName)
    {
        if (null != _bgm && _bgm.isPlaying)
        {
            if (soundPack.ContainsKey(bgmName) && _bgm == soundPack[bgmName].GetComponent<AudioSource>())
            {
                return;
            }

            _bgm.Stop();
        }

        if (soundPack.ContainsKey(bgmName))
        {
            _bgm = soundPack[bgmName].GetComponent<AudioSource>();
            if (false == _bgm.loop)
            {
                _bgm.loop = true;
            }
            _bgm.volume = 1f;

            // The track is set up even when background music is switched off in the save, so a
            // later BGM(true) can start it.
            if (_savedData.HasSavedStatus(SavedFlags.eSavedFlagBGM))
            {
                _bgm.Play();
            }
        }
    }

    public void FadeOutBGM(float fadeTime)
    {
        if (null != _bgm)
        {
            // Any running tween on the source is killed first, so a new fade does not compete with
            // an earlier one.
            if (DOTween.IsTweening(_bgm))
            {
                _bgm.DOKill();
            }

            _bgm.DOFade(0f, fadeTime);
        }
    }

    public void FadeInBGM(float fadeTime)
    {
        if (null != _bgm)
        {
            if (DOTween.IsTweening(_bgm))
            {
                _bgm.DOKill();
            }

            _bgm.volume = 0f;
            _bgm.DOFade(1f, fadeTime);
        }
    }

    /// <summary>
    /// Picks one clip by random index and returns a free copy of it. The result is null for a null
    /// or empty argument, a null clip, or a clip that is not indexed.
    /// </summary>
    static public SoundMarker RandomSoundMarker(params AudioClip[] audioClip)
    {
        if (null != audioClip &&
            0 < audioClip.Length)
        {
            int rand = MT19937.Range(0, audioClip.Length);

            if (null == audioClip[rand])
            {
                return null;
            }

            return Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioClip[rand]);
        }

        return null;
    }

    /// <summary>
    /// Restarts the marker's source, optionally moving it to the owner's position, and records the
    /// owner's instance ID on the marker. It does nothing if no sound manager exists, sound is off
    /// in the save, or either argument is null.
    /// </summary>
    static public void PlaySound(GameObject goOwner, SoundMarker soundMarker, bool reposition = true)
    {
        if (null == Singleton<GameMgr>.Instance.soundMgr)
        {
            // Logic test를 위해 필요
            return;
        }

        if (false == Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagSound))
        {
            return;
        }

        if (null == soundMarker || null == goOwner)
        {
            return;
        }

        AudioSource source = soundMarker.GetComponent<AudioSource>();

        if (source.isPlaying)
        {
            source.Stop();
        }

        if (reposition)
        {
            source.transform.position = goOwner.transform.position;
        }
        source.Play();

        soundMarker.SetOwner(goOwner.GetInstanceID());
    }

    /// <summary>
    /// The caller keeps its last marker in outMarker. That marker is stopped only if it still
    /// belongs to goOwner, then outMarker is replaced by soundMarker. A null soundMarker leaves
    /// both unchanged.
    /// </summary>
    static public void StopSound(SoundMarker soundMarker, GameObject goOwner, ref SoundMarker outMarker)
    {
        if (null == soundMarker)
        {
            return;
        }

        if (null != outMarker &&
            outMarker.IsMine(goOwner))
        {
            outMarker.GetComponent<AudioSource>().Stop();
        }

        outMarker = soundMarker;
    }
}
