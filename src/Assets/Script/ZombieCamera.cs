/*
 * Spawns a random zombie model under this object, mounts the camera on its head bone, and, if a
 * CameraZone object exists, drives the Rigidbody back and forth along its Waypoints children
 * forever with one DOTween sequence. Start builds all of this once. OnDisable kills the looping
 * sequence so it stops tweening the Rigidbody. The waypoint names set the route order.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ZombieCamera : MonoBehaviour
{

	public GameObject[] prefabZombieModel;			// The prefab of the zombie model which will be instantiated.
	public RuntimeAnimatorController animCntl;

	private Animator anim;							// Reference to the animator component.
	private Rigidbody rigid;

	private Vector3 _walkDir;						// The current walking direction.

	// The two state parameters which are represent the animator's state.
	public readonly static int stateIdle = Animator.StringToHash ("Base Layer.Idle");
	public readonly static int stateWalk = Animator.StringToHash ("Base Layer.Walk");

	// The camera at the place which both eyes could see the both.
	public Transform cameraPoint;
	public Camera myCamera;

	public float moveVelocity = 0.3f;
	public float turnTime = 0.1f;

	private Sequence seq;
	private List<Transform> waypoints = new List<Transform>();

	private void OnEnable(){
	}

	private void OnDisable(){
		// Only a sequence that is still tweening is killed and dropped.
		if( null != seq && DOTween.IsTweening(seq) ){
			seq.Kill();
			seq = null;
		}
	}

	void Start ()
	{
		// With no model prefabs, nothing is built and anim and rigid stay unset.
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
		// Parenting the camera to the head bone makes it follow the head animation, at the local
		// pose copied from cameraPoint.
		this.myCamera.transform.SetParent (headTr);
		this.myCamera.transform.localRotation = cameraPoint.localRotation;
		this.myCamera.transform.localPosition = cameraPoint.localPosition;

		// To make skin lighting.
		SkinnedMeshRenderer[] renders = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach( SkinnedMeshRenderer r in renders )
		{
			r.useLightProbes = true;
		}

		rigid = GetComponent<Rigidbody>();
		GameObject objCameraZone = GameObject.Find("CameraZone");
		if( null!=objCameraZone ){
			Transform wayPoints = objCameraZone.transform.Find("Waypoints");
			foreach( Transform wayPoint in wayPoints ){
				waypoints.Add(wayPoint);
			}
			// Sorting is by name string, so "WP1", "WP10" and "WP2" run in that order, not by
			// their numbers.
			waypoints.Sort( (a,b)=>{
				return string.Compare(a.gameObject.name, b.gameObject.name);
			} );

			this.transform.position = waypoints[0].position;

			seq = DOTween.Sequence();
			// A loop count of -1 repeats the whole sequence endlessly.
			seq.SetLoops(-1);
			for( int i=0; i<waypoints.Count-1; ++i ){

				Sequence seqSub = DOTween.Sequence();
				// Each leg first turns to face the next waypoint over turnTime, then moves X and Z
				// together while Y is left free. A 3-unit leg at moveVelocity 0.3 takes 10
				// seconds.
				seqSub.Append( rigid.DORotate(Quaternion.LookRotation(waypoints[i+1].position-waypoints[i].position).eulerAngles, turnTime) );
				float dis = Vector3.Distance(waypoints[i].position, waypoints[i+1].position);

				seqSub.Append( rigid.DOMoveX(waypoints[i+1].position.x, dis/moveVelocity) );
				seqSub.Join( rigid.DOMoveZ(waypoints[i+1].position.z, dis/moveVelocity) );

				seq.Append(seqSub);
			}
			// This reverse pass walks from the last waypoint back to the first, so one loop is a
			// round trip of 2×(N−1) legs for N waypoints.
			for( int i=waypoints.Count-1; i>0; --i ){

				Sequence seqSub = DOTween.Sequence();
				seqSub.Append( rigid.DORotate(Quaternion.LookRotation(waypoints[i-1].position-waypoints[i].position).eulerAngles, turnTime) );
				float dis = Vector3.Distance(waypoints[i].position, waypoints[i-1].position);

				seqSub.Append( rigid.DOMoveX(waypoints[i-1].position.x, dis/moveVelocity) );
				seqSub.Join( rigid.DOMoveZ(waypoints[i-1].position.z, dis/moveVelocity) );

				seq.Append(seqSub);
			}


		}

		// Gives a random horizontal facing and starts the Walk animation state.
		Vector3 dir = new Vector3(MT19937.Range(-1f, 1f), 0f, MT19937.Range(-1f, 1f));
		dir = dir.normalized;
		rigid.MoveRotation(Quaternion.LookRotation(dir, Vector3.zero));
		anim.Play (stateWalk);
	}
}
