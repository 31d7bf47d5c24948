/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using Facebook.Unity;

public class FBMgr : MonoBehaviour
{
}
