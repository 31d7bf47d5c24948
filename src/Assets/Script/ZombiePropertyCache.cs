/*
 * Looks up, once in Awake, a zombie's components, key bones, base material and collider objects so
 * that sibling scripts, found from the root, can share them. It also relays ready, damage and die
 * notifications through three events. Each event starts with an empty handler, so raising it never
 * finds null. OnDie fires onDie and then replaces all three events with empty handlers, dropping
 * every subscriber, so listeners must subscribe again after the zombie is reused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ZombiePropertyCache : MonoBehaviour {

	public CharacterController ctrl { get; private set; }
	public ZombieBehaviour beh { get; private set; }
	public ZombieAIBase ai { get; private set; }
	public ZombieMotor motor { get; private set; }
	public Animator anim { get; private set; }
	public Transform boneHeadTr { get; private set; }
	public Transform boneRightHandTr { get; private set; }
	public Transform boneSpineTr { get; private set; }
	public Renderer mr;
	public Material matBase { get; private set; }
	public RagdollHelper ragdollHelper { get; private set; }
	public List<GameObject> colliders = new List<GameObject>();

	public Health health { get; private set; }
	public ZombieEFX efx { get; private set; }
	public ZombieSound zs { get; private set; }

	public SkillCommander skillCommander { get; private set; }

	public ZombieProperty pty;

	public event Action<ZombiePropertyCache>	onReady = (ZombiePropertyCache a) => { return; };
	public event Action<ZombiePropertyCache>	onDamage = (ZombiePropertyCache a) => { return; };
	public event Action<ZombiePropertyCache>	onDie = ( ZombiePropertyCache a) => { return; };

	public void OnReady(){
		if (null != onReady) {
			onReady (this);
		}
	}

	public void OnDamage(){
		if (null != onDamage) {
			onDamage (this);
		}
	}

	public void OnDie(){
		if (null != onDie) {
			onDie (this);
		}

		onReady = (ZombiePropertyCache a) => { return; };
		onDamage = (ZombiePropertyCache a) => { return; };
		onDie = ( ZombiePropertyCache a) => { return; };
	}

	private void Awake(){
		this.beh = GetComponentInChildren<ZombieBehaviour>();
		this.motor = GetComponentInChildren<ZombieMotor>();
		this.ai = GetComponentInChildren<ZombieAIBase>();
		this.anim = GetComponentInChildren<Animator>();
		this.boneHeadTr = this.anim.GetBoneTransform(HumanBodyBones.Head);
		this.boneRightHandTr = this.anim.GetBoneTransform(HumanBodyBones.RightHand);
		this.boneSpineTr = this.anim.GetBoneTransform(HumanBodyBones.Spine);

		SkinnedMeshRenderer[] skins = this.anim.GetComponentsInChildren<SkinnedMeshRenderer>(true);

		foreach( var skin in skins ){
			// Bone1 skins each vertex by a single bone, the cheapest skinning quality.
			skin.quality = SkinQuality.Bone1;
		}

		// An inspector-assigned renderer is kept. Otherwise the first SkinnedMeshRenderer under
		// the model is used.
		if( null==mr ){
			mr = this.anim.GetComponentInChildren<SkinnedMeshRenderer>();
		}

		// Reading Renderer.materials gives this renderer its own material instances. The first one
		// becomes matBase, which ZombieEFX puts back after a hit tint.
		matBase = this.mr.materials[0];
		this.health = GetComponentInChildren<Health>();
		this.efx = GetComponentInChildren<ZombieEFX>();
		this.zs = GetComponentInChildren<ZombieSound>();
		ctrl = GetComponentInChildren<CharacterController>();
		this.skillCommander = GetComponentInChildren<SkillCommander>();
		this.ragdollHelper = GetComponentInChildren<RagdollHelper>();

		// Both the ColliderDamage and ColliderExistence children must exist. They are stored in
		// that order, damage first.
		Transform dmgColl = this.transform.Find("ColliderDamage");
		colliders.Add(dmgColl.gameObject);

		Transform existColl = this.transform.Find("ColliderExistence");
		this.colliders.Add(existColl.gameObject);
	}
}
