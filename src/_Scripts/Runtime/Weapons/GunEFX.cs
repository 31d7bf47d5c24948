/*
 * Weapon-model effects: muzzle flash with a timed light, ejected shells, and one sound method per
 * action, each fetching a marker from the sound manager and playing it on this object. Awake finds
 * the MuzzlePos, ShellPos and GrabPos children, keeps GrabPos's rotation and switches the light
 * off. A DOTween delayed call turns the light off again after each flash.
 */
using DG.Tweening;
using UnityEngine;

public class GunEFX : MonoBehaviour
{
	public GameObject muzzleEffect;
	public GameObject shellObj;

	public GameObject muzzleLight;
	public float lightTime;
	Light cachedMuzzleLight;
	/// <summary>
	/// Pending delayed call that turns the light off; it is killed on disable, or when a new flash
	/// restarts it.
	/// </summary>
	Tween lightTween;

	public AudioClip audioFire;
	public AudioClip audioRemoveMag;
	public AudioClip audioInsertMag;
	public AudioClip audioCocking;
	public AudioClip audioBwBolt;
	public AudioClip audioFwBolt;
	public AudioClip audioInsertShell;
	public AudioClip audioTrigger;
	public AudioClip audioMount;

	Transform _trMuzzle;
	Transform _trShell;
	Transform _trGrab;

	[HideInInspector]
	public Quaternion grabRotation;

	public Transform trMuzzle
	{
		get
		{
			return _trMuzzle;
		}
	}

	public Transform trGrab
	{
		get
		{
			return _trGrab;
		}
	}

	void Awake()
	{
		_trMuzzle = transform.Find("MuzzlePos");
		_trShell = transform.Find("ShellPos");
		// GrabPos is read right away, so the model must have that child.
		_trGrab = transform.Find("GrabPos");

		grabRotation = _trGrab.transform.localRotation;

		if (null != muzzleLight)
		{
			cachedMuzzleLight = muzzleLight.GetComponent<Light>();
			cachedMuzzleLight.enabled = false;
		}
	}

	void OnDisable()
	{
		// Killing the pending call keeps OffLight from running while the object is disabled.
		if( null != lightTween && false == lightTween.IsComplete() )
			lightTween.Kill();
	}

	public void MakeSoundFire()
	{
		if( null != audioFire && null != gameObject )
		{
			// Looked up by clip name, while the other sounds pass the clip itself.
			var markerFire = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioFire.name);
			SoundMgr.PlaySound(gameObject, markerFire, true);
		}
	}

	public void MakeSoundRemoveMag()
	{
		if( null != audioRemoveMag && null != gameObject )
		{
			var markerRemoveMag = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioRemoveMag);
			SoundMgr.PlaySound(gameObject, markerRemoveMag, true);
		}
	}

	public void MakeSoundInsertMag()
	{
		if( null != audioInsertMag && null != gameObject )
		{
			var markerInsertMag = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioInsertMag);
			SoundMgr.PlaySound(gameObject, markerInsertMag, true);
		}
	}

	public void MakeSoundCocking()
	{
		if( null != audioCocking && null != gameObject )
		{
			// Uses FindSource, while the other sounds use FindSourceCopy.
			var markerCocking = Singleton<GameMgr>.Instance.soundMgr.FindSource(audioCocking);
			SoundMgr.PlaySound(gameObject, markerCocking, true);
		}
	}

	public void MakeSoundBwBolt()
	{
		if( null != audioBwBolt && null != gameObject )
		{
			var markerBwBolt = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioBwBolt);
			SoundMgr.PlaySound(gameObject, markerBwBolt, true);
		}
	}

	public void MakeSoundFwBolt()
	{
		if( null != audioFwBolt && null != gameObject )
		{
			var markerFwBolt = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioFwBolt);
			SoundMgr.PlaySound(gameObject, markerFwBolt, true);
		}
	}

	public void MakeSoundLoad()
	{
		if( null != audioInsertShell && null != gameObject )
		{
			var markerLoad = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioInsertShell);
			SoundMgr.PlaySound(gameObject, markerLoad, true);
		}
	}

	public void MakeEfxMuzzleLight( Quaternion quat )
	{
		if( null != muzzleEffect && null != _trMuzzle )
		{
			// The flash is taken from the pool at the muzzle with the caller's rotation.
			GameObject effect = Singleton<GameMgr>.Instance.reuseMgr.Use(muzzleEffect, _trMuzzle.transform.position, quat);
			GHelper.PlayByParticleSystem(effect, Singleton<GameMgr>.Instance.parentMgr.etcParent);
		}

		if (null != muzzleLight)
		{
			// Restarting the timer makes rapid shots extend the light: with lightTime 0.05, shots
			// at 0 and 0.03 turn it off at 0.08.
			if (null != lightTween && false == lightTween.IsComplete())
			{
				lightTween.Kill();
			}

			cachedMuzzleLight.enabled = true;
			lightTween = DOVirtual.DelayedCall(lightTime, OffLight);
		}
	}

	void OffLight()
	{
		if (null != gameObject)
			cachedMuzzleLight.enabled = false;
	}

	public void MakeShell()
	{
		if( null != shellObj )
		{
			var parent = Singleton<GameMgr>.Instance.parentMgr.etcParent;
			// Spawns at ShellPos with the gun's rotation under the shared parent; ShellPos must
			// exist whenever shellObj is set.
			var goShell = Singleton<GameMgr>.Instance.reuseMgr.Use(shellObj, _trShell.transform.position, transform.rotation);
			goShell.transform.SetParent(parent);

			var shellForce = goShell.GetComponent<ShellForce>();
			// Shells without ShellForce are only placed, not launched.
			if( null != shellForce )
				shellForce.Ready();
		}
	}

	public void MakeSoundTrigger()
	{
		if( null != audioTrigger && null != gameObject )
		{
			var markerTrigger = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioTrigger);
			SoundMgr.PlaySound(gameObject, markerTrigger, true);
		}
	}

	public void MakeSoundMount()
	{
		if( null != audioMount && null != gameObject )
		{
			var markerMount = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(audioMount);
			SoundMgr.PlaySound(gameObject, markerMount, true);
		}
	}
}
