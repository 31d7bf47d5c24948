/*
 * Spawns the hero's visual and sound effects from pooled prefabs and briefly swaps in a hit
 * material when the hero is damaged. Effects come from GameMgr's reuse manager and play under the
 * shared etc parent. The power skull effect is the exception: it plays attached to the hero's own
 * transform.
 */
using UnityEngine;
using DG.Tweening;

public class HeroEFX : MonoBehaviour
{
	HeroPropertyCache _hpc;

	public GameObject	prefabSkullEffect;
	public GameObject	prefabKickDust;
	public GameObject	prefabBeHit;
	public GameObject	prefabRevive;
	public AudioClip	audioRevive;

	public Material	_beAttackedMaterial;
	private Tween	_materialTweener;
	/// <summary>
	/// How long, in seconds, the hit material stays on before OnRecoverMaterial puts the original
	/// back.
	/// </summary>
	public float	_tintTime	= 0.0666f;

	void Awake()
	{
		_hpc	= transform.root.GetComponent<HeroPropertyCache>();		
	}

	public void OnEffectRevival()
	{
		var efxRevive	= Singleton<GameMgr>.Instance.reuseMgr.Use( prefabRevive, transform.position, transform.rotation );
		GHelper.PlayByParticleSystem( efxRevive, Singleton<GameMgr>.Instance.parentMgr.etcParent );

		var mark	= Singleton<GameMgr>.Instance.soundMgr.FindSource( audioRevive );
		SoundMgr.PlaySound( gameObject, mark, true );
	}

	public void OnTakeEffect( GameObject	prefabTakeEffect )
	{
		if( null != prefabTakeEffect )
		{
			var efx	= Singleton<GameMgr>.Instance.reuseMgr.Use( prefabTakeEffect, transform.position, transform.rotation );
			GHelper.PlayByParticleSystem( efx, Singleton<GameMgr>.Instance.parentMgr.etcParent );
		}
	}
	public void OnEffectKick()
	{
		var efxKick	= Singleton<GameMgr>.Instance.reuseMgr.Use( prefabKickDust, transform.position, transform.rotation );
		GHelper.PlayByParticleSystem( efxKick, Singleton<GameMgr>.Instance.parentMgr.etcParent );
	}
	public void OnEffectJump()
	{ 
	}
	public void OnEffectJumped()
	{ 
	}
	public void OnEffectPowerSkull()
	{ 
		var efxSkull	= Singleton<GameMgr>.Instance.reuseMgr.Use( prefabSkullEffect, Vector3.zero, Quaternion.identity );
		GHelper.PlayByParticleSystem( efxSkull, transform );
	}
	public void OnEffectDamage()
	{ 
		var efxHit	= Singleton<GameMgr>.Instance.reuseMgr.Use( prefabBeHit, transform.position, transform.rotation );
		GHelper.PlayByParticleSystem( efxHit, Singleton<GameMgr>.Instance.parentMgr.etcParent );

		// A pending restore from an earlier hit is killed so that it cannot bring the original
		// material back partway through this new tint. The delay then restarts from this hit.
		if( null != _materialTweener && false == _materialTweener.IsComplete() )
		{
			_materialTweener.Kill();
			_materialTweener	= null;
		}

		_hpc.mr.material	= _beAttackedMaterial;
		_materialTweener	= DOVirtual.DelayedCall( _tintTime, OnRecoverMaterial );
	}

	public void OnRecoverMaterial()
	{
		// Restores the material that HeroPropertyCache captured at Awake, and is skipped if the
		// cache was never found on the root.
		if( null != _hpc )
		{
			_hpc.mr.material	= _hpc.oriMaterial;
		}
	}
}
