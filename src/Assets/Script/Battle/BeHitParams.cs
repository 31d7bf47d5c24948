/*
 * Plain data for one hit: two damage-owner tags, damage amount, push force, impact point and
 * direction, and critical and penetration flags.
 */
using UnityEngine;

public class BeHitParams
{
    public GameEnums dmgOwner1;
    public GameEnums dmgOwner2;
    public int dmgAmt;
    public float force;
    public Vector3 impactPos;
    public Vector3 impactDir;
    public bool isCritical;
    public bool isPenetration;
}
