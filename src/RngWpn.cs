/*
 * Base ranged weapon that holds magazine and reserve ammo plus reload, mount and fire-rate timers,
 * all driven from FixedUpdate through CheckGun. TryPress and TryRelease only set _isPulling;
 * CheckGun fires when no reload, reload tail or repeat delay is pending, counts bursts, and clears
 * the pull for semi-automatic guns. Running out of both magazine and reserve raises onUseUp once,
 * until ammo is added again. Subclasses hook NtfyFire, NtfyReloadBegin and NtfyReloadEnd for
 * effects.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class RngWpn : MonoBehaviour {
    public event Action<RngWpn, int, int> onChangedAmmo = (a, b, c) => { };
    public event Action onUseUp = () => { };
    public event Action onFire = () => { };
    public event Action<RngWpn, bool> onReload = (a, b) => { };

    public HeroPropertyCache hpc { get; private set; } 

    public GameObject goModel;
    public GunEFX weaponEFX { get; private set; }
    
    public WeaponRangeData weaponData { get; private set; }
    public WeaponLv weaponLvData { get; private set; }

    /// <summary>
    /// repeatTime counts down between shots, and _delaytimeByMelee blocks presses and firing while
    /// it is positive.
    /// </summary>
    public float repeatTime { get; protected set; }
    public float maxRepeatTime { get; protected set; }
    protected float _maxMountDelay;
    protected float _delaytimeByMelee;

    public float reloadTime { get; protected set; }
    public float maxReloadTime { get; protected set; }
    /// <summary>
    /// reloadAddTime is a tail after the reload proper, during which CheckGun still does not fire.
    /// </summary>
    public float reloadAddTime { get; protected set; }
    public float maxReloadAddTime { get; protected set; }
    /// <summary>
    /// For tube weapons the time scales with missing rounds: a magazine of 6 with 2 loaded,
    /// maxReloadTime 0.5 and an add time of 0.3 gives 4 * 0.5 + 0.3 = 2.3.
    /// </summary>
    public float totalReloadTime {
        get {
            if (this is RngWpnGeneralTube) { // 산탄같은 특수지랄하는 구조만의 장전 타임
                return ((maxMagAmmo - magRemainAmmo) * maxReloadTime) + maxReloadAddTime;
            }else {
                return maxReloadTime + maxReloadAddTime;
            }
        }
    }
    /// <summary>
    /// For tube weapons the round count is capped by the reserve, so 4 missing rounds with 3 in
    /// reserve counts 3.
    /// </summary>
    public float continueReloadTime {
        get {
            if (this is RngWpnGeneralTube) { // 산탄같은 특수지랄하는 구조만의 장전 타임
                int reloadCount = maxMagAmmo - magRemainAmmo <= remainAmmo ? maxMagAmmo - magRemainAmmo : remainAmmo;
                return (reloadCount * maxReloadTime) + reloadAddTime;
            }else {
                return reloadTime + reloadAddTime;
            }
        }
    }
    protected bool _isPulling;
    protected bool _isUseUp;
    public int magRemainAmmo { get; protected set; }
    public int maxMagAmmo { get; protected set; }
    public int remainAmmo { get; protected set; }
    public int maxAmmo { get; protected set; }
    public float mountDelay { get; protected set; }

    /// <summary>
    /// isBurst marks a gun whose burst is above 1, while isBursting and burstCount track a burst in
    /// progress.
    /// </summary>
    protected bool isBurst = false;
    protected bool isBursting = false;
    protected int burstCount = 0;

    /// <summary>
    /// The third argument is the total ammo, reserve plus magazine.
    /// </summary>
    public void OnChangedAmmo() {
        if (null != onChangedAmmo) {
            onChangedAmmo(this, magRemainAmmo, remainAmmo + magRemainAmmo);
        }
    }

    void OnUseUp() {
        if (null != onUseUp) {
            onUseUp();
        }
    }

    void OnFire() {
        if (null != onFire) {
            onFire();
        }
    }

    void OnReload(bool isAutoReload) {
        if (null != onReload) {
            onReload(this, isAutoReload);
        }
    }

    /// <summary>
    /// Must run before any other use, since the timers and ammo read weaponData. Reload time is cut
    /// by the hero level's reloadRate, so 2 s with a rate of 0.25 gives 1.5 s. The reserve starts
    /// full, and FillToMag then moves up to one magazine out of it.
    /// </summary>
    public void Ready(WeaponRangeData thatWeaponData, WeaponLv thatWeaponLvData, HeroPropertyCache thatHpc) {
        weaponEFX = GetComponent<GunEFX>();
        hpc = thatHpc;
        weaponData = thatWeaponData;
        weaponLvData = thatWeaponLvData;

        _delaytimeByMelee = 0f;

        maxRepeatTime = weaponData.repeat;
        repeatTime = 0f;
        _maxMountDelay = weaponData.mountDelay;

        reloadTime = 0f;
        _isUseUp = false;
        _isPulling = false;

        maxMagAmmo = weaponData.magAmmo;
        magRemainAmmo = 0;
        maxReloadTime = weaponData.reloadTime * (1f - hpc.lv.reloadRate);
        maxReloadAddTime = weaponData.reloadAddTime;
        maxAmmo = weaponData.maxAmmo; 
        remainAmmo = maxAmmo;

        isBurst = (1 < weaponData.burst);

        FillToMag();
    }

    public void SetDelayTimeByMelee(float delayTime) { 
        _delaytimeByMelee = delayTime;
    }

    public void ApplyExMagRate(float rate) {
        maxAmmo = Mathf.RoundToInt(maxAmmo * (1f + rate));
        remainAmmo += Mathf.RoundToInt(maxAmmo * (1f + rate));
        if (maxAmmo < remainAmmo + magRemainAmmo) {
            remainAmmo = maxAmmo - magRemainAmmo;
        }
        if (true == _isUseUp) {
            _isUseUp = false;
        }
        OnChangedAmmo();
    }

    /// <summary>
    /// The reserve gain depends on gun type, taken from the magazine drop's level fields. Pistols
    /// and unknown types gain nothing but still clear the use-up flag and notify listeners.
    /// </summary>
    public void SaveAmmoByDropItemMagazine(ItemLvMagazine magazineLv) {
        int saveBullet = 0;
        if (weaponData.HasProperty(GameEnums.eGunPistol)) {
            saveBullet = 0;
        }else if (weaponData.HasProperty(GameEnums.eGunSMG)) {
            saveBullet = magazineLv.smg;
        }else if (weaponData.HasProperty(GameEnums.eGunSG)) {
            saveBullet = magazineLv.sg;
        }else if (weaponData.HasProperty(GameEnums.eGunAR)) {
            saveBullet = magazineLv.ar;
        }else if (weaponData.HasProperty(GameEnums.eGunSR)) {
            saveBullet = magazineLv.sr;
        }else {
            saveBullet = 0;
        }
        remainAmmo += saveBullet;
        // Clamps the reserve so reserve plus magazine never exceeds maxAmmo: with a max of 120, 30
        // loaded and 80 in reserve, adding 20 gives 100, which clamps to 90.
        if (maxAmmo < remainAmmo + magRemainAmmo) {
            remainAmmo = maxAmmo - magRemainAmmo;
        }
        if (true == _isUseUp) {
            _isUseUp = false;
        }
        OnChangedAmmo();
    }

    /// <summary>
    /// Adds the rounded fraction of maxAmmo, so a rate of 0.2 with a maxAmmo of 90 adds 18 before
    /// the same clamp.
    /// </summary>
    public void LoadByRate(float rate) {
        int loadAmt = Mathf.RoundToInt(maxAmmo * rate);
        remainAmmo += loadAmt;
        if (maxAmmo < remainAmmo + magRemainAmmo) {
            remainAmmo = maxAmmo - magRemainAmmo;
        }
        if (true == _isUseUp) {
            _isUseUp = false;
        }
        OnChangedAmmo();
    }

    /// <summary>
    /// Clears the trigger and burst state so they do not carry over to the next draw.
    /// </summary>
    public void UnMounted() {
        mountDelay = 0f;
        _isPulling = false;

        burstCount = 0;
        isBursting = false;
    }

    public void Mounted() {
        mountDelay = _maxMountDelay;
        weaponEFX.MakeSoundMount();
    }

    /// <summary>
    /// Returns false only while a melee delay or a reload runs. During the mount delay the press is
    /// accepted but sets no pull, and an empty magazine plays the trigger click instead.
    /// </summary>
    public virtual bool TryPress() {

        if (0f < _delaytimeByMelee) {
            return false;
        }

        if (0f < reloadTime) {
            return false;
        }
        if (0f < mountDelay) {
            return true;
        }

        if (0 >= magRemainAmmo) {
            weaponEFX.MakeSoundTrigger();
            return true;
        }
        _isPulling = true;
        return true;
    }

    public virtual bool TryRelease() {
        _isPulling = false;
        return true;
    }

    /// <summary>
    /// Ends the reload timer but leaves the tail at full length. No ammo moves, because ReloadEnd
    /// runs only when the reload timer counts out in CheckGun.
    /// </summary>
    public void SkipReload() {
        reloadTime = 0f;
        reloadAddTime = maxReloadAddTime;       
    }

    /// <summary>
    /// Refuses while reloading, when the reserve is empty, or when the magazine is already full.
    /// </summary>
    public virtual bool TryReload(bool isAutoReload) {
        if (0f < reloadTime) {
            return false;
        }
        if (0 >= remainAmmo) {
            return false;
        }
        if (magRemainAmmo == maxMagAmmo) {
            return false;
        }
        
        ReloadBegin(isAutoReload);
        return true;
    }

    public void ReloadBegin(bool isAutoReload) {
        reloadTime = maxReloadTime;
        reloadAddTime = maxReloadAddTime;
        OnReload(isAutoReload);
        NtfyReloadBegin();
    }

    public virtual void NtfyReloadBegin() { 
        // inherit
    }

    /// <summary>
    /// Also serves as an instant reload for ReloadEnd and for Holster's forced fill, and ends any
    /// burst.
    /// </summary>
    public void FillToMag() {
        isBursting = false;
        burstCount = 0;
        ReloadWithAmt(maxMagAmmo - magRemainAmmo);
    }

    protected void ReloadEnd() {
        FillToMag();
        
        NtfyReloadEnd();
    }

    public virtual void NtfyReloadEnd() {
        // inherit
    }

    /// <summary>
    /// Moves at most the whole reserve into the magazine and cancels any reload timer. Unlimited
    /// weapons refill the reserve afterwards, so their reserve never runs down.
    /// </summary>
    public void ReloadWithAmt(int amt) {
        reloadTime = 0f;

        if (amt <= remainAmmo) {
            magRemainAmmo += amt;
            remainAmmo -= amt;
        }else {
            magRemainAmmo += remainAmmo;
            remainAmmo = 0;
        }

        if (weaponData.isUnlimited) {
            remainAmmo = maxAmmo;
        }

        OnChangedAmmo();
    }

    /// <summary>
    /// True only when both the magazine and the reserve are empty.
    /// </summary>
    public bool IsUseUp() {
        return ((0 >= remainAmmo) && (0 >= magRemainAmmo));
    }

    /// <summary>
    /// The branches are exclusive, so each step does exactly one of four things: start an automatic
    /// reload on an empty magazine, count the reload down and fill when it finishes, count down the
    /// reload tail, or fire. Firing needs ammo, no repeat delay and no melee delay, plus either a
    /// trigger pull or a burst in progress.
    /// </summary>
    protected virtual void CheckGun() {
        if (0f < repeatTime) {
            repeatTime -= Time.deltaTime;
            if (0f > repeatTime) {
                repeatTime = 0f;
            }
        }

        if ((0f >= reloadTime) &&
            (0 == magRemainAmmo) &&
            (0 < remainAmmo)) {
            ReloadBegin(true);
        }else if (0f < reloadTime) {
            reloadTime -= Time.deltaTime;
            if (0f >= reloadTime) {
                reloadTime = 0f;
                ReloadEnd();
            } 

        }else if (0f < reloadAddTime) {
            reloadAddTime -= Time.deltaTime;
            if (0f > reloadAddTime) {
                reloadAddTime = 0f;
            }

        }else if ((0 < magRemainAmmo) && (0f >= repeatTime) && (0f >= _delaytimeByMelee)) {
            if (true == _isPulling || true == isBursting) {
                
                Fire();
                repeatTime = maxRepeatTime;
                
                // The first shot of a burst gun sets burstCount to 1 and starts bursting. Later
                // steps fire without the trigger until burstCount reaches burst, so a burst of 3
                // fires three shots in total.
                if (true == isBursting) {
                    burstCount++;
                    if (burstCount >= weaponData.burst) { 
                        burstCount = 0;
                        isBursting = false;
                    }
                }else if (true == isBurst) {
                    burstCount = 1;
                    isBursting = true;
                }

                // A semi-automatic gun needs a new press for its next shot or next burst.
                if (false == isBursting && (false == weaponData.isAutomaticFire)) {        
                    _isPulling = false;
                }

            }
        }
    }

    /// <summary>
    /// Spreads weaponData.bullet projectiles across weaponData.angle on the holster's X rotation,
    /// each in its own slice with a random offset. With an angle of 30 and 3 bullets, the slices
    /// start at 15, 5 and -5 degrees, each reduced by up to 10. All pellets of a shot share the
    /// first bullet's instance ID as the group code, and the shot uses one round.
    /// </summary>
    protected void Fire() {
        OnFire();

        float angle = weaponData.angle / (float)weaponData.bullet;
        float startAngle = (weaponData.angle * 0.5f);

        int groupCode = 0;

        for (int i = 0; i < weaponData.bullet; ++i) {
            Quaternion quateWeaponMuzzleRotation = Quaternion.identity;

            quateWeaponMuzzleRotation.eulerAngles = hpc.holster.transform.rotation.eulerAngles + new Vector3(startAngle - (angle * i) - MT19937.Range(0f, angle), 0f, 0f);          

            GameObject goPrefabBullet = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(weaponData.prefabPathProjectile); 
            GameObject goBullet = Singleton<GameMgr>.Instance.reuseMgr.Use(goPrefabBullet, weaponEFX.trMuzzle.position, quateWeaponMuzzleRotation); 
            goBullet.transform.SetParent(Singleton<GameMgr>.Instance.parentMgr.bulletParent); 

            if (0 == groupCode) {
                groupCode = goBullet.GetInstanceID();
            }

            Bullet bullet = goBullet.GetComponent<Bullet>();
            bullet.Ready(weaponData, weaponLvData, hpc.lv, groupCode);
        }
        magRemainAmmo -= 1;
        OnChangedAmmo();

        NtfyFire();

        weaponEFX.MakeEfxMuzzleLight(transform.rotation);

        weaponEFX.MakeSoundFire();
    }

    public virtual void NtfyFire() {
        // inherit
    } 

    /// <summary>
    /// The mount delay and melee delay always count down here. CheckGun and the use-up check stop
    /// once _isUseUp is set, until an ammo gain clears it, and onUseUp waits for the repeat delay
    /// to end.
    /// </summary>
    void FixedUpdate() {
        if (0f < mountDelay) {
            mountDelay -= Time.deltaTime;
            if (0f > mountDelay) {
                mountDelay = 0f;
            }
        }

        if (false == _isUseUp) {
            CheckGun();

            if (IsUseUp() &&
                (0f >= repeatTime)) {
                _isUseUp = true;
                OnUseUp();
            }
        }

        if (0f < _delaytimeByMelee) {
            _delaytimeByMelee -= Time.deltaTime;
        }
    }
}
