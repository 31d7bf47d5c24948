/*
 * Pooled bullet that Ready arms with weapon data and random rolls. FixedUpdate moves it forward
 * until it ends or passes its range, then returns it to the pool. Trigger contacts go to GHelper,
 * which uses TryPenetrate and IsPenetrationTarget to pass through or stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
	public WeaponRangeData wrd { get; private set; }
	public WeaponLv wlv { get; private set; }
	public HeroLv heroLv { get; private set; }

	/// <summary>
	/// Ids of targets already pierced, so a contact with them can be skipped.
	/// </summary>
	HashSet<int> penetrationList = new HashSet<int>();

	public bool isEnded { get; private set; }
	public Vector3 oriPos { get; private set; }

	public float velocity { get; private set; }
	public float maxDist { get; private set; }

	public int ownerID { get; private set; }
	public bool isPenetration { get; private set; }

	public void Ready(WeaponRangeData thatWrd, WeaponLv thatWlv, HeroLv thatHeroLv, int thatOwnerID)
	{
		isEnded = false;

		wrd = thatWrd;
		wlv = thatWlv;
		heroLv = thatHeroLv;
		ownerID = thatOwnerID;

		oriPos = transform.position;

		// Multi-bullet weapons get a random extra speed: with bulletVelocity 100, speed is 10 × (1
		// + r) for r between 0.3 and 3.0; a single bullet gets exactly 10.
		float addedSpeedRate = (1 < wrd.bullet) ? MT19937.Range(0.3f, 3.0f) : 0.0f;
		velocity = wrd.bulletVelocity * 0.1f * (1.0f + addedSpeedRate);
		maxDist = wrd.range;

		int probability = MT19937.Range(0, 100);
		// The roll for Every mode is made once per shot.
		isPenetration = probability < wrd.penRate ? true : false;

		penetrationList.Clear();
	}

	public bool IsPenetrationTarget(int objectID)
	{
		return penetrationList.Contains(objectID);
	}

	void OnTriggerEnter(Collider c)
	{
		if (!isEnded)
		{
			GHelper.CollidePlayerBullet(this, c);
		}
	}

	public bool TryPenetrate(int goID)
	{
		// Each mode rolls again for every target; Every reuses the roll from Ready. Any other
		// option always ends the bullet.
		if (GameEnums.ePenetrationEach == wrd.penOpt)
		{
			int probability = MT19937.Range(0, 100);

			if (probability <= wrd.penRate)
			{
				penetrationList.Add(goID);
				return true;
			}
		}
		else if( GameEnums.ePenetrationEvery == wrd.penOpt )
		{
			if( true == isPenetration )
			{
				penetrationList.Add(goID);
				return true;
			}
		}

		isEnded = true;
		return false;
	}

	void FixedUpdate()
	{
		// Bullets not yet armed by Ready stay still.
		if( null == wrd )
			return ;

		transform.position += transform.forward * velocity * Time.fixedDeltaTime;

		// An ended bullet still takes one last step before it is returned to the pool.
		if (isEnded || maxDist <= Vector3.Distance(transform.position, oriPos))
		{
			Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
		}
	}
}
