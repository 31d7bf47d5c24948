/*
 * On touching a collider tagged PlayerDamage, offers the hero on that collider's parent a grapple
 * by this skill's grandparent zombie, with getDist and releaseCnt, and sets the grapple animation
 * flag only if accepted.
 */
using UnityEngine;

public class SkillBiterGrappleTry : SkillCommand
{
    public int	releaseCnt	= 10;
    public float	getDist		= 1f;

    public override void OnTriggerEnter( Collider c )
    {
        if ( c.CompareTag( "PlayerDamage" ) )
        {
            HeroPropertyCache   hpc = c.transform.parent.GetComponent<HeroPropertyCache>();
            ZombiePropertyCache zpc = transform.parent.parent.GetComponent<ZombiePropertyCache>();

            if ( hpc.beh.TryGrapple( zpc, getDist, releaseCnt ) )
            {
                zpc.anim.SetBool( ZombieAIBase.hashIsGrapple, true );
            }
        }
    }
}
