/*
 * Serializable skill row with cooldown, hold, delay, lifetime, knockback and attack values;
 * ZombieProperty holds a list of these.
 */
using System;

[Serializable]
public class SkillData
{
    public int skillID;
	public string skillName;
    public int hashKey;
    public float maxCoolTime;
    public float maxMoveHoldTime;
    public float delayTime;
    public float lifeTime;
    public float knockBack;
    public int atk;
}
