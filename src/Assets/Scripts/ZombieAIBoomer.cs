/*
 * Zombie that walks toward the hero and runs the Boomer_Attack1 skill both on entering its Attack
 * state and on death; a melee hit cancels its skills.
 */
using System;
using UnityEngine;

[Serializable]
public class ZombieAIBoomer : ZombieAIBase
{

    public override void OnDamaged()
    {
        // Kicks always trigger the melee hit; other damage triggers the ranged hit only while idle
        // or walking.
        BeHitParams behit = _zpc.health.beHitParams;

        if(behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            if (_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateWalk)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void OnDie()
    {
        base.OnDie();
        
        // The skill runs on death only if health confirms the zombie is dead.
        if(_zpc.health.IsDead())
        {
            _zpc.skillCommander.ActivateByName("Boomer_Attack1", out GCVs.FLOAT_EMPTY);
        }
    }

    public override void ProcessAI()
    {
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        else if (_baseLayerInfo.fullPathHash == stateSpecialMove1)
        {
        }
        else if (_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }

        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            if(_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Boomer_Attack1", out GCVs.FLOAT_EMPTY);
            }
            else if(_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
        }
    }

}
