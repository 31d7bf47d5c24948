/*
 * Empty MonoBehaviour; attaching it has no effect.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {
	
}
