/*
 * Turns the damage capsule collider off while hits are ignored, on otherwise.
 */
using UnityEngine;

public class HeroColliderDamage : MonoBehaviour
{
	public	Collider		capsuleCollider;

	public void SetIgnore( bool val )
	{
		capsuleCollider.enabled	= !val;
	}
}
