/*
 * Holds precomputed Animator hashes for the hero's states and parameters and keeps the walk
 * parameter in step with the motor. FixedUpdate compares the motor's walkDir with the IsWalk bool.
 * It flips the bool only when the two disagree, starting or stopping the walk sound, so the sound
 * calls happen once per change rather than on every step. The classification helpers compare a
 * state's hash against these constants.
 */
using UnityEngine;

/// <summary>
/// hero's state machine manager class
/// </summary>
public class HeroStateMachine : MonoBehaviour
{
	/// <summary>
	/// Fetched from the same GameObject, so this component has to sit beside HeroPropertyCache.
	/// </summary>
	HeroPropertyCache _hpc;

	public static readonly int stateIdleHub				= Animator.StringToHash( "Base Layer.IdleHub" );
	public static readonly int stateIdlePistol			= Animator.StringToHash( "Base Layer.IdlePistol" );
	public static readonly int stateIdleSubMachineGun	= Animator.StringToHash( "Base Layer.IdleSubMachineGun" );
	public static readonly int stateIdleShotgun			= Animator.StringToHash( "Base Layer.IdleShotgun" );
	public static readonly int stateIdleAssaultRifle	= Animator.StringToHash( "Base Layer.IdleAssaultRifle" );
	public static readonly int stateIdleSniperRifle		= Animator.StringToHash( "Base Layer.IdleSniperRifle" );

	public static readonly int stateFireDummy			= Animator.StringToHash( "RangeAttack Layer.FireDummy" );
	public static readonly int stateFirePistol			= Animator.StringToHash( "RangeAttack Layer.FirePistol" );
	public static readonly int stateFireSubMachineGun	= Animator.StringToHash( "RangeAttack Layer.FireSubMachineGun" );
	public static readonly int stateFireShotgun			= Animator.StringToHash( "RangeAttack Layer.FireShotgun" );
	public static readonly int stateFireAssaultRifle	= Animator.StringToHash( "RangeAttack Layer.FireAssaultRifle" );
	public static readonly int stateFireSniperRifle		= Animator.StringToHash( "RangeAttack Layer.FireSniperRifle" );

	/// <summary>
	/// The walk layer's resting state; any other walk-layer state counts as walking.
	/// </summary>
	public static readonly int stateDontWalk			= Animator.StringToHash( "Walk Layer.New State" );

	public static readonly int	hashRangeWeaponCate		= Animator.StringToHash( "RangeWeaponCate" );
	public static readonly int	hashIsWalk				= Animator.StringToHash( "IsWalk" );
	public static readonly int	hashIsReleaseGrapple	= Animator.StringToHash( "IsReleaseGrapple" );
	public static readonly int	hashIsAttackGrenade		= Animator.StringToHash( "IsAttackGrenade" );
	public static readonly int	hashIsBeHitMelee		= Animator.StringToHash( "IsBeHitMelee" );
	public static readonly int	hashIsAttackKick		= Animator.StringToHash( "IsAttackKick" );
	public static readonly int	hashIsSilding			= Animator.StringToHash( "IsSilding" );

	public static readonly int	hashIsFire				= Animator.StringToHash( "IsFire" );
	public static readonly int	hashIsBeHitRange		= Animator.StringToHash( "IsBeHitRange" );

	void Awake()
	{
		_hpc		= GetComponent<HeroPropertyCache>();
	}

	public void Ready()
	{
		_hpc.anim.Play( stateIdleHub );
	}
	
	public bool IsWalkLayerWalk( int nameHash )
	{
		if( nameHash != stateDontWalk )		return true;

		return false;
	}

	public bool IsBaseLayerIdle( int nameHash )
	{
		// IdleHub is not in this list, so the hub idle does not count as a weapon idle.
		if( nameHash == stateIdlePistol )			return true;
		if( nameHash == stateIdleSubMachineGun )	return true;
		if( nameHash == stateIdleShotgun )			return true;
		if( nameHash == stateIdleAssaultRifle )		return true;
		if( nameHash == stateIdleSniperRifle )		return true;

		return false;
	}

	public static int GetRangeWeaponCate( GameEnums rangeWeaponCate )
	{
		// Offset by one, so an index of 0 from IndexByGameEnums becomes 1 for the RangeWeaponCate
		// parameter.
		return GameEnumUtil.IndexByGameEnums( GameEnums.eGunBegin, rangeWeaponCate )+1;
	}

	public void OnFire()
	{
		_hpc.anim.SetTrigger( hashIsFire );

		// Updating the Animator with zero time applies the trigger now, instead of on the next
		// Animator update, without advancing any animation.
		_hpc.anim.Update( 0 );
	}

	public void FixedUpdate()
	{
		// While the Animator is disabled, the walk flag and walk sound are left as they are.
		if( false == _hpc.anim.enabled )		return;

		if( 0 != _hpc.motor.walkDir && false == _hpc.anim.GetBool( hashIsWalk ) )
		{
			_hpc.anim.SetBool( hashIsWalk, true );
			_hpc.hs.OnWalkBegin();
		}
		else if( 0 == _hpc.motor.walkDir && true == _hpc.anim.GetBool( hashIsWalk ) )
		{
			_hpc.anim.SetBool( hashIsWalk, false );
			_hpc.hs.OnWalkEnd();
		}
	}
}
