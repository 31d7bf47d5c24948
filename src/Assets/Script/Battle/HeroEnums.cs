/*
 * Enums shared by hero battle code: status bit flags, skills, virtual input keys, key-state flags
 * and buff kinds. HeroStatus and VKState are [Flags] with one bit per value, so several can be
 * held in one variable and tested with a mask.
 */
using System;

[Flags]
public enum HeroStatus
{
    eHeroStatusStand = 1 << 0,
    eHeroStatusKick = 1 << 1,
    eHeroStatusThrow = 1 << 2,
    eHeroStatusDeath = 1 << 3,
    eHeroStatusBeGrapple = 1 << 4,
    eHeroStatusDash = 1 << 5,
    eHeroStatusRiding = 1 << 6,
    eHeroStatusBeJump = 1 << 7,
    eHeroStatusJump = 1 << 8,
    /// <summary>
    /// Death, BeGrapple and Riding combined, so a single mask test finds a hero in any of those
    /// states.
    /// </summary>
    eHeroFlagNotActed = eHeroStatusDeath | eHeroStatusBeGrapple | eHeroStatusRiding,
}

public enum HeroSkill
{
    eHeroSkillNone = 0,
    eHeroSkillJump,
    eHeroSkillKick,
    eHeroSkillShot,
    eHeroSkillReload,
    eHeroSkillSwap,
    eHeroSkillGrenade,
    eHeroSkillDashLeft,
    eHeroSkillDashRight,
    eHeroSkillGrappleRelease,
}

public enum VKCode
{
    eVKNone = 0,
    eVKMoveLeft,
    eVKMoveRight,
    eVKShot,
    eVKKick,
    eVKJump,
    eVKReload,
    eVKSwap,
    eVKGrenade,
    eVKGrappleRelease,
    /// <summary>
    /// Equals 10, the number of codes before it including eVKNone.
    /// </summary>
    eVK_Count,
}

[Flags]
public enum VKState
{
    /// <summary>
    /// Down, Up and Pressed each own one bit, so a key can report several of them at once.
    /// </summary>
    eKeyStateNone = 0,
    eKeyStateDown = 1 << 0,
    eKeyStateUp = 1 << 1,
    eKeyStatePressed = 1 << 2,
}

public enum HeroBuffTypes
{
    eNone = 0,
    ePowerSkull,
    eGear,
    eExMagazine,
    eExHP,
    eInvincibleForRevival,
    eInvincibleForEnding,
    eInvincibleForGrenade,
}
