/*
 * Serializable camera action: an enum name string, a duration and an end vector.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraActionParam
{
    public string gameEnums;
    public float duration;
    public Vector3 endVal;
}
