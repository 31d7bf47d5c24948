/*
 * Shows a zombie's hit, death, disappear and kick-hit particle effects using pooled instances from
 * GameMgr's reuseMgr, and briefly tints the zombie's renderer when it is hurt. Every method reads
 * the shared ZombiePropertyCache that Awake finds from the root, so they all need Awake to have
 * run first. OnDamaged reads the latest hit from health.beHitParams to pick the effects. A delayed
 * DOTween call later puts back the base material. RestoreEffects hands the child effects back to
 * the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ZombieEFX : MonoBehaviour {

	private ZombiePropertyCache _zpc;

	public GameObject _prefabNormalDamage;
	public GameObject _prefabWeakDamage;
	public GameObject _prefabOverkill;
	public GameObject _prefabDie;
	public GameObject _prefabDisappear;
	public GameObject _prefabKickHitEffect;

	public GameObject _prefabEFCritical;
	public GameObject _prefabEFPenetration;

	public Material _beAttackCritical;
	public Material _beAttackNormal;
	public float _tintTime = 0.0666f;
	private Tween _materialTweener;

	private List<GameObject> _reuseGoList = new List<GameObject>();

	private void Awake(){
		_zpc = this.transform.root.GetComponentInChildren<ZombiePropertyCache>();
	}

	public void Ready(){
		_zpc.mr.material = _zpc.matBase;
	}

	public void RestoreEffects(){
		// Children are gathered into a list first, so the pool calls don't run while this
		// transform's children are being enumerated.
		foreach( Transform t in this.transform ){
			_reuseGoList.Add(t.gameObject);
		}

		// While the game is quitting, the pool is left alone, but the list is still cleared.
		if( ! Singleton<GameMgr>.isQuitting ){
			foreach( GameObject go in _reuseGoList ){
				Singleton<GameMgr>.Instance.reuseMgr.Disuse(go);
			}
		}
		_reuseGoList.Clear();
	}

	public void OnDamaged(){
		BeHitParams bhp = _zpc.health.beHitParams;
		// The (float) cast keeps the ratio fractional. For example, 60 damage on 100 max health
		// gives 0.6, which counts as overkill on a kill when overkillPercent is 0.5.
		bool hasOverkill = _zpc.health.IsDead() && Singleton<GameMgr>.Instance.dataMgr.conf.overkillPercent < (float)bhp.dmgAmt/_zpc.health.maxHealthAmt;

		// Critical, penetration and overkill effects can all play together. The weak or normal
		// effect plays only when none of them applies.
		if( bhp.isCritical || bhp.isPenetration || hasOverkill ){
			if( null!=_prefabEFCritical && bhp.isCritical ){
				GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabEFCritical, this.transform.position, this.transform.rotation);
				GHelper.PlayByParticleSystem(resultGO, this.transform);
			}
			if( null!=_prefabEFPenetration && bhp.isPenetration ){
				GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabEFPenetration, this.transform.position, this.transform.rotation);
				GHelper.PlayByParticleSystem(resultGO, this.transform);
			}
			if( null!=_prefabOverkill && hasOverkill ){	
				GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabOverkill, this.transform.position, this.transform.rotation);
				GHelper.PlayByParticleSystem(resultGO, this.transform);
			}

		}else{
			// Weak hits are bullets from pistol, SMG or SG, or any kick. Every other hit uses the
			// normal effect.
			bool isWeakDamage = GameEnums.eDamageOwnerBullet == bhp.dmgOwner1 && 
				(
					GameEnums.eGunPistol == bhp.dmgOwner2	|| 
					GameEnums.eGunSMG == bhp.dmgOwner2 		|| 
					GameEnums.eGunSG == bhp.dmgOwner2
				);
			if( ! isWeakDamage ){
				isWeakDamage = GameEnums.eDamageOwnerKick == bhp.dmgOwner1;
			}

			if( isWeakDamage ){
				if( null!=_prefabWeakDamage ){
					GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabWeakDamage, this.transform.position, this.transform.rotation);
					GHelper.PlayByParticleSystem(resultGO, this.transform);
				}

			}else if( null!=_prefabNormalDamage ){
				GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabNormalDamage, this.transform.position, this.transform.rotation);
				GHelper.PlayByParticleSystem(resultGO, this.transform);
			}
		}

		// Tinting happens only while alive. Any pending restore is killed without completing, so a
		// new hit restarts the tint timer.
		if( ! _zpc.health.IsDead() ){
			_zpc.mr.material = _zpc.matBase;
			if( null!=_materialTweener && ! _materialTweener.IsComplete() ){
				_materialTweener.Kill(false);
			}

			// The critical tint wins when assigned. If neither material is set, the renderer stays
			// on its base material.
			if( bhp.isCritical && null!=_beAttackCritical ){
				_zpc.mr.material = _beAttackCritical;

			}else if( null!=_beAttackNormal ){
				_zpc.mr.material = _beAttackNormal;
			}

			// The third argument ignores time scale, so the base material returns after about
			// 0.0666 real seconds, roughly four frames at 60 fps.
			_materialTweener = DOVirtual.DelayedCall(_tintTime, OnRecoverMaterial, true);
		}
	}

	public void OnDied(){
		if( null!=_prefabDie ){	
			GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabDie, this.transform.position, this.transform.rotation);
			GHelper.PlayByParticleSystem(resultGO, Singleton<GameMgr>.Instance.parentMgr.etcParent);
		}
	}

	public void OnDisappear(){
		if( null!=_prefabDisappear ){	
			// The disappear effect spawns at the spine bone with no rotation, not at this
			// transform.
			GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabDisappear, _zpc.boneSpineTr.position, Quaternion.identity);
			GHelper.PlayByParticleSystem(resultGO, Singleton<GameMgr>.Instance.parentMgr.etcParent);
		}
	}

	public void OnKickHitEffect(){
		if( null!=_prefabKickHitEffect ){	
			Vector3 offset = Vector3.zero;
			// Adds a small random offset, sideways and downward, so repeated kick hits don't stack
			// in one spot.
			offset.x = MT19937.Range(-0.2f, 0.2f);
			offset.y = MT19937.Range(-0.1f, -0.4f);

			GameObject resultGO = Singleton<GameMgr>.Instance.reuseMgr.Use(_prefabKickHitEffect, this.transform.position + offset, Quaternion.identity);
			GHelper.PlayByParticleSystem(resultGO, Singleton<GameMgr>.Instance.parentMgr.etcParent);
		}
	}

	private void OnRecoverMaterial(){
		if( null!=_zpc ){
			_zpc.mr.material = _zpc.matBase;
		}
	}
}
