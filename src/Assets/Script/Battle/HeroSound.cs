/*
 * Plays the hero's sounds through SoundMgr. Walking uses one looping marker kept across calls,
 * while every other sound gets a fresh random marker per call.
 */
using UnityEngine;

public class HeroSound : MonoBehaviour
{
	public	AudioClip		_walk;
	SoundMarker				_walkMark;

	public	AudioClip		_kick;
	public	AudioClip		_death;
	public	AudioClip[]		_damaged;
	public	AudioClip		_heal;


	SoundMarker				_voiceMarker;

	public void OnWalkBegin()
	{
		if( null == _walkMark )
		{
			// Built once and set to loop, so that OnWalkBegin can resume it and OnWalkEnd can stop
			// it.
			_walkMark	= SoundMgr.RandomSoundMarker( new AudioClip[]{_walk} );
			_walkMark.GetComponent<AudioSource>().loop	= true;
		}

		SoundMgr.PlaySound( gameObject, _walkMark, false );
	}

	public void OnWalkEnd()
	{
		if( null != _walkMark && _walkMark.GetComponent<AudioSource>().isPlaying )
		{
			_walkMark.GetComponent<AudioSource>().Stop();
		}
	}

	public void OnKick()
	{
		var mark	= SoundMgr.RandomSoundMarker( new AudioClip[]{ _kick } );
		SoundMgr.PlaySound( gameObject, mark, true );
	}

	public void OnDeath()
	{
		var mark	= SoundMgr.RandomSoundMarker( new AudioClip[]{ _death } );
		SoundMgr.PlaySound( gameObject, mark, true );
	}

	public void OnDamaged()
	{
		var mark	= SoundMgr.RandomSoundMarker( _damaged );
		// The stored damage voice marker is passed by reference to SoundMgr before the new damage
		// sound plays.
		SoundMgr.StopSound( mark, gameObject, ref _voiceMarker );

		SoundMgr.PlaySound( gameObject, mark, true );
	}

	public void OnHealed()
	{
		var mark	= SoundMgr.RandomSoundMarker( new AudioClip[]{_heal} );
		SoundMgr.PlaySound( gameObject, mark, true );
	}
}
