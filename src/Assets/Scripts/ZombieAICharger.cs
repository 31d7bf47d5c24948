/*
 * Charging zombie: entering Attack fires Charger_Attack1 and calls TryOverlap, and it moves
 * forward while in Attack. Large health losses during a charge trigger the melee-hit stagger, and
 * for pumpingTime seconds after entering BeHitMelee, PumpingDamage adds bonus damage to incoming
 * hits.
 */
using System;
using UnityEngine;

[Serializable]
public class ZombieAICharger : ZombieAIBase
{
    public float decHpRate = 0.12f;

    public float pumpingRate;
    public float pumpingTime = 1f;
    private float pumpingBeginTime;

    private int _lastDecHPMark;

    public override void DownAwake()
    {
        // Subscribed once here, after base Awake has set _zpc.
        _zpc.health.onDamageForm += PumpingDamage;
    }

    public override void Ready(int initState)
    {
        base.Ready(initState);

        _lastDecHPMark = _zpc.health.maxHealthAmt;
    }

    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;

        if(behit.dmgOwner1 == GameEnums.eDamageOwnerKick && _baseLayerInfo.fullPathHash == stateAttack)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }

        // Compares health lost since the last mark with decHpRate of max health. Example: max
        // 1000, mark 1000, health 870: 130/1000 = 0.13 > 0.12, so a charge is interrupted and the
        // mark moves to 870. The mark moves even when not attacking.
        if (decHpRate < (float)(_lastDecHPMark - _zpc.health.healthAmt)
            / _zpc.health.maxHealthAmt
            )
        {
            
            if(_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.anim.SetTrigger(hashIsBeHitMelee);
            }

            _lastDecHPMark = _zpc.health.healthAmt;
        }

        _zpc.anim.SetFloat(hashDecHPRatePerSec, _zpc.health.GetDecHPRatePerSec());
    }

    public void PumpingDamage(DamageForm damageForm)
    {
        // Outside the window pumpingDamage is left unchanged. Example: baseDamage 30 with
        // pumpingRate 0.5 gives 15.
        if (pumpingTime < Time.time - pumpingBeginTime)
            return;

        damageForm.pumpingDamage = Mathf.CeilToInt(damageForm.baseDamage * pumpingRate);

    }

    public override void ProcessAI()
    {
        _zpc.anim.SetBool(hashIsFaceToHero, _isFaceToHero);
        
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            // Sets the parameter again so the Animator sees the turn in the same frame.
            if(TryTurnHeroDir())
                _zpc.anim.SetBool(hashIsFaceToHero, true);
        }
        else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
        {
            if(0f < _zpc.anim.GetFloat(hashDecHPRatePerSec))
            {
                _zpc.anim.SetFloat(hashDecHPRatePerSec, 0f);
            }
        }
        else if (_baseLayerInfo.fullPathHash == stateAttack)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        

        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            else if (_baseLayerInfo.fullPathHash == stateScreamLong ||
                _baseLayerInfo.fullPathHash == stateScreamShort)
            {
            }
            else if(_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
                pumpingBeginTime = Time.time;
            }
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Charger_Attack1", out GCVs.FLOAT_EMPTY);

                _zpc.beh.TryOverlap();
            } 

            // Entering any state other than Attack separates again.
            if (_baseLayerInfo.fullPathHash != stateAttack)
                _zpc.beh.TrySeparate();
        }
        

    }

}
