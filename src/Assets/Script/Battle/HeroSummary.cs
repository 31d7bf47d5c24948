/*
 * Shows the hero holding a range weapon model taken from the first equipment slot that holds an
 * inventory item. Ready stores the property cache and equips. OnEnable equips again, which does
 * nothing until Ready has supplied the cache. EquipWeapon loads the model asynchronously, replaces
 * any previous one, attaches it to a pivot and sets the Animator's weapon category.
 */
using System.Collections.Generic;
using UnityEngine;


public class HeroSummary : MonoBehaviour
{
	HeroPropertyCache				hpc;
	GameObject		_goRngWeapon;

	/// <summary>
	/// Slots are checked in this order, and the first one holding an inventory item wins.
	/// </summary>
	GameEnums[]	eEquipSlots = new GameEnums[]
	{
		GameEnums.eSlotRangePrimary,
		GameEnums.eSlotRangeSecondary,
		GameEnums.eSlotMeleePrimary,
	};

	/*
	 * hero resource loading function
	 */
	public void Ready( HeroPropertyCache thatHPC )
	{
		hpc	= thatHPC;
		DoEquip();
	}

	void DoEquip()
	{
		// OnEnable can run before Ready, so an unset cache means there is nothing to equip yet.
		if( null == hpc )	return;
		if( null == Singleton<GameMgr>.Instance.savedData )		return;

		for( int i = 0; i < eEquipSlots.Length; ++i )
		{
			var sk		= Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot( eEquipSlots[i] );
			var invItem	= Singleton<GameMgr>.Instance.savedData.FindInvItemBySK( sk );
			if( null == invItem )		continue;

			StartCoroutine( EquipWeapon( invItem.itemID ) );
			// Only the first slot with an item starts a load; the remaining slots are not checked.
			break;
		}
	}

	void OnEnable()
	{
		DoEquip();
	}

	System.Collections.IEnumerator EquipWeapon( int weaponID )
	{
		var wpnRngData	= Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponRangeData>( weaponID );
		if( null == wpnRngData )	yield break;

		GameObject		prefabRngWpn	= null;
		yield return StartCoroutine( 
			GameMgr.LoadResourceAsync( wpnRngData.prefabPathModel, (GameObject go)=> prefabRngWpn=go ) );

		// The previous model is destroyed only after its replacement has been instantiated.
		var goRngWpn		= Instantiate( prefabRngWpn, Vector3.zero, Quaternion.identity );
		Destroy( _goRngWeapon );
		_goRngWeapon		= goRngWpn;

		_goRngWeapon.name	= GHelper.TryStringFormat( "{0}_lv{1}", weaponID, 1 );

		// Shotgun models attach to their own pivot; every other gun uses the normal pivot.
		if( wpnRngData.HasProperty( GameEnums.eGunSG ) )
		{
			_goRngWeapon.transform.SetParent( hpc.beh.trSGWeaponPivot );
		}
		else
		{
			_goRngWeapon.transform.SetParent( hpc.beh.trNormalWeaponPivot );
		}

		var gunEFX	= _goRngWeapon.GetComponent<GunEFX>();
		_goRngWeapon.transform.localPosition	= gunEFX.trGrab.localPosition;

		// A zero grab rotation is treated as unset, so the model falls back to 90° about the Y
		// axis.
		if( Quaternion.Euler( 0f, 0f, 0f ) != gunEFX.grabRotation )
		{
			_goRngWeapon.transform.localRotation	= gunEFX.grabRotation;
		}
		else
		{
			_goRngWeapon.transform.localRotation	= Quaternion.Euler( Vector3.up*90.0f );
		}

		var gunType = wpnRngData.GetPropertyByRange( GameEnums.eGunBegin, GameEnums.eGunEnd );
		hpc.anim.SetInteger( HeroStateMachine.hashRangeWeaponCate, HeroStateMachine.GetRangeWeaponCate( gunType ) );
		hpc.anim.Play( HeroStateMachine.stateIdleHub );
	}
}
