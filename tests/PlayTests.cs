/*
 * Tests health, bullets and skill commands on GameObjects assembled by hand rather than loaded
 * from a stage. Child, AddModel, MakeZombie and MakeHero build the named children and tagged
 * trigger colliders these components work with, and FireBullet readies a pistol bullet. Hits are
 * delivered in two ways: by calling Health.OnBeHit directly, or by sending OnTriggerEnter to a
 * bullet or skill command with a chosen collider. Tests that build a zombie or hero call
 * GameMgrWithData first. Skill timing is advanced with Engine.RunFor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayTests : EngineTest
    {
        /// <summary>
        /// Creates a named object, sets its tag and parents it under parent. The "Untagged" default
        /// keeps plain children out of the tag-based collider checks.
        /// </summary>
        static GameObject Child(GameObject parent, string name, string tag = "Untagged")
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>
        /// Builds a model under root: an "Anim" child holding the Animator, with "Head" and a
        /// "Body" SkinnedMeshRenderer beneath it.
        /// </summary>
        static void AddModel(GameObject root)
        {
            GameObject anim = Child(root, "Anim");
            anim.AddComponent<Animator>();
            Child(anim, "Head");
            Child(anim, "Body").AddComponent<SkinnedMeshRenderer>();
        }

        static ZombiePropertyCache MakeZombie(int hp)
        {
            GameObject root = new GameObject("Zombie");
            // The root stays inactive while its children and components are added. Unity runs
            // Awake on components added to an inactive object only once the object is activated,
            // so they start with the full hierarchy already present.
            root.SetActive(false);
            AddModel(root);
            // Both colliders are triggers. Only the "MonsterDamage" one is meant to take bullet
            // hits; the bullet tests below expect the "MonsterExistence" one to be ignored.
            Child(root, "ColliderDamage", "MonsterDamage").AddComponent<BoxCollider>().isTrigger = true;
            Child(root, "ColliderExistence", "MonsterExistence").AddComponent<BoxCollider>().isTrigger = true;
            GameObject skills = Child(root, "SkillCommander");
            skills.AddComponent<SkillCommander>();
            // The test names the command "Worker_Attack1" so the skill tests can find it by name.
            Child(skills, "Worker_Attack1").AddComponent<SkillCommand>();
            ZombiePropertyCache zpc = root.AddComponent<ZombiePropertyCache>();
            root.AddComponent<CharacterController>();
            root.AddComponent<ZombieMotor>();
            root.AddComponent<Health>();
            root.SetActive(true);

            // The property block and the Ready calls come after activation, with unit speed and
            // knockback rates and the requested hit points.
            zpc.pty = new ZombieProperty { zombieType = GameEnums.eZombieWalker, velocity = 1f, kbMeleeRte = 1f, kbRangeRte = 1f };
            zpc.motor.Ready(1f, 1f, 1f);
            zpc.health.Ready(hp);
            return zpc;
        }

        static HeroPropertyCache MakeHero(int hp)
        {
            GameObject root = new GameObject("Hero");
            root.SetActive(false);
            AddModel(root);
            // The hero's trigger is tagged "PlayerDamage". The zombie skill test passes this
            // collider to the command's OnTriggerEnter.
            Child(root, "ColliderDamage", "PlayerDamage").AddComponent<CapsuleCollider>().isTrigger = true;
            Child(root, "SkillCommander").AddComponent<SkillCommander>();
            Child(root, "Holster").AddComponent<Holster>();
            HeroPropertyCache hpc = root.AddComponent<HeroPropertyCache>();
            root.AddComponent<HeroBehaviour>();
            root.AddComponent<CharacterController>();
            root.AddComponent<HeroMotor>();
            root.AddComponent<HeroBuff>();
            root.AddComponent<Health>();
            root.SetActive(true);

            hpc.motor.Ready(5f);
            hpc.health.Ready(hp);
            return hpc;
        }

        /// <summary>
        /// Builds a bullet from single-shot pistol range data. Only atk varies, and it comes
        /// through the WeaponLv; the HeroLv is default.
        /// </summary>
        static Bullet FireBullet(int atk)
        {
            var wrd = new WeaponRangeData
            {
                properties = new List<GameEnums> { GameEnums.eGunPistol },
                penRate = -1,
                penOpt = GameEnums.ePenetrationEach,
                crtDmgRate = 2f,
                bullet = 1,
                bulletVelocity = 60,
                range = 15f,
                knockBack = 1f,
                ragdollForce = 5f,
            };
            Bullet bullet = new GameObject("Bullet").AddComponent<Bullet>();
            bullet.Ready(wrd, new WeaponLv { atk = atk }, new HeroLv(), 1);
            return bullet;
        }

        /// <summary>
        /// The hit sequence on 30 health is 20, then 25, then 5. The first hit leaves 10; the
        /// second clamps health to 0 and raises onDie once. The third, landing after death, changes
        /// nothing.
        /// </summary>
        [Fact]
        public void HealthLosesHitsUntilDeathThenIgnoresThem()
        {
            Health health = new GameObject("Health").AddComponent<Health>();
            health.Ready(30);
            var changes = new List<int>();
            int deaths = 0;
            health.onChanged += (h, amt) => changes.Add(amt);
            health.onDie += () => deaths++;

            health.OnBeHit(new BeHitParams { dmgAmt = 20 });
            Assert.Equal(10, health.healthAmt);
            Assert.False(health.IsDead());

            health.OnBeHit(new BeHitParams { dmgAmt = 25, dmgOwner1 = GameEnums.eDamageOwnerKick });
            health.OnBeHit(new BeHitParams { dmgAmt = 5 });

            Assert.Equal(0, health.healthAmt);
            Assert.True(health.IsDead());
            Assert.Equal(1, deaths);
            // The change events carry the damage dealt, -25, rather than the 10 that was actually
            // left. The ignored third hit adds no event.
            Assert.Equal(new[] { -20, -25 }, changes);
            // beHitParams still holds the killing kick, so a hit after death does not overwrite
            // it.
            Assert.Equal(GameEnums.eDamageOwnerKick, health.beHitParams.dmgOwner1);
            Assert.Equal(25, health.beHitParams.dmgAmt);
        }

        /// <summary>
        /// 50 health takes a 10-point hit and drops to 40. A 30-point heal is then capped at 50,
        /// and onChanged reports the real gain of 10.
        /// </summary>
        [Fact]
        public void HealClampsToTheMaximumAndReportsTheGain()
        {
            Health health = new GameObject("Health").AddComponent<Health>();
            health.Ready(50);
            health.OnBeHit(new BeHitParams { dmgAmt = 10 });
            int gained = 0;
            health.onChanged += (h, amt) => gained = amt;

            health.Heal(30);

            Assert.Equal(50, health.healthAmt);
            Assert.Equal(10, gained);
        }

        /// <summary>
        /// Invincibility is counted: two Invincible calls and one NoInvincible still leave it on. A
        /// hit is then ignored, and only the second NoInvincible lets the next hit through (40 to
        /// 30).
        /// </summary>
        [Fact]
        public void InvincibilityIsCountedUntilEverySourceEnds()
        {
            Health health = new GameObject("Health").AddComponent<Health>();
            health.Ready(40);
            health.Invincible();
            health.Invincible();
            health.NoInvincible();

            health.OnBeHit(new BeHitParams { dmgAmt = 10 });
            Assert.True(health.isInvincible);
            Assert.Equal(40, health.healthAmt);

            health.NoInvincible();
            health.OnBeHit(new BeHitParams { dmgAmt = 10 });
            Assert.False(health.isInvincible);
            Assert.Equal(30, health.healthAmt);
        }

        [Fact]
        public void DamageFormListenersAddPumpingDamageBeforeItIsApplied()
        {
            Health health = new GameObject("Health").AddComponent<Health>();
            health.Ready(100);
            // Each listener can add extra damage to the form before it is applied. Here it adds
            // half of base: 20 + 10 = 30, so health drops from 100 to 70, and the stored hit
            // reports 30.
            health.onDamageForm += form => form.pumpingDamage = form.baseDamage / 2;

            health.OnBeHit(new BeHitParams { dmgAmt = 20 });

            Assert.Equal(70, health.healthAmt);
            Assert.Equal(30, health.beHitParams.dmgAmt);
            Assert.True(health.GetDecHPRatePerSec() > 0f);
        }

        /// <summary>
        /// A 25-attack bullet hits the MonsterDamage trigger of a 100-health zombie. Health drops
        /// to 75, the bullet and pistol are recorded as the owners, the bullet ends and the zombie
        /// is knocked back.
        /// </summary>
        [Fact]
        public void BulletTriggerOnMonsterDamageHitsTheZombieHealth()
        {
            GameMgrWithData();
            ZombiePropertyCache zpc = MakeZombie(100);
            Bullet bullet = FireBullet(25);

            // SendMessage calls the bullet's OnTriggerEnter directly with the zombie's collider,
            // with no physics step needed.
            bullet.SendMessage("OnTriggerEnter", zpc.transform.Find("ColliderDamage").GetComponent<Collider>());

            Assert.Equal(75, zpc.health.healthAmt);
            Assert.Equal(GameEnums.eDamageOwnerBullet, zpc.health.beHitParams.dmgOwner1);
            Assert.Equal(GameEnums.eGunPistol, zpc.health.beHitParams.dmgOwner2);
            Assert.True(bullet.isEnded);
            Assert.True(zpc.motor.isKnockback);
        }

        [Fact]
        public void BulletPassesCollidersThatAreNotMonsterDamage()
        {
            GameMgrWithData();
            ZombiePropertyCache zpc = MakeZombie(100);
            Bullet bullet = FireBullet(25);

            bullet.SendMessage("OnTriggerEnter", zpc.transform.Find("ColliderExistence").GetComponent<Collider>());

            Assert.Equal(100, zpc.health.healthAmt);
            Assert.False(bullet.isEnded);
        }

        /// <summary>
        /// A 40-attack bullet kills a 30-health zombie. A second bullet sent to the same collider
        /// afterwards must not end, so it flies on, and onDie must have fired only once.
        /// </summary>
        [Fact]
        public void KilledZombieDiesOnceAndFurtherBulletsFlyThrough()
        {
            GameMgrWithData();
            ZombiePropertyCache zpc = MakeZombie(30);
            int deaths = 0;
            zpc.health.onDie += () => deaths++;
            Collider target = zpc.transform.Find("ColliderDamage").GetComponent<Collider>();

            FireBullet(40).SendMessage("OnTriggerEnter", target);
            Bullet late = FireBullet(40);
            late.SendMessage("OnTriggerEnter", target);

            Assert.True(zpc.health.IsDead());
            Assert.Equal(1, deaths);
            Assert.False(late.isEnded);
        }

        /// <summary>
        /// Init must run before a command can be found or activated by name. Activation returns
        /// true, reports maxCoolTime, fires onBeginCmd at once and holds movement, while
        /// onActiveCmd waits for delayTime. During the cool time a second activation returns false
        /// with the time left.
        /// </summary>
        [Fact]
        public void SkillCommanderRunsACommandAfterItsDelayAndHoldsItForTheCoolTime()
        {
            GameMgrWithData();
            ZombiePropertyCache zpc = MakeZombie(100);
            zpc.skillCommander.Init();
            SkillCommand cmd = zpc.skillCommander.GetSkillCommand<SkillCommand>("Worker_Attack1");
            int begun = 0, active = 0;
            cmd.onBeginCmd += sc => begun++;
            cmd.onActiveCmd += sc => active++;

            Assert.True(zpc.skillCommander.ActivateByName("Worker_Attack1", out float coolTime));
            Assert.Equal(cmd.skillData.maxCoolTime, coolTime);
            Assert.Equal(1, begun);
            Assert.Equal(0, active);
            Assert.True(zpc.skillCommander.isHoldMove);

            Assert.False(zpc.skillCommander.ActivateByName("Worker_Attack1", out float left));
            Assert.True(left > 0f);

            Engine.RunFor(cmd.skillData.delayTime + 0.05f);
            Assert.Equal(1, active);

            // After the delay plus a full maxCoolTime more, the cool time is over and the same
            // command can be activated again.
            Engine.RunFor(cmd.skillData.maxCoolTime);
            Assert.True(zpc.skillCommander.ActivateByName("Worker_Attack1", out coolTime));
        }

        [Fact]
        public void CancelBeforeTheDelayStopsTheCommand()
        {
            GameMgrWithData();
            ZombiePropertyCache zpc = MakeZombie(100);
            zpc.skillCommander.Init();
            SkillCommand cmd = zpc.skillCommander.GetSkillCommand<SkillCommand>("Worker_Attack1");
            int active = 0;
            cmd.onActiveCmd += sc => active++;

            // GCVs.FLOAT_EMPTY serves as the out target when the returned cool time is not needed.
            zpc.skillCommander.ActivateByName("Worker_Attack1", out GCVs.FLOAT_EMPTY);
            // Cancelling inside the delay must stop onActiveCmd from ever firing and must release
            // the movement hold.
            zpc.skillCommander.CancelAll();
            Engine.RunFor(cmd.skillData.delayTime + 0.1f);

            Assert.Equal(0, active);
            Assert.False(zpc.skillCommander.isHoldMove);
            // An unknown command name returns false instead of running anything.
            Assert.False(zpc.skillCommander.ActivateByName("Unknown_Attack", out GCVs.FLOAT_EMPTY));
        }

        [Fact]
        public void ZombieSkillHitsTheHeroOnlyWhileItIsLive()
        {
            GameMgrWithData();
            HeroPropertyCache hpc = MakeHero(100);
            ZombiePropertyCache zpc = MakeZombie(100);
            zpc.skillCommander.Init();
            SkillCommand cmd = zpc.skillCommander.GetSkillCommand<SkillCommand>("Worker_Attack1");
            int hits = 0;
            cmd.onHitCmd += sc => hits++;
            Collider heroDamage = hpc.transform.Find("ColliderDamage").GetComponent<Collider>();

            zpc.skillCommander.ActivateByName("Worker_Attack1", out GCVs.FLOAT_EMPTY);
            // A touch before delayTime has passed must not hurt the hero.
            cmd.OnTriggerEnter(heroDamage);
            Assert.Equal(100, hpc.health.healthAmt);

            // After the delay, one touch costs the hero exactly the skill's atk, and onHitCmd
            // fires once.
            Engine.RunFor(cmd.skillData.delayTime + 0.02f);
            cmd.OnTriggerEnter(heroDamage);

            Assert.Equal(100 - cmd.skillData.atk, hpc.health.healthAmt);
            Assert.Equal(1, hits);
        }
    }
}
