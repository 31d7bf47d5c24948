/*
 * Runs a boomer zombie's explosion skill: after the base action it resolves the zombie's own fate,
 * then plays the boomer explosion sound and the camera effect. Trigger contacts during the blast
 * go to GHelper.CollideBoomerExplosion.
 */
using UnityEngine;

public class SkillBoomerExplosion : SkillCommand
{
    public GameObject	prefabBoomerHead;
    public float	zombieDamageFactor	= 0.75f;
    public float	ragdollForce		= 30f;

    public override void ActionSkill()
    {
        base.ActionSkill();

        ZombiePropertyCache zpc = transform.parent.parent.GetComponent<ZombiePropertyCache>();

        // 폭파로 인하여, 스스로 죽게 되는 경우.
        if ( zpc.health.IsDead() )
        {
            GameObject      thatObj = Singleton<GameMgr>.Instance.reuseMgr.Use( prefabBoomerHead, zpc.boneHeadTr.position, Quaternion.identity );
            BoomerHead      bc = thatObj.GetComponent<BoomerHead>();
            bc.Ready();
            bc.SetBoomerHealthAmt( zpc.health.maxHealthAmt );

            Rigidbody       rb = thatObj.GetComponent<Rigidbody>();
            GHelper.ActionDropPropItem( rb, 1.5f );
        }
        else
        {
            BeHitParams beHitParams = new BeHitParams();
            beHitParams.dmgOwner1 = GameEnums.eDamageOwnerSuicide;
            beHitParams.dmgAmt = zpc.health.maxHealthAmt;
            beHitParams.force = -1;			// 폭파 그 자체
            beHitParams.impactPos = Vector3.zero;
            beHitParams.impactDir = Vector3.zero;

            zpc.health.OnBeHit( beHitParams );
        }

        // - Sound 도 날린다..
        ZombieSoundBoomer   zsb = zpc.zs as ZombieSoundBoomer;
        // The cue plays only when the zombie's sound component is a ZombieSoundBoomer; other sound
        // types skip it.
        if ( null != zsb )
        {
            zsb.OnExploded();
        }

        // 부머의 폭파 연출
        Singleton<GameMgr>.Instance.cameraMgr.DoAction( GameEnums.eActionCameraBoomerAttaked );
    }

    public override void OnTriggerEnter( Collider c )
    {
        GHelper.CollideBoomerExplosion( this, c );
    }
}
