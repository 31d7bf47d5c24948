/*
 * Pooled grenade. Ready places it at rest, and TryThrowToTarget launches it on an arc toward a
 * point. Its first terrain hit starts BootstrapExplosion, which waits out the delay, then plays
 * sound, effect and camera action and turns the explosion collider on. Trigger contacts are passed
 * to GHelper, which can report kills through TrySlowMotion or end the blast early through
 * SetExploded.
 */
using UnityEngine;
using System.Collections;

public class Grenade : MonoBehaviour
{
	public AudioClip explosion;
	public GameObject goVisible;
	public GameObject goExplosionCollider;
	public GameObject prefabExplosionEFX;

	/// <summary>
	/// Public tuning values are read by code outside this class.
	/// </summary>
	public float knockback = 4.2f;
	public float force = 40.0f;
	public float slowBeginTime = 0.3f;
	public float slowTime = 3.0f;
	public int whenKillCount = 1;

	Rigidbody _r = null;

	public bool isTake { get; private set; }
	public float delayTime { get; private set; }
	public int atk { get; private set; }
	public bool isExploded { get; private set; }
	public int killCount { get; private set; }
	public bool isSlowMotioning { get; private set; }

	void Awake()
	{
		_r = GetComponent<Rigidbody>();
	}

	public void Ready(SkillData thatSkillData, Vector3 beginPos)
	{
		_r.velocity = Vector3.zero;
		_r.angularVelocity = Vector3.zero;
		_r.inertiaTensorRotation = Quaternion.identity;

		// The body is kinematic while it is moved, and physics is turned back on afterwards.
		_r.isKinematic = true;

		transform.position = beginPos;

		_r.isKinematic = false;

		goVisible.SetActive(true);
		goExplosionCollider.SetActive(false);

		killCount = 0;
		isExploded = false;
		isTake = false;

		isSlowMotioning = false;
	}

	public void TryThrowToTarget(Vector3 position, float vx, float thatDelayTime, int thatAtk)
	{
		float dx = Mathf.Abs( position.x - transform.position.x );
		// Time of flight comes from horizontal distance at speed vx; vy is the launch speed that
		// reaches the target height by then. Example: 10 units right, same height, vx 5, gravity
		// 9.81: dt = 2, vy = (0 + 0.5 × 9.81 × 4) / 2 = 9.81.
		float dt = dx / vx;
		float vy = ((position.y - transform.position.y) + (0.5f * -Physics.gravity.y * dt * dt)) / dt;
		float dir = position.x <= transform.position.x ? -1 : 1;

		// An impulse divides by mass, so these velocities hit exactly only for a body of mass 1
		// without drag.
		_r.AddForce(vx * dir, vy, 0, ForceMode.Impulse);
		_r.AddTorque(MT19937.Range(-1.0f, 1.0f), MT19937.Range(-1.0f, 1.0f), MT19937.Range(-1.0f, 1.0f));

		delayTime = thatDelayTime;
		atk = thatAtk;
	}

	void OnCollisionEnter(Collision c)
	{
		// isTake lets only the first terrain hit start an explosion.
		if( false == isTake && c.transform.CompareTag("Terrain") )
			StartCoroutine(BootstrapExplosion());
	}

	public void SetExploded(bool flag )
	{
		isExploded = flag;
	}

	public void TrySlowMotion( int addedCount )
	{
		killCount += addedCount;

		// Slow motion starts once per throw when kills reach whenKillCount; with the default of 1,
		// the first kill starts it.
		if( false == isSlowMotioning && whenKillCount <= killCount )
		{
			isSlowMotioning = true;

			SceneLoader.TweenSlowMotion(slowBeginTime, 1.0f, slowTime);
		}
	}

	void OnTriggerEnter(Collider c)
	{
		GHelper.CollideGrenadeExplosion(this, c);
	}

	IEnumerator BootstrapExplosion()
	{
		isTake = true;

		if( 0.0f < delayTime )
		{
			yield return new WaitForSeconds(delayTime);
		}

		SoundMarker marker = Singleton<GameMgr>.Instance.soundMgr.FindSourceCopy(explosion);
		SoundMgr.PlaySound(gameObject, marker, true);

		var efxObject = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabExplosionEFX, transform.position, Quaternion.identity);
		GHelper.PlayByParticleSystem(efxObject, Singleton<GameMgr>.Instance.parentMgr.etcParent);

		goVisible.SetActive(false);
		goExplosionCollider.SetActive(true);

		Singleton<GameMgr>.Instance.cameraMgr.DoAction(GameEnums.eThrowBaseGrenade);

		// Keeps the collider live for up to four frames, or fewer once SetExploded(true) is
		// called.
		for (int i = 0; i < 4 && !isExploded; ++i)
		{
			yield return null;
		}

		Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
	}
}
