/*
 * Pooled projectile lobbed at a target point. Ready resets it, TryThrowToTarget launches it and
 * marks the landing point with a danger zone, and processStep tracks its life: -1 in flight, 0
 * after first touching terrain, 1 after TryBeHit knocked it away. Disuse explodes it, raises
 * onDisuse and returns it and its danger zone to the reuse pool.
 */
using System;
using UnityEngine;

[Serializable]
public class ThrowerProjectile : MonoBehaviour
{
    public int characterDamage = 20;

    public float inverseAtkRate = 0.5f;

    public event Action<ThrowerProjectile> onDisuse = (ThrowerProjectile a) => { };
    public event Action<ThrowerProjectile> onBeHit = (ThrowerProjectile a) => { };

    public int monsterDamage { get; private set; }

    public int processStep { get; private set; }

    public SkillData sd { get; private set; }
    public ThrowerProjectileAttack tpa { get; private set; }

    public GameObject prefabExplosion;
    public GameObject prefabDangerZone;
    private GameObject goDangerZone;

    private Rigidbody rigid;

    public AudioClip audioExplosion;

    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        tpa = GetComponentInChildren<ThrowerProjectileAttack>();
    }

    /// <summary>
    /// Run before each throw, since a pooled instance keeps velocity and state from its last use.
    /// </summary>
    public void Ready(SkillData whichSkillData, Vector3 beginPos, int monsterHP)
    {
        goDangerZone = null;

        processStep = -1;
        tpa.gameObject.SetActive(true);

        sd = whichSkillData;

        // Example: monsterHP 45 with inverseAtkRate 0.5 gives 22.5, rounded up to 23.
        monsterDamage = Mathf.CeilToInt(monsterHP * inverseAtkRate);

        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
        rigid.inertiaTensorRotation = Quaternion.identity;

        rigid.isKinematic = true;
        transform.position = beginPos;
        rigid.isKinematic = false;
    }

    public void TryThrowToTarget(Vector3 targetPosition, float vx)
    {

        float distX = Mathf.Abs(targetPosition.x - transform.position.x);
        // Horizontal speed vx is fixed, so flight time is distX / vx; vx must be positive, and a
        // target straight above or below gives time 0 and a non-finite vy.
        float time = distX / vx;

        float gy = -Physics.gravity.y;
        // Solves dy = vy·t − ½g·t² for vy. Example: distX 10, vx 5, same height: t 2, vy =
        // 0.5·9.81·4 / 2 ≈ 9.81.
        float vy = (targetPosition.y - transform.position.y + 0.5f * gy * time * time) / time;

        float dirx = targetPosition.x <= transform.position.x ? -1 : 1;

        // Impulse mode divides by the body's mass, so vx and vy become the launch velocity only at
        // mass 1.
        rigid.AddForce(vx * dirx, vy, 0, ForceMode.Impulse);
        rigid.AddTorque(UnityEngine.Random.rotationUniform.eulerAngles);


        // Looks 1000 units down from the target and puts the danger zone at the first Terrain hit
        // in the returned array; with no Terrain hit no zone is placed.
        RaycastHit[] rhits = Physics.RaycastAll(targetPosition, Vector3.down, 1000f);
        foreach (RaycastHit h in rhits)
        {
            if (h.transform.CompareTag("Terrain"))
            {
                goDangerZone = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabDangerZone, h.point, Quaternion.identity);

                GHelper.PlayByParticleSystem(goDangerZone, Singleton<GameMgr>.Instance.parentMgr.etcParent);

                break;
            }
        }
    }

    private void OnCollisionEnter(Collision c)
    {
        if (c.transform.CompareTag("Terrain"))
        {
            // First terrain contact makes the projectile hittable and removes the marker.
            if (-1 == processStep)
            {
                processStep = 0;

                DisuseDamageZone();
            }
            else if (1 == processStep)
            {
                DisuseDamageZone();
            }
        }
    }

    public bool TryBeHit(Vector3 dir)
    {
        // Only a landed projectile can be hit, and only once; step 1 makes later calls return
        // false.
        if (0 == processStep)
        {
            processStep = 1;

            rigid.AddForce(dir, ForceMode.Impulse);

            if (null != onBeHit)
                onBeHit(this);

            return true;
        }

        return false;
    }

    public void Disuse()
    {
        GameObject goEX = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabExplosion, transform.position, transform.rotation);

        GHelper.PlayByParticleSystem(goEX, Singleton<GameMgr>.Instance.parentMgr.etcParent);

        SoundMarker smarker = Singleton<GameMgr>.Instance.soundMgr.FindSource(audioExplosion);
        SoundMgr.PlaySound(gameObject, smarker, true);

        DisuseDamageZone();

        if (null != onDisuse)
            onDisuse(this);

        Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);

    }

    public void DisuseDamageZone()
    {
        if (null != goDangerZone)
        {
            Singleton<GameMgr>.Instance.reuseMgr.Disuse(goDangerZone);
            goDangerZone = null;
        }
    }
}
