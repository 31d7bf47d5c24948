/*
 * Pooled projectile struck by melee. Ready clears its physics and sets step 0, and TryThrowByMelee
 * launches it and sets step 1. In step 1, a terrain or living-monster contact moves it to step 2
 * and turns the splash collider on. A coroutine then returns it to the pool within three frames.
 */
using UnityEngine;
using System.Collections;

public class BoomerHead : MonoBehaviour
{
	public GameObject goColliderSplash;

	// NOTE: ready in awake()
	public Rigidbody _r;
	int _attackStep = 0;
	Vector3 _beHitPosition = Vector3.zero;

	public float splashDamageRate = 0.35f;
	public float knockBack = 3.0f;
	public float ragdollForce = -1.0f;

	/// <summary>
	/// Only stored here, for code that reads it.
	/// </summary>
	public int boomerHealthAmt { get; private set; }

	public void Awake()
	{
		// NOTE : in awake()
		// because, ready function every wait
		// so, need other place.

		_r = GetComponent<Rigidbody>();
	}

	public void Ready()
	{
		_r.velocity = Vector3.zero;
		_r.angularVelocity = Vector3.zero;
		_r.inertiaTensorRotation = Quaternion.identity;
		_r.isKinematic = true;
		_r.isKinematic = false;

		_attackStep = 0;
		goColliderSplash.SetActive(false);
	}

	public void SetBoomerHealthAmt(int healthAmt)
	{
		boomerHealthAmt = healthAmt;
	}

	public void TryThrowByMelee(Vector3 dir)
	{
		_r.AddForce(dir, ForceMode.Impulse);
		// The struck position lets terrain contacts within 0.3 units of it be ignored.
		_beHitPosition = transform.position;

		_attackStep = 1;
	}

	IEnumerator StartSplashWhile()
	{
		// Waits up to three end-of-frame steps, stopping sooner if _attackStep leaves 2.
		for (int i = 0; i < 3 && 2 == _attackStep; ++i)
		{
			yield return new WaitForEndOfFrame();
		}

		Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
	}

	void OnTriggerEnter(Collider c)
	{
		if( 1 == _attackStep && c.CompareTag("Terrain") && 0.3f <= Vector3.Distance(_beHitPosition, transform.position) )
		{
			_attackStep = 2;
			goColliderSplash.SetActive(true);
			StartCoroutine(StartSplashWhile());
		}
		else if( 1 == _attackStep && c.CompareTag("MonsterDamage") )
		{
			// Expects a ZombiePropertyCache on the collider's parent; dead monsters do not trigger
			// the burst.
			var pc = c.transform.parent.GetComponent<ZombiePropertyCache>();
			if( true == pc.health.IsDead() )
				return ;
			
			_attackStep = 2;
			goColliderSplash.SetActive(true);
			StartCoroutine(StartSplashWhile());
		}
		else if( goColliderSplash.activeSelf && c.CompareTag("MonsterDamage") )
		{
			GHelper.CollideBoomerHead(this, c);
		}
	}
}
