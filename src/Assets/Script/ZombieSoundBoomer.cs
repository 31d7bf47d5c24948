/*
 * Adds an explosion sound, the single _exploded clip, to the zombie sound handlers.
 */
using UnityEngine;

public class ZombieSoundBoomer : ZombieSound {

	public AudioClip _exploded;

	public void OnExploded()
	{
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(new AudioClip[1]{_exploded});
		SoundMgr.PlaySound(this.gameObject, marker1, true);
	}
}
