/*
 * Crawling zombie whose capsule collider is resized by state: on entering BeHitMelee it becomes
 * _standHeight tall, and entering any other state shrinks it back to _normalHeight. It turns
 * toward the hero when idle, walks forward while walking, and fires Crawler_Attack1 on entering
 * Attack.
 */
using System;
using UnityEngine;

[Serializable]
public class ZombieAICrawler : ZombieAIBase
{
    public CapsuleCollider capsuleCollider;

    public float _standHeight = 2f;
    public float _normalHeight = 0.1f;

    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;

        if(behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        else if(behit.dmgOwner1 == GameEnums.eDamageOwnerBullet)
        {
            if(_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateBeHitMelee ||
                _baseLayerInfo.fullPathHash == stateWalk)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void ProcessAI()
    {
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        else if(_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }


        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Crawler_Attack1", out GCVs.FLOAT_EMPTY); 
            }
            else if(_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                capsuleCollider.height = _standHeight;
                Vector3 center = capsuleCollider.center;
                // Centers the capsule at half its height; _standHeight 2 gives center y 1.
                center.y = _standHeight * 0.5f;
                capsuleCollider.center = center;

                _zpc.skillCommander.CancelAll();
            }

            if(_baseLayerInfo.fullPathHash != stateBeHitMelee)
            {
                capsuleCollider.height = _normalHeight;
                Vector3 center = capsuleCollider.center;
                // Center y goes to a fixed 0.5 whatever _normalHeight is.
                center.y = 0.5f;
                capsuleCollider.center = center;
            }
        }
    }
}
