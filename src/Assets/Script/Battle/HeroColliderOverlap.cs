/*
 * Tracks which monster colliders the hero's trigger currently overlaps and tells each monster's
 * behaviour when an overlap starts and ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroColliderOverlap : MonoBehaviour
{
	/// <summary>
	/// Holds instance IDs of the overlapping monster colliders. The enter and exit checks keep
	/// TryOverlap and TrySeparate paired, one of each per collider.
	/// </summary>
	HashSet<int>	_overlapTargets	= new HashSet<int>();

	void Awake()
	{
	}

	// trigger event handler
	void OnTriggerEnter( Collider c )
	{
		// The ZombiePropertyCache is looked up on the collider's parent, not on the collider's own
		// object.
		if( true == c.CompareTag( "MonsterExistence" ) && false == _overlapTargets.Contains( c.gameObject.GetInstanceID() ) )
		{
			var zpc	= c.transform.parent.GetComponent<ZombiePropertyCache>();
			zpc.beh.TryOverlap();

			_overlapTargets.Add( c.gameObject.GetInstanceID() );
		}
	}

	// trigger event handler
	void OnTriggerExit( Collider c )
	{	
		if( true == c.CompareTag( "MonsterExistence" ) && true == _overlapTargets.Contains( c.gameObject.GetInstanceID() ) )
		{
			var zpc	= c.transform.parent.GetComponent<ZombiePropertyCache>();
			zpc.beh.TrySeparate();

			_overlapTargets.Remove( c.gameObject.GetInstanceID() );
		}
	}
}
