/*
 * Turns collisions during play into damage. Each Collide method finds the hero or zombie behind a
 * collider by its tag and fills a BeHitParams with damage, force, impact point and a left-or-right
 * direction. It then passes these to HitZombie or HitHero, which apply knockback and then the hit.
 * Damage dealt by the hero goes through HeroAtk, which raises it when a power skull buff is active
 * and rounds up; HitHero cuts incoming damage when a gear buff is active. The methods that return
 * bool report whether a hit landed. The file also holds helpers that play particle effects and
 * toss dropped items.
 */
using System.Collections;
using UnityEngine;

public static partial class GHelper
{
    /// <summary>
    /// Returns 1, -1 or 0 for positive, negative or zero; NaN gives 0 because both comparisons
    /// fail.
    /// </summary>
    public static int CheckSign(this float v)
    {
        if (0f < v)
        {
            return 1;
        }
        if (0f > v)
        {
            return -1;
        }
        return 0;
    }

    public static void ActionDropPropItem(Rigidbody rb, float power = 1f)
    {
        // Makes the body physical and clears its motion, so the impulse alone sets the toss: 5 up
        // and a random -1..1 sideways, both scaled by power.
        rb.isKinematic = false;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.AddForce(new Vector3(MT19937.Range(-1f, 1f), 5f, 0f) * power, ForceMode.Impulse);
    }

    public static void PlayByParticleSystem(GameObject go, Transform parent)
    {
        if (null == go)
        {
            return;
        }

        go.transform.SetParent(parent);

        // Collects the longest main duration over all child systems, inactive ones included, and
        // whether any of them loops.
        float duration = 0f;
        bool isLoop = false;
        ParticleSystem[] systems = go.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in systems)
        {
            ps.Play();
            duration = Mathf.Max(duration, ps.main.duration);
            isLoop |= ps.main.loop;
        }

        // With no systems, or with any looping system, the object keeps playing and is never
        // handed to reuseMgr.Disuse by a timer.
        if (0 == systems.Length || isLoop)
        {
            return;
        }

