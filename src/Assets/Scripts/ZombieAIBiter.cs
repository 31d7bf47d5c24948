/*
 * Grappling zombie: it walks at the hero, fires Biter_Attack1 on entering GrappleTry, then repeats
 * Biter_Attack2 on a cooldown while in the grapple states. Releasing, dying or the GrappleRelease
 * state cancels skills and frees the hero.
 */
using System;
using UnityEngine;

[Serializable]
public class ZombieAIBiter : ZombieAIBase
{
    private float _skill2CoolTime;

    public override void Ready(int initState)
    {
        base.Ready(initState);

        _skill2CoolTime = 0f;
        _zpc.anim.SetBool(hashIsGrapple, false);
    }

    public override void OnDamaged()
    {
        // Kicks always trigger the melee hit; other damage triggers the ranged hit only while idle
        // or walking.
        BeHitParams behit = _zpc.health.beHitParams;

        if(behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        else if(behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            if(_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateWalk)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void OnDie()
    {
        OnGrappleRelease();
    }

    public override void OnGrappleRelease()
    {
        _zpc.skillCommander.CancelAll();

        // The hero is freed only when IsGrapple was set, and then only if it still has the
        // be-grappled status.
        if(_zpc.anim.GetBool(hashIsGrapple))
        {
            _zpc.anim.SetBool(hashIsGrapple, false);

            if (FindHeroPropertyCache() && _hpc.beh.HasStatus(HeroStatus.eHeroStatusBeGrapple))
            {
                _hpc.beh.TryUnGrapple(_zpc);
            }
        }
    }

    public override void ProcessAI()
    {
        if(_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        else if(_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        else if(_baseLayerInfo.fullPathHash == stateGrapple ||
            _baseLayerInfo.fullPathHash == stateGrapple1)
        {
            // Cooldown is counted in seconds; ActivateByName writes the next wait into
            // _skill2CoolTime through its out parameter.
            _skill2CoolTime -= Time.deltaTime;
            if(0f >= _skill2CoolTime)
            {
                _zpc.skillCommander.ActivateByName("Biter_Attack2", out _skill2CoolTime);
            }
        }


        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            if(_baseLayerInfo.fullPathHash  == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            else if(_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            else if(_baseLayerInfo.fullPathHash == stateGrappleTry)
            {
                // Zeroing the cooldown makes Biter_Attack2 start on the first grapple frame. The
                // out value of Biter_Attack1 goes to the shared GCVs.FLOAT_EMPTY and is unused
                // here.
                _skill2CoolTime = 0f;
                _zpc.skillCommander.ActivateByName("Biter_Attack1", out GCVs.FLOAT_EMPTY); 
            }
            else if(_baseLayerInfo.fullPathHash == stateGrapple)
            {
            }
            else if(_baseLayerInfo.fullPathHash == stateGrappleRelease)
            {
                OnGrappleRelease();
            }
        }
    }
 
}
