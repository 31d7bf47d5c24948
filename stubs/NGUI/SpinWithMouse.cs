// Stand-in for NGUI's SpinWithMouse: holds the transform a drag would spin (no input arrives here).
using UnityEngine;

public class SpinWithMouse : MonoBehaviour
{
    public Transform target;
}
