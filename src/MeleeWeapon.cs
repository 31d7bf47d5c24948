/*
 * Runs a melee kick with three timers counted down each frame: coolTime gates reuse, moveHoldTime
 * is reported through isHold, and delayTime followed by lifeTime controls when the MeleeBox child
 * hitbox is active. SetPropertyByID must run before TryKick, because TryKick reads property. The
 * hitbox is handed this component in Start and reports hits back through OnResult.
 */
using UnityEngine;
using System;

public class MeleeWeapon : MonoBehaviour {

    public event Action onBegin = () => { /* default*/ };
    public event Action onEnd = () => { /* default*/ };
    public event Action<GameEnums, GameObject> onResult = (a, b) => { /* default*/ };
    
    public Transform backPos, frontPos;
    Transform _attackPos;

    public float maxCoolTime { get; private set; }
    float coolTime;
    public float maxMoveHoldTime { get; private set; }
    float moveHoldTime;
    public bool isHold { get { return (0f < moveHoldTime); } }

    public int atk { get; private set; }
    public float knockBack { get; private set; }
    public float knockBackRange { get; private set; }

    public WeaponMeleeData property { get; private set; }

	HeroPropertyCache _hpc;
	GameObject _meleeBox;

    float lifeTime;
    float delayTime;

    void Awake() {
		_hpc = transform.parent.GetComponentInChildren<HeroPropertyCache>();
        knockBack = 1f;
        knockBackRange = 0f;
    }

	// Use this for initialization
	void Start () {
        _meleeBox = transform.Find("MeleeBox").gameObject;
        _meleeBox.SetActive(false);

        AttackMeleeBox meleeBox = _meleeBox.GetComponent<AttackMeleeBox>();
        meleeBox.SetProperty(this);
    }

    /// <summary>
    /// Attack is the weapon's atk plus the hero level's meleeAtk. Cooldown is raised to at least
    /// delay plus life, so coolTime 0.5 with delay 0.2 and life 0.4 becomes 0.6, and a new kick
    /// cannot start while the hitbox is still pending or active.
    /// </summary>
    public void SetPropertyByID(int id) {     
        property = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponMeleeData>(id);
        
        maxMoveHoldTime = property.moveHoldTime;
        atk             = property.atk + _hpc.lv.meleeAtk;
        maxCoolTime     = property.coolTime;
        if (maxCoolTime < property.lifeTime + property.delayTime) {
            maxCoolTime = property.lifeTime + property.delayTime;
        }
        knockBack       = property.knockBack;
        knockBackRange  = property.knockBackRange;
        lifeTime = 0f;
    }

    /// <summary>
    /// Reports front until a kick has set an attack position.
    /// </summary>
    public bool IsFront() {
        if (null == _attackPos) {
            return true;
        }
        return (_attackPos == frontPos);
    }

    /// <summary>
    /// Clears every timer and turns the hitbox off directly, without raising onEnd.
    /// </summary>
    public void ResetCoolTime() {
        coolTime = 0f;
        moveHoldTime = 0f;
        delayTime = 0f;
        if (_meleeBox.activeSelf) {
            _meleeBox.SetActive(false);
        }
    }

    public bool CanUse() {
        return (0f >= coolTime);   
    }
    
    public void OnResult(GameEnums gameEnum, GameObject goTarget) {
        if (null != onResult) {
            onResult(gameEnum, goTarget);
        }
    }

    /// <summary>
    /// With atk of 0 or less, no hitbox delay or life is set, so the kick only starts the cooldown
    /// and the move hold and raises onBegin.
    /// </summary>
    public bool TryKick() {
        if (0f < coolTime) {
            return false;
        }

        _attackPos = frontPos;
        if (0 < atk) {
            _meleeBox.transform.position = _attackPos.position;
            _meleeBox.transform.rotation = _attackPos.rotation;
            delayTime = property.delayTime;
            lifeTime = property.lifeTime;
        }
        coolTime = maxCoolTime;
        moveHoldTime = maxMoveHoldTime;
        if (null != onBegin) {
            onBegin();
        }

        return true;
    }

    /// <summary>
    /// The box turns on when the delay reaches zero. lifeTime counts down only while there is no
    /// delay and the box is active; onEnd is raised once, as the box turns off.
    /// </summary>
    void Update() {
        if (0f < coolTime) {
            coolTime -= Time.deltaTime; 
        }
        if (0f < moveHoldTime) {
            moveHoldTime -= Time.deltaTime;
            if (0f >= moveHoldTime) {
                moveHoldTime = 0f;
            }
        }
        if (0f < delayTime) {
            delayTime -= Time.deltaTime;
            if (0f >= delayTime) {
                delayTime = 0f;
                _meleeBox.SetActive(true);
            }
        }else if (_meleeBox.activeSelf) {
            lifeTime -= Time.deltaTime;
            if (0f >= lifeTime) {
                _meleeBox.SetActive(false);               
          
                if (null != onEnd) {
                    onEnd();
                }
            }
        }
    }
}
