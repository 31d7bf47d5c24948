/*
 * Spike trigger that sends contacts to GHelper and, when that reports a hit, ragdolls the barrier
 * at the contact position.
 */
using UnityEngine;

public class BarrierAttack : MonoBehaviour
{
	public int atkForPlayer;
	public int atkForMonster;

	public float atkPower;
	public float knockBack;

	[HideInInspector]
	public BarrierSpikeBehaviour bsb;

	void OnTriggerEnter(Collider c)
	{
		if (GHelper.CollideSpike(this, c))
		{
			bsb.SetRagdoll(c.transform.position, 0.5f);
		}
	}
}