        // Reuses one ParticleDisuser per object; DisuseAfter restarts its timer, so replaying the
        // effect resets the countdown.
        ParticleDisuser disuser = go.GetComponent<ParticleDisuser>();
        if (null == disuser)
        {
            disuser = go.AddComponent<ParticleDisuser>();
        }
        disuser.DisuseAfter(duration);
    }

    public static void CollidePlayerBullet(Bullet b, Collider c)
    {
        ZombiePropertyCache zpc = FindZombie(c);
        if (null == zpc || zpc.health.IsDead())
        {
            return;
        }

        int goID = zpc.gameObject.GetInstanceID();
        if (b.IsPenetrationTarget(goID))
        {
            return;
        }

        BeHitParams p = new BeHitParams();
        // Crit rate is on a 0..999 scale: a weapon crtRate of 150 plus a hero critical of 50 crits
        // when the roll is below 200, a 20% chance.
        p.isCritical = MT19937.Range(0, 1000) < b.wrd.crtRate + b.heroLv.critical;
        p.dmgOwner1 = GameEnums.eDamageOwnerBullet;
        p.dmgOwner2 = b.wrd.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd);
        // Crit damage multiplies the weapon level's atk before HeroAtk applies buffs and rounds
        // up; for example, atk 10 with crtDmgRate 1.5 gives 15.
        p.dmgAmt = HeroAtk(b.wlv.atk * (p.isCritical ? b.wrd.crtDmgRate : 1f));
        p.force = b.wrd.ragdollForce;
        p.impactPos = b.transform.position;
        p.impactDir = b.transform.forward;
        p.isPenetration = b.TryPenetrate(goID);

        HitZombie(zpc, p, b.wrd.knockBack, MotorBase.knockbackRange);
    }

    public static void CollidePlayerMelee(AttackMeleeBox box, Collider c)
    {
        MeleeWeapon melee = box.melee;
        // The hit direction is only the sign of the weapon parent's facing on x, so a melee hit
        // pushes left or right.
        Vector3 dir = new Vector3(CheckSign(melee.transform.parent.forward.x), 0f, 0f);

        // Zombie bodies take damage and knockback. Other colliders are checked for a thrown
        // projectile and then for a boomer head, and these are batted away instead.
        if (c.CompareTag("MonsterDamage"))
        {
            ZombiePropertyCache zpc = FindZombie(c);
            if (null == zpc || zpc.health.IsDead())
            {
                return;
            }

            BeHitParams p = new BeHitParams();
            p.dmgOwner1 = GameEnums.eDamageOwnerKick;
            p.dmgAmt = HeroAtk(melee.atk);
            p.force = melee.property.ragdollForce;
            p.impactPos = c.transform.position;
            p.impactDir = dir;

            HitZombie(zpc, p, melee.knockBack, MotorBase.knockbackMelee);
            melee.OnResult(zpc.pty.zombieType, zpc.gameObject);
            return;
        }

        // Targets that are not zombies are pushed diagonally up and away, scaled by knockBack;
        // facing right with knockBack 3 gives (3, 3, 0).
        Vector3 impulse = (dir + Vector3.up) * melee.knockBack;

        ThrowerProjectile tp = c.GetComponentInParent<ThrowerProjectile>();
        if (null != tp)
        {
            if (tp.TryBeHit(impulse))
            {
                melee.OnResult(GameEnums.eThrowerProjectile, tp.gameObject);
            }
            return;
        }

        BoomerHead head = c.GetComponentInParent<BoomerHead>();
        if (null != head)
        {
            head.TryThrowByMelee(impulse);
            melee.OnResult(GameEnums.eZombieBoomer, head.gameObject);
        }
    }

    public static void CollideGrenadeExplosion(Grenade g, Collider c)
    {
        ZombiePropertyCache zpc = FindZombie(c);
        if (null == zpc || zpc.health.IsDead())
        {
            return;
        }

        BeHitParams p = new BeHitParams();
        p.dmgOwner1 = GameEnums.eDamageOwnerGrenade;
        p.dmgAmt = HeroAtk(g.atk);
        p.force = g.force;
        p.impactPos = g.transform.position;
        p.impactDir = DirX(g.transform, zpc.transform);

        HitZombie(zpc, p, g.knockback, MotorBase.knockbackRange);
        g.SetExploded(true);

        // Checked after the hit, so slow motion is tried only when this grenade's damage killed a
        // zombie that was alive before.
        if (zpc.health.IsDead())
        {
            g.TrySlowMotion(1);
        }
    }

    public static void CollideBoomerExplosion(SkillBoomerExplosion s, Collider c)
    {
        BeHitParams p = new BeHitParams();
        p.dmgOwner1 = GameEnums.eDamageOwnerBoomerExplosion;
        p.force = s.ragdollForce;
        p.impactPos = s.transform.position;

        // A hero in range takes the skill's fixed atk. Any other collider may instead be a zombie
        // caught in the blast.
        HeroPropertyCache hpc = FindHero(c);
        if (null != hpc)
        {
            p.dmgAmt = s.skillData.atk;
            p.impactDir = DirX(s.transform, hpc.transform);
            HitHero(hpc, p, s.skillData.knockBack);
            return;
        }

        // The owning boomer sits two levels above the skill's transform. It is excluded so the
        // blast does not hit itself.
        ZombiePropertyCache owner = s.transform.parent.parent.GetComponent<ZombiePropertyCache>();
        ZombiePropertyCache zpc = FindZombie(c);
        if (null == zpc || zpc == owner)
        {
            return;
        }

        // Zombies take a share of the owner's max health, rounded up; 100 max health with a factor
        // of 0.25 gives 25.
        p.dmgAmt = Mathf.CeilToInt(owner.health.maxHealthAmt * s.zombieDamageFactor);
        p.impactDir = DirX(s.transform, zpc.transform);
        HitZombie(zpc, p, s.skillData.knockBack, MotorBase.knockbackRange);
    }

    public static void CollideBoomerHead(BoomerHead h, Collider c)
    {
        ZombiePropertyCache zpc = FindZombie(c);
        if (null == zpc)
        {
            return;
        }

        BeHitParams p = new BeHitParams();
        p.dmgOwner1 = GameEnums.eDamageOwnerBoomerExplosion;
        p.dmgOwner2 = GameEnums.eDamageOwnerKick;
        // Splash damage is the boomer's health times splashDamageRate, rounded up; 45 × 0.5 = 22.5
        // gives 23.
        p.dmgAmt = Mathf.CeilToInt(h.boomerHealthAmt * h.splashDamageRate);
        p.force = h.ragdollForce;
        p.impactPos = h.transform.position;
        p.impactDir = DirX(h.transform, zpc.transform);

        HitZombie(zpc, p, h.knockBack, MotorBase.knockbackRange);
    }

    public static bool CollideThrowerProjectile(ThrowerProjectile tp, Collider c)
    {
        BeHitParams p = new BeHitParams();
        p.impactPos = tp.transform.position;
        p.force = tp.sd.knockBack;

        // At processStep 1 the projectile hits zombies with monsterDamage. At any other step it
        // hits the hero with characterDamage.
        if (1 == tp.processStep)
        {
            ZombiePropertyCache zpc = FindZombie(c);
            if (null == zpc || zpc.health.IsDead())
            {
                return false;
            }

            p.dmgOwner1 = GameEnums.eDamageOwnerKick;
            p.dmgOwner2 = GameEnums.eDamageOwnerGrenade;
            p.dmgAmt = tp.monsterDamage;
            p.impactDir = DirX(tp.transform, zpc.transform);
            HitZombie(zpc, p, tp.sd.knockBack, MotorBase.knockbackRange);
            return true;
        }

        HeroPropertyCache hpc = FindHero(c);
        if (null == hpc)
        {
            return false;
        }

        p.dmgAmt = tp.characterDamage;
        p.impactDir = DirX(tp.transform, hpc.transform);
        HitHero(hpc, p, tp.sd.knockBack);
        return true;
    }

    public static bool CollideSpike(BarrierAttack b, Collider c)
    {
        BeHitParams p = new BeHitParams();
        p.force = b.atkPower;
        p.impactPos = b.transform.position;

        // A hero takes atkForPlayer and a zombie takes atkForMonster; the return value says
        // whether a hit landed.
        HeroPropertyCache hpc = FindHero(c);
        if (null != hpc)
        {
            p.dmgAmt = b.atkForPlayer;
            p.impactDir = DirX(b.transform, hpc.transform);
            return HitHero(hpc, p, b.knockBack);
        }

        ZombiePropertyCache zpc = FindZombie(c);
        if (null != zpc)
        {
            p.dmgAmt = b.atkForMonster;
            p.impactDir = DirX(b.transform, zpc.transform);
            return HitZombie(zpc, p, b.knockBack, MotorBase.knockbackMelee);
        }
        return false;
    }

    public static bool CollideZombieSkill(SkillCommand sc, ZombiePropertyCache owner, Collider c)
    {
        HeroPropertyCache hpc = FindHero(c);
        if (null == hpc)
        {
            return false;
        }

        BeHitParams p = new BeHitParams();
        p.dmgOwner1 = owner.pty.zombieType;
        p.dmgAmt = sc.skillData.atk;
        p.force = sc.skillData.knockBack;
        p.impactPos = sc.transform.position;
        p.impactDir = DirX(owner.transform, hpc.transform);
        return HitHero(hpc, p, sc.skillData.knockBack);
    }

    public static bool CollideHeroSkill(SkillCommand sc, HeroPropertyCache owner, Collider c)
    {
        ZombiePropertyCache zpc = FindZombie(c);
        if (null == zpc)
        {
            return false;
        }

        BeHitParams p = new BeHitParams();
        // Hero skills reuse the kick and grenade owner tags, and their damage goes through HeroAtk
        // like other damage dealt by the hero.
        p.dmgOwner1 = GameEnums.eDamageOwnerKick;
        p.dmgOwner2 = GameEnums.eDamageOwnerGrenade;
        p.dmgAmt = HeroAtk(sc.skillData.atk);
        p.force = sc.skillData.knockBack;
        p.impactPos = sc.transform.position;
        p.impactDir = DirX(owner.transform, zpc.transform);
        return HitZombie(zpc, p, sc.skillData.knockBack, MotorBase.knockbackMelee);
    }

    static ZombiePropertyCache FindZombie(Collider c)
    {
        // Only colliders tagged MonsterDamage count. The cache is read from their parent, so the
        // damage collider must be a direct child of the zombie object.
        if (false == c.CompareTag("MonsterDamage"))
        {
            return null;
        }
        return c.transform.parent.GetComponent<ZombiePropertyCache>();
    }

    static HeroPropertyCache FindHero(Collider c)
    {
        if (false == c.CompareTag("PlayerDamage"))
        {
            return null;
        }
        return c.transform.parent.GetComponent<HeroPropertyCache>();
    }

    static Vector3 DirX(Transform from, Transform to)
    {
        // Gives the sign of the horizontal offset from one transform to the other; objects at
        // equal x give a zero vector.
        return new Vector3(CheckSign(to.position.x - from.position.x), 0f, 0f);
    }

    static int HeroAtk(float atk)
    {
        HeroPropertyCache hpc = Singleton<GameMgr>.Instance.heroPropertyCache;
        if (null != hpc)
        {
            BuffPowerSkull powerSkull = hpc.heroBuff.GetBuff<BuffPowerSkull>(HeroBuffTypes.ePowerSkull);
            if (null != powerSkull && powerSkull.enable)
            {
                // For example, atk 10 with addedAtkRate 0.2 gives 12.
                atk *= 1f + powerSkull.addedAtkRate;
            }
        }
        return Mathf.CeilToInt(atk);
    }

    static bool HitZombie(ZombiePropertyCache zpc, BeHitParams p, float knockBack, int knockbackType)
    {
        if (zpc.health.IsDead())
        {
            return false;
        }
        // Knockback is applied before OnBeHit, so the motor is pushed even when this hit kills the
        // zombie.
        zpc.motor.Knockback(knockBack, p.impactDir.x, knockbackType);
        zpc.health.OnBeHit(p);
        return true;
    }

    static bool HitHero(HeroPropertyCache hpc, BeHitParams p, float knockBack)
    {
        // Dead or invincible heroes take neither the hit nor the knockback.
        if (hpc.health.IsDead() || hpc.health.isInvincible)
        {
            return false;
        }

        BuffGear gear = hpc.heroBuff.GetBuff<BuffGear>(HeroBuffTypes.eGear);
        if (null != gear && gear.enable)
        {
            // Gear cuts damage by its rate, rounded up; 25 with rate 0.3 gives 17.5, which becomes
            // 18.
            p.dmgAmt = Mathf.CeilToInt(p.dmgAmt * (1f - gear.rate));
        }

        // Heroes always use the melee knockback type, whatever hit them.
        hpc.motor.Knockback(knockBack, p.impactDir.x, MotorBase.knockbackMelee);
        hpc.health.OnBeHit(p);
        return true;
    }
}
