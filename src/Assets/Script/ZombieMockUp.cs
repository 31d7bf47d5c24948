/*
 * Drives a stand-alone zombie display with no AI. It spawns a random model, mounts the camera on
 * its head, and feeds three growing float parameters, Angry, Peace and Walk, to the animator.
 * FixedUpdate reads the current base-layer state. Depending on that state, it grows or resets each
 * float and stops the Rigidbody, turns it toward a random direction, or walks it forward.
 * _lastState lets Turn pick a new direction only when that state is first entered.
 */
using UnityEngine;

public class ZombieMockUp : MonoBehaviour
{

	public GameObject[] prefabZombieModel;			// The prefab of the zombie model which will be instantiated.
	public RuntimeAnimatorController animCntl;

	private Animator anim;							// Reference to the animator component.
	/// <summary>
	/// Holds the state hash from the previous FixedUpdate and starts at 0, so the first Turn step
	/// always picks a direction.
	/// </summary>
	private int _lastState;

	private Vector3 _walkDir;						// The current walking direction.

	// The two state parameters which are represent the animator's state.
	public readonly static int stateIdle = Animator.StringToHash ("Base Layer.Idle");
	public readonly static int stateWalk = Animator.StringToHash ("Base Layer.Walk");
	public readonly static int stateTurn = Animator.StringToHash ("Base Layer.Turn");
	public readonly static int stateAttack = Animator.StringToHash ("Base Layer.Attack");
	public readonly static int stateBeHitRange = Animator.StringToHash ("UpperBody Layer.BeHitRange");
	public readonly static int hashAngry = Animator.StringToHash ("Angry");
	public readonly static int hashPeace = Animator.StringToHash ("Peace");
	public readonly static int hashWalk = Animator.StringToHash ("Walk");
	public readonly static int hashIsBeHitRange = Animator.StringToHash ("IsBeHitRange");

	/// <summary>
	/// Parameter values that grow each second by their factor while certain states run, and reset
	/// to 0 in others.
	/// </summary>
	float _angry = 0f;
	float _peace = 0f;
	float _walk = 0f;

	int _angryFactor = 0;
	int _peaceFactor = 0;
	int _walkFactor = 0;

	// The camera at the place which both eyes could see the both.
	public Transform cameraPoint;
	public Camera myCamera;

	void Start ()
	{
		if( null==prefabZombieModel || 0>= prefabZombieModel.Length )return;

		// Create the characer model and manage the animator component.
		GameObject go = Instantiate (prefabZombieModel [MT19937.Range(0, prefabZombieModel.Length)]);
		go.transform.SetParent (this.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;

		anim = go.GetComponent<Animator> ();
		anim.applyRootMotion = false;
		anim.runtimeAnimatorController = animCntl;

		// Setting for camera as eyes.
		Transform headTr = anim.GetBoneTransform (HumanBodyBones.Head);
		this.myCamera.transform.SetParent (headTr);
		this.myCamera.transform.localRotation = cameraPoint.localRotation;
		this.myCamera.transform.localPosition = cameraPoint.localPosition;

		// To make skin lighting.
		SkinnedMeshRenderer[] renders = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach( SkinnedMeshRenderer r in renders )
		{
			r.useLightProbes = true;
		}

		// Per-instance growth rates. With _angryFactor 3, Angry gains 3 per second during Idle or
		// Walk.
		_angryFactor = MT19937.Range(1,5);
		_peaceFactor = MT19937.Range(1,5);
		_walkFactor = MT19937.Range(10,15);
		// Walk starts partway up, between 30 and 80.
		_walk = MT19937.Range(30f, 80f);

		Vector3 dir = new Vector3(MT19937.Range(-1f, 1f), 0f, MT19937.Range(-1f, 1f));
		dir = dir.normalized;
		GetComponent<Rigidbody>().MoveRotation(Quaternion.LookRotation(dir, Vector3.zero));
		// The starting state is drawn from Idle, Turn and Attack, never Walk.
		int[] array = new int[]{stateIdle, stateTurn, stateAttack};
		anim.Play (array[MT19937.Range(0, array.Length)]);
	}

	void FixedUpdate ()
	{
		AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo (0);
		// Parameters are pushed before this step's update, so the animator sees the previous
		// step's values.
		anim.SetFloat(hashAngry, _angry);
		anim.SetFloat(hashPeace, _peace);
		anim.SetFloat(hashWalk, _walk);

		if( stateInfo.fullPathHash == stateIdle ){
			// In FixedUpdate, Time.deltaTime returns the fixed step, so growth is per physics
			// step. Setting the velocity keeps only its vertical part, so gravity still acts.
			_angry = _angry + (Time.deltaTime * _angryFactor);
			_peace = 0f;
			_walk = _walk + (Time.deltaTime * _walkFactor);
			GetComponent<Rigidbody>().velocity = new Vector3(0f, GetComponent<Rigidbody>().velocity.y, 0f);

		}else if( stateInfo.fullPathHash == stateTurn ){
			// A new random heading is picked only on the first step after entering Turn.
			if( _lastState != stateInfo.fullPathHash ){
				_walkDir = new Vector3(MT19937.Range(-1f, 1f), 0f, MT19937.Range(-1f, 1f));
				_walkDir = _walkDir.normalized;
			}
			// Lerp with t equal to the step, e.g. 0.02, closes about 2% of the remaining angle
			// each step, so the turn eases out.
			GetComponent<Rigidbody>().MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_walkDir, Vector3.zero), Time.deltaTime));
			GetComponent<Rigidbody>().velocity = new Vector3(0f, GetComponent<Rigidbody>().velocity.y, 0f);

		}else if( stateInfo.fullPathHash == stateAttack ){
			GetComponent<Rigidbody>().velocity = new Vector3(0f, GetComponent<Rigidbody>().velocity.y, 0f);

			// Attacking resets Angry and lets Peace and Walk build up.
			_angry = 0f;
			_peace = _peace + (Time.deltaTime * _peaceFactor);
			_walk = _walk + (Time.deltaTime * _walkFactor);

		}else if( stateInfo.fullPathHash == stateWalk ){
			// Forward has unit length, so the zombie walks at 1 unit per second horizontally while
			// keeping its vertical speed.
			_walkDir = this.transform.forward;
			_walkDir.y = GetComponent<Rigidbody>().velocity.y;
			GetComponent<Rigidbody>().velocity = _walkDir;

			_angry = _angry + (Time.deltaTime * _angryFactor);
			_peace = _peace + (Time.deltaTime * _peaceFactor);
			_walk = 0f;
		}

		_lastState = stateInfo.fullPathHash;
	}
}
