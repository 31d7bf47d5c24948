/*
 * Trigger box for player melee: it hides its mesh unless the debug attack-box flag is set, and
 * passes each contact, together with its owning weapon, to GHelper.
 */
using UnityEngine;

public class AttackMeleeBox : MonoBehaviour
{
	public MeleeWeapon melee { get; private set; }

	public void Awake()
	{
		var meshRenderer = GetComponent<MeshRenderer>();

		if( false == Singleton<GameMgr>.Instance.dataMgr.conf.isDebugAttackBox )
		{
			meshRenderer.enabled = false;
		}
	}

	public void SetProperty(MeleeWeapon ownerWeapon)
	{
		melee = ownerWeapon;
	}

	void OnTriggerEnter(Collider c)
	{
		GHelper.CollidePlayerMelee(this, c);
	}
}
