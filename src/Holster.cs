/*
 * Manages a hero's ranged weapons as an array of cases, one per inventory slot from eInvSlotBegin
 * through eSlotRangeSecondary. In each case, left holds the equipped weapon and right holds a
 * picked-up weapon that takes priority over it. Beginning creates the saved primary and secondary
 * weapons through Equip and CreateWeaponGameObject, then mounts the first filled case; placeIndex
 * marks the drawn case from then on. NextDrawWeapon, AutoSwap and Pickup each pair Unmount on the
 * old weapon with Mount on the new one, and listeners learn of case changes through onSwap. Each
 * created weapon reports back through OnUseUp and OnReload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class Holster : MonoBehaviour {
	HeroPropertyCache _hpc;
	
    /// <summary>
    /// The events start with empty handlers, so raising them with no subscribers does nothing.
    /// </summary>
    public event Action<Holster, HolsterCase[]> onSwap = (a, b) => { /*default*/ };
    public event Action<RngWpn, bool> onReload = (a, b) => { /*default*/ };
    public event Action<RngWpn> onCreatedWeapon = a => { /*default*/ };

    /// <summary>
    /// Set only by Mount; Unmount does not clear it, so it keeps pointing at the last mounted
    /// weapon.
    /// </summary>
    public RngWpn curRngWpn;

    /// <summary>
    /// Index into _cases of the drawn case; it starts at 0 and is changed by Beginning, AutoSwap
    /// and NextDrawWeapon.
    /// </summary>
    public int placeIndex { get; private set; }
    /// <summary>
    /// The length is the index of eSlotRangeSecondary counted from eInvSlotBegin, plus one, so
    /// every slot up to the secondary has a case.
    /// </summary>
    HolsterCase[] _cases = new HolsterCase[GameEnumUtil.IndexByGameEnums(GameEnums.eInvSlotBegin, GameEnums.eSlotRangeSecondary) + 1];
    public HolsterCase[] cases { get { return _cases; } }
    int _selectedWeaponSlotIndex;
    public int selectedWeaponSlotIndex { get { return _selectedWeaponSlotIndex; } }

    public void OnSwap() {
        if (null != onSwap) {
            onSwap(this, _cases);
        }
    }

	/// <summary>
	/// Fills every case with an empty HolsterCase, so later code can read left and right without
	/// checking the case itself for null.
	/// </summary>
	void Awake() {
		_hpc = transform.parent.GetComponentInChildren<HeroPropertyCache>();

        for (int i = 0; i < _cases.Length; ++i) { 
            _cases[i] = new HolsterCase();     
        }
	}

	/// <summary>
	/// Converts a slot enum to a case index and returns null for slots outside the array instead of
	/// throwing.
	/// </summary>
	HolsterCase GetHolsterCase(GameEnums eSlot) {
		int accessIndex = GameEnumUtil.IndexByGameEnums(GameEnums.eInvSlotBegin, eSlot);
		if (0 > accessIndex || accessIndex >= _cases.Length) {
			return null;
		}
		return _cases[accessIndex];
	}

    /// <summary>
    /// A slot counts as equipped only through its left weapon; a picked-up right weapon alone gives
    /// false.
    /// </summary>
    public bool IsEquipped(GameEnums eSlot) {
        HolsterCase holsterCase = GetHolsterCase(eSlot);
        if (null != holsterCase &&
            null != holsterCase.left) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subscribed to each weapon's onUseUp. When the drawn case's picked-up right weapon runs dry,
    /// it is unmounted and destroyed, and the left weapon of the same case is drawn again.
    /// </summary>
    void OnUseUp() {
        if (0 > placeIndex || placeIndex >= _cases.Length) {
            return;
        }

        if (null != _cases[placeIndex].right && _cases[placeIndex].right.IsUseUp()) {
            GameObject thatGoWeapon = _cases[placeIndex].right.gameObject;

            Unmount(_cases[placeIndex].right);
            _cases[placeIndex].right = null;
            GameObject.Destroy(thatGoWeapon);

            Mount(_cases[placeIndex].left);
        }

        // This reads only the reserve, not the magazine. A left weapon with rounds still loaded
        // but remainAmmo 0 also calls AutoSwap, which keeps placeIndex when no other case has a
        // usable weapon.
        if (0 >= _cases[placeIndex].left.remainAmmo) {
            AutoSwap();
        }

        OnSwap();   
    }

    void OnReload(RngWpn thatRngWpn, bool isAutoReload) {
        if (null != onReload) {
            onReload(thatRngWpn, isAutoReload);
        }
    }

    /// <summary>
    /// Scans the cases starting at the drawn one and wrapping around; with 3 cases and placeIndex
    /// 2, the order is 2, 0, 1. A usable right weapon wins over the left one in the same case, and
    /// the drawn case's own left weapon is skipped. Returns true only when the drawn index changed,
    /// so switching to the right weapon of the same case returns false.
    /// </summary>
    public bool AutoSwap() {
        int prevIndex = placeIndex; 

        for (int i = 0; i < _cases.Length; ++i) {
            int accessIndex = (placeIndex + i) % _cases.Length;
            if (null != _cases[accessIndex].right && !_cases[accessIndex].right.IsUseUp()) {
                Unmount(_cases[placeIndex].left);
                Mount(_cases[accessIndex].right);
                placeIndex = accessIndex;
                break;
            }
            else if (null != _cases[accessIndex].left && !_cases[accessIndex].left.IsUseUp()) {
                if (placeIndex == accessIndex) {
                    continue;
                }
                Unmount(_cases[placeIndex].left);
                Mount(_cases[accessIndex].left);
                placeIndex = accessIndex;
                break;
            }
        }

        if (placeIndex != prevIndex) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shotguns (eGunSG) hang from a separate pivot. Mounted starts the weapon's mount delay;
    /// during it, TryPress sets no trigger pull and NextDrawWeapon refuses to switch.
    /// </summary>
    void Mount(RngWpn rngWpn) {
        rngWpn.goModel.SetActive(true);
        if (rngWpn.weaponData.HasProperty(GameEnums.eGunSG)) {
            rngWpn.transform.SetParent(_hpc.beh.trSGWeaponPivot);
        } else {
            rngWpn.transform.SetParent(_hpc.beh.trNormalWeaponPivot);
        }
        curRngWpn = rngWpn;
        rngWpn.Mounted();
        GunEFX wpnEFX = rngWpn.GetComponent<GunEFX>();

        // The grip offset and rotation come from the weapon's GunEFX. An identity grabRotation is
        // treated as unset and replaced by a 90 degree turn around the up axis.
        rngWpn.transform.localPosition = wpnEFX.trGrab.localPosition;
        if (Quaternion.Euler(0f, 0f, 0f) != wpnEFX.grabRotation) {
            rngWpn.transform.localRotation = wpnEFX.grabRotation;
        }else {
            rngWpn.transform.localRotation = Quaternion.Euler(Vector3.up * 90f);
        }

        // The first gun-type property in the eGunBegin to eGunEnd range selects the animator's
        // range weapon category.
        GameEnums gunType = rngWpn.weaponData.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd); 
        ChangeWeaponAnim(gunType);
    }

    public void ChangeWeaponAnim(GameEnums gunType) {
        _hpc.anim.SetInteger(HeroStateMachine.hashRangeWeaponCate, HeroStateMachine.GetRangeWeaponCate(gunType));
    }
    
    /// <summary>
    /// Clears the weapon's trigger and burst state, parents it back under the holster and hides its
    /// model; the weapon object itself stays alive.
    /// </summary>
    void Unmount(RngWpn rngWpn) {
        rngWpn.UnMounted();
        rngWpn.transform.SetParent(transform);
        rngWpn.goModel.SetActive(false);
    }

    /// <summary>
    /// Coroutine that reads the saved item for the primary and secondary slots, skipping any slot
    /// whose serial key finds no inventory item. Weapons are created one after another, and
    /// WriteAboutUse runs for each found slot before its weapon loads.
    /// </summary>
    public IEnumerator Beginning() {
        GameEnums[] eEquipSlots = new GameEnums[2] { GameEnums.eSlotRangePrimary, GameEnums.eSlotRangeSecondary };

        for (int i = 0; i < eEquipSlots.Length; ++i) {
            string equippedSerialKey = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(eEquipSlots[i]); 
            IReadOnlyInvItem invItem = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(equippedSerialKey);

            if (null == invItem) {
                continue;
            }

            Singleton<GameMgr>.Instance.missionMgr.WriteAboutUse(eEquipSlots[i]);

            yield return StartCoroutine(
                Equip(eEquipSlots[i],
                      invItem.itemID,
                      invItem.level));
        }

		// Draws the first case that has a left weapon. If no weapon was created, nothing is
		// mounted and placeIndex keeps its value.
		for (int i = 0; i < _cases.Length; ++i) {
			if (null == _cases[i].left) {
				continue;
			}
            Mount(_cases[i].left);

            placeIndex = i;
            break;
        }
        
        OnSwap();
    }

    /// <summary>
    /// Refuses while the current weapon's mount delay runs. Otherwise it walks forward from the
    /// next case, wrapping and skipping empty cases, and the first filled case replaces the drawn
    /// one, with right preferred over left. With only one filled case nothing changes, yet it still
    /// returns true and raises onSwap.
    /// </summary>
    public bool NextDrawWeapon() {
        if (null != curRngWpn && 0f < curRngWpn.mountDelay) {
            return false;
        }

        int prevIndex = placeIndex;
        int accessIndex = (prevIndex + 1) % _cases.Length;

        while (accessIndex != prevIndex) {
            HolsterCase holsterCase = _cases[accessIndex];
            if (null == holsterCase.left &&
                null == holsterCase.right) {
                accessIndex = (accessIndex + 1) % _cases.Length;
                continue;
            }

            RngWpn prevHolsterWpn = null;
            HolsterCase prevHolsterCase = _cases[placeIndex];
            if (null != prevHolsterCase.left ||
                null != prevHolsterCase.right) {
                prevHolsterWpn = null != prevHolsterCase.right ? prevHolsterCase.right : prevHolsterCase.left;
                Unmount(prevHolsterWpn);
            }

            RngWpn accessHolsterWpn = (null != holsterCase.right) ? holsterCase.right : holsterCase.left;
            Mount(accessHolsterWpn);
            placeIndex = accessIndex;
            break;
        }
        
        OnSwap();
        return true;
    }
    
    /// <summary>
    /// Coroutine that puts a newly created weapon into the left of eSlot's case without mounting
    /// it. An out-of-range slot or a failed creation leaves the case unchanged.
    /// </summary>
    IEnumerator Equip(GameEnums eSlot, int weaponID, int weaponLv) {
        int accessIndex = GameEnumUtil.IndexByGameEnums(GameEnums.eInvSlotBegin, eSlot);
        if (0 > accessIndex || accessIndex >= _cases.Length) {
            yield break;
        }

        GameObject goWeapon = null;
        yield return StartCoroutine(
            CreateWeaponGameObject(weaponID,
                                   weaponLv,
                                   thatGoWeapon => { goWeapon = thatGoWeapon; }));
        if (null == goWeapon) {
            yield break;
        }

        _cases[accessIndex].left = goWeapon.GetComponent<RngWpn>();
    }

    /// <summary>
    /// Coroutine that places a picked-up weapon in the drawn case's right position. An earlier
    /// right weapon there is destroyed; otherwise the left weapon is only unmounted, so it can be
    /// drawn again later.
    /// </summary>
    public IEnumerator Pickup(int weaponID, int weaponLv) {
        if (0 > placeIndex || placeIndex >= _cases.Length) {
            yield break;
        }

        GameObject goWeapon = null;
        yield return StartCoroutine(
            CreateWeaponGameObject(weaponID,
                                   weaponLv,
                                   thatGoWeapon => { goWeapon = thatGoWeapon; }));
        if (null == goWeapon) {
            yield break;
        }

        HolsterCase holsterCase = _cases[placeIndex];
        if (null != holsterCase.right) {
            GameObject goRightWeapon = holsterCase.right.gameObject;

            Unmount(holsterCase.right);
            holsterCase.right = null;
            GameObject.Destroy(goRightWeapon);
        }else if (null != holsterCase.left) {
            Unmount(holsterCase.left);
        }

        holsterCase.right = goWeapon.GetComponent<RngWpn>();
        Mount(holsterCase.right);

        OnSwap();
    }

    /// <summary>
    /// Adds the given fraction of each weapon's maxAmmo to every held weapon, both right and left.
    /// </summary>
    public void LoadByRate(float rate, bool isForceFill) {
        foreach (HolsterCase holsterCase in _cases) {
            LoadWeapon(holsterCase.right, rate, isForceFill);
            LoadWeapon(holsterCase.left, rate, isForceFill);
        }
    }

    /// <summary>
    /// The empty state is read before adding ammo because LoadByRate clears it. A weapon that was
    /// empty then starts a normal reload, unless isForceFill fills the magazine at once.
    /// </summary>
    public void LoadWeapon(RngWpn rngWpn, float rate, bool isForceFill) {
        if (null == rngWpn) {
            return;
        }

        bool wasUseUp = rngWpn.IsUseUp();
        rngWpn.LoadByRate(rate);
        if (isForceFill) {
            rngWpn.FillToMag();
        }else if (wasUseUp) {
            rngWpn.TryReload(false);
        }        
    }
   
    /// <summary>
    /// Coroutine that quits without calling onLoaded if the weapon data or level data is missing,
    /// and loads the prefab from the weapon bundle first when it is not yet cached. The new object
    /// is parented under the holster, given RngWpn if it lacks one, wired to OnUseUp and OnReload,
    /// and readied with a full magazine. If the extra-magazine buff is enabled, it is applied as
    /// well. The model starts hidden until Mount shows it.
    /// </summary>
    IEnumerator CreateWeaponGameObject(int weaponID, int lv, Action<GameObject> onLoaded) {
        WeaponRangeData wpnData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponRangeData>(weaponID);
        if (null == wpnData) {
            yield break;
        }

        WeaponLv weaponLv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponLv(wpnData.id, lv);
        if (null == weaponLv) {
            yield break;
        }

        GameObject prefabRngWpn = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(wpnData.prefabPathModel);
        if (null == prefabRngWpn) {
            yield return StartCoroutine(Singleton<GameMgr>.Instance.prefabLoader.LoadPrefab("resource_prefab/weapons.unity3d", wpnData.prefabPathModel));
            prefabRngWpn = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(wpnData.prefabPathModel);
        }

        GameObject goRngWpn = GameObject.Instantiate(prefabRngWpn, Vector3.zero, Quaternion.identity);
        goRngWpn.name = GHelper.TryStringFormat("{0}_lv{1}", weaponID, weaponLv);

        goRngWpn.transform.SetParent(transform);
        goRngWpn.transform.localPosition = Vector3.zero;
        RngWpn rngWpn = goRngWpn.GetComponent<RngWpn>();
        if (null == rngWpn) {
            rngWpn = goRngWpn.AddComponent<RngWpn>();
        }
        rngWpn.onUseUp += OnUseUp;
        rngWpn.onReload += OnReload;
        if (null != onCreatedWeapon) {
            onCreatedWeapon(rngWpn);
        }

        rngWpn.Ready(wpnData,
                     weaponLv,
                     _hpc);
        
        BuffMagazine buffMagazine = _hpc.heroBuff.GetBuff<BuffMagazine>(HeroBuffTypes.eExMagazine);
        if (null != buffMagazine &&
            buffMagazine.enable) {
            rngWpn.ApplyExMagRate(buffMagazine.rate);
        }

        rngWpn.goModel.SetActive(false);
        if (null != onLoaded) {
            onLoaded(goRngWpn);
        }
    }

    /// <summary>
    /// Looks only at the single case after the drawn one, preferring right; it returns null when
    /// that case is empty, even if a later case holds a weapon.
    /// </summary>
    public RngWpn GetNextWeapon() {
        int accessIndex = (placeIndex + 1) % _cases.Length;
        if (null != _cases[accessIndex].right) {
            return _cases[accessIndex].right;
        }else if (null != _cases[accessIndex].left) {
            return _cases[accessIndex].left;
        }
        return null;
    }
}
