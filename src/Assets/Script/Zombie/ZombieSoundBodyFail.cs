/*
 * When this body part hits anything tagged Terrain, the zombie's shared ZombieSound plays its
 * body-fall clip.
 */
using UnityEngine;

public class ZombieSoundBodyFail : MonoBehaviour {

	private ZombiePropertyCache _zpc;

	private void Start(){
		_zpc = this.transform.root.GetComponentInChildren<ZombiePropertyCache>();
	}

	private void OnCollisionEnter(Collision c)
	{
		if( c.transform.CompareTag("Terrain") ){
			_zpc.zs.OnBodyFail();
		}
	}
}
