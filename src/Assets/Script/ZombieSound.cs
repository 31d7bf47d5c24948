/*
 * Plays a zombie's sound effects and voice lines through SoundMgr. Each handler picks a random
 * clip from its array with RandomSoundMarker and plays it on this object. Voice handlers for being
 * damaged, the beginning line and the attack voice first call StopSound with _voiceMarker passed
 * by ref, which links them to one tracked voice. OnBeginning fires at most once until Ready clears
 * its flag. The handlers are virtual so subclasses can override them.
 */
using UnityEngine;

public class ZombieSound : MonoBehaviour {
	public AudioClip[] _beShot;
	public AudioClip[] _efxDeath;
	public AudioClip[] _blood;
	public AudioClip[] _beDamaged;
	private bool _isBeginning = false;
	[Range(0, 100)]
	public int _beginningPercent = 100;
	public AudioClip[] _beginning;
	public AudioClip[] _attacked;
	public AudioClip[] _attackedVo;
	public AudioClip[] _attackedHit;

	public AudioClip _boomerExplodeDamage;
	public AudioClip _kickBeHit;

	private SoundMarker _voiceMarker;

	public void Ready(){
		_isBeginning = false;
	}

	public virtual void OnBeShot()
	{
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(_beShot);
		SoundMgr.PlaySound(this.gameObject, marker1, true);
	}

	public virtual void OnBeDamaged()
	{
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(_beDamaged);
		SoundMgr.StopSound(marker1, this.gameObject, ref _voiceMarker);
		SoundMgr.PlaySound(this.gameObject, marker1, true);
	}

	public virtual void OnDamagedBoomerExplode()
	{
		// The single clip is wrapped in an array so the random picker can be reused.
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(new AudioClip[1]{_boomerExplodeDamage});
		SoundMgr.PlaySound(this.gameObject, marker1, true);
	}

	public virtual void OnBodyFail()
	{
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(_efxDeath);
		SoundMgr.PlaySound(this.gameObject, marker1, true);
	}

	public virtual void OnDied()
	{
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(_blood);
		SoundMgr.PlaySound(this.gameObject, marker1, true);
	}

	public virtual void OnBeginning()
	{
		if( ! _isBeginning ){
			_isBeginning = true;

			// _beginningPercent is a chance in percent. At 30, the clip plays only when the draw
			// is below 30. The flag is set even when the roll fails, so there is no retry.
			if( _beginningPercent > MT19937.Range(0, 100)){
				SoundMarker marker1 = SoundMgr.RandomSoundMarker(_beginning);
				SoundMgr.StopSound(marker1, this.gameObject, ref _voiceMarker);
				SoundMgr.PlaySound(this.gameObject, marker1, true);
			}
		}
	}

	public virtual void OnAttacked()
	{
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(_attacked);
		SoundMgr.PlaySound(this.gameObject, marker1, true);

		SoundMarker marker2 = SoundMgr.RandomSoundMarker(_attackedVo);
		SoundMgr.StopSound(marker2, this.gameObject, ref _voiceMarker);
		SoundMgr.PlaySound(this.gameObject, marker2, true);
	}

	public virtual void OnAttackedHit()
	{
		SoundMarker marker = SoundMgr.RandomSoundMarker(_attackedHit);
		SoundMgr.PlaySound(this.gameObject, marker, true);
	}

	public virtual void OnKickBeHit()
	{
		SoundMarker marker1 = SoundMgr.RandomSoundMarker(new AudioClip[1]{_kickBeHit});
		SoundMgr.PlaySound(this.gameObject, marker1, true);
	}
}
