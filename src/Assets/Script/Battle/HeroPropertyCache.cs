/*
 * Gathers the hero's components once at Awake and exposes them, along with the hero's lifecycle
 * events, to the rest of the hero code. Other components reach each other through this cache.
 * HeroEFX finds it on the root, and BuffInvincible uses its health and renderer, so Awake must
 * have run before they touch it. Each On method raises its matching event and passes the cache
 * itself as the argument.
 */
using System;
using UnityEngine;

public class HeroPropertyCache : MonoBehaviour
{
	// state
	public	HeroBehaviour	beh				{get; private set;}
	public	HeroAutoPlay	autoPlay		{get; private set;}

	// animation.
	public	Animator		anim			{get; private set;}
	public	Transform		boneLeftHandTr	{get; private set;}
	public	Transform		boneHeadTr		{get; private set;}
	public	HeroStateMachine	stateMachine	{get; private set;}

	public	SkinnedMeshRenderer	mr	{ get; private set; }		//	mesh renderer
	public	Material			oriMaterial		{ get; private set; }		//	normal material

	public	RagdollHelper	ragdollHelper {get; private set;}
	public	Health			health	{ get; private set; }

	// bahaviour.
	public	HeroMotor			motor			{get; private set;}
	public	CharacterController	ctrl			{get; private set;}
	public	KeyCommander		keyCommander	{get; private set;}
	public	SkillCommander		skillCommander	{get; private set;}
	public	HeroColliderOverlap	colliderLanding	{get; private set;}
	public	HeroColliderDamage	colliderDamage	{get; private set;}

	// attack, holster
	public	Holster			holster			{get; private set;}
	public	MeleeWeapon		meleeWpn		{get; private set;}

	public	HeroBuff		heroBuff		{get; private set;}

	public	HeroEFX			efx				{get; private set;}
	public	HeroSound		hs				{get; private set;}

	/// <summary>
	/// Assigned from outside after Awake, unlike the other members, which Awake fills.
	/// </summary>
	public	HeroProperty	prop			{get; set;}
	public	HeroLv			lv				{get; set;}

	public event Action<HeroPropertyCache> onReady = (HeroPropertyCache a) => { };
	public event Action<HeroPropertyCache> onRevive = (HeroPropertyCache a) => { };
	public event Action<HeroPropertyCache> onDie = (HeroPropertyCache a) => { };
	public event Action<HeroPropertyCache> onFire = (HeroPropertyCache a) => { };
	public event Action<HeroPropertyCache> onThrow = (HeroPropertyCache a) => { };

	public void OnReady()
	{
		if( null != onReady )	onReady( this );
	}

	public void OnRevive()
	{
		if( null != onRevive )	onRevive( this );
	}

	public void OnDie()
	{
		if( null != onDie )	onDie( this );
	}

	public void OnFire()
	{
		if( null != onFire )	onFire( this );
	}

	public void OnThrow()
	{
		if( null != onThrow )	onThrow( this );
	}

	void Awake()
	{
		beh				= GetComponentInChildren<HeroBehaviour>();
		autoPlay		= GetComponentInChildren<HeroAutoPlay>();

		anim			= GetComponentInChildren<Animator>();
		// Bone lookups need a humanoid Animator, and anim must be found first because the mesh
		// renderer is also searched for under it.
		boneHeadTr		= anim.GetBoneTransform( HumanBodyBones.Head );
		boneLeftHandTr	= anim.GetBoneTransform( HumanBodyBones.LeftHand );
		stateMachine	= GetComponentInChildren<HeroStateMachine>();

		ragdollHelper	= GetComponentInChildren<RagdollHelper>();
		mr				= anim.GetComponentInChildren<SkinnedMeshRenderer>();
		// Renderer.material hands back the renderer's own material instance. It is kept here so
		// HeroEFX can restore it after the hit tint.
		oriMaterial		= mr.material;

		motor			= GetComponentInChildren<HeroMotor>();
		hs				= GetComponentInChildren<HeroSound>();

		keyCommander	= GetComponentInChildren<KeyCommander>();

		skillCommander	= GetComponentInChildren<SkillCommander>();
		colliderLanding	= GetComponentInChildren<HeroColliderOverlap>();
		colliderDamage	= GetComponentInChildren<HeroColliderDamage>();
		holster			= GetComponentInChildren<Holster>();

		meleeWpn		= GetComponentInChildren<MeleeWeapon>();

		heroBuff		= GetComponentInChildren<HeroBuff>();

		health			= GetComponentInChildren<Health>();
		ctrl			= GetComponentInChildren<CharacterController>();

		efx				= GetComponentInChildren<HeroEFX>();

		// Forwards weapon creation by the holster to the behaviour. Holster and beh must both
		// exist among the children, or this line throws.
		holster.onCreatedWeapon	+= beh.OnCreatedWeapon;
	}
}
