/*
 * Prepares the pre-stage "ready" screen each time it is enabled. It lowers the bottom menu,
 * registers with the navigation stack, fills the mission rows from the current stage's data and
 * starts looping wobble tweens on completed-mission stars. It then shows the stamina cost and sets
 * up the recommended weapon and the equipped weapon slots. A running action count goes into the
 * recommended weapon setup first, then into the equipped weapons. OnDisable kills the tweens that
 * OnEnable started, and OnClickStart spends stamina (or uses an active unlimited-stamina item)
 * before starting the stage.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class UIReadyPanel1 : MonoBehaviour
{
    public UIWeaponPanelElement[] weaponElements;
    public UIRecommendWeaponElement recommendWeapon;
    public UIMissionField[] missionFields;
    public UILabel labelStaminaAmt;

	/// <summary>
	/// Holds the endless star loops made by BeginDesignMissionStar; OnDisable kills and clears them
	/// so re-enabling the panel does not pile up duplicate loops.
	/// </summary>
	List<DG.Tweening.Sequence> tweeningSequences = new List<DG.Tweening.Sequence>();
	
    void OnEnable()
    {
        var main4 = base.GetComponentInParent<UIRootMain4>();

        main4.uiBottomMenu.MenuDown();
        // The callback passed here forwards an OnClick message to the ready button, keyed by this
        // object's instance ID.
        main4.navi.Push(gameObject.GetInstanceID(), null, ()=>{
            main4.goBtnReady.SendMessage("OnClick");
        });

        var spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.currentStageID);
        SettingMissionFields(missionFields, spty);
        BeginDesignMissionStar();
        SettingStamina();
        // The count starts at 0; SettingRecommendWeapon adds one if the recommended weapon shows a
        // locked, purchasable or equippable state, and that total is handed on to the
        // equipped-weapon setup.
        var actionCount = SettingRecommendWeapon(0);
        actionCount = UICharacterPanel.SettingEquipedWeapons(weaponElements,actionCount);
    }

    void OnDisable()
    {
		if(weaponElements != null){
			foreach(var i in weaponElements){
				i.sticker.DOKill();
			}
		}
		recommendWeapon.stickerEquippable.DOKill();
		recommendWeapon.stickerPurchasable.DOKill();
		// Only sequences still playing are killed, but the list is cleared in every case.
		foreach(var i in tweeningSequences){
			if(i.IsPlaying()){
				i.Kill();
			}
		}
		tweeningSequences.Clear();
    }

    /// <summary>
    /// Static so the result panel can reuse it; with no saved data or no stage property it returns
    /// early and leaves the fields as they were.
    /// </summary>
    public static void SettingMissionFields(UIMissionField[] missionFields, StageProperty spty)
    {
        if(Singleton<GameMgr>.Instance.savedData == null){ return; }

        if(spty == null){ return; }

        for(int i = 0 ; i < missionFields.Length ; ++i){
            var mf = missionFields[i];
            // Reset first so empty rows keep ID 0; the result panel matches missionID against
            // newly completed missions.
            mf.missionID = 0;
            
            // A stage with fewer missions than rows blanks the extra rows, e.g. 3 rows and 2
            // mission IDs leave row 3 showing "?".
            if(spty.missionIDs.Count <= i){
                SetMissionFieldToEmpty(mf);
                continue;
            }
            
            var missionData = Singleton<GameMgr>.Instance.dataMgr.GetMissionData(spty.missionIDs[i]);
            if(missionData == null){
                SetMissionFieldToEmpty(mf);
                continue;
            }

            mf.missionID = spty.missionIDs[i];
            SetMissionField(mf, missionData);
        }
    }
	
	void BeginDesignMissionStar()
	{
		for(int k = 0; k < missionFields.Length; ++k){
			var mf = missionFields[k];
			// Only stars made active by SetMissionField (missions already completed) get the
			// wobble loop.
			if(!mf.spriteStar.gameObject.activeSelf) continue;
			
			// One cycle turns to +15° in 0.165s, to -15° in 0.33s, back to 0° in 0.165s, then
			// holds at 0° for 1s (a 1.66s cycle), and repeats.
			float speed = 0.165f;
			var tweeningSequence = DOTween.Sequence();
			tweeningSequence.Append(mf.spriteStar.transform.DORotate(Vector3.forward*15, speed));
			tweeningSequence.Append(mf.spriteStar.transform.DORotate(Vector3.forward*-15, speed * 2));
			tweeningSequence.Append(mf.spriteStar.transform.DORotate(Vector3.zero, speed));
			tweeningSequence.Append(mf.spriteStar.transform.DORotate(Vector3.zero, 1.0f)); //waiting
			tweeningSequence.SetLoops(-1); //forever
			
			tweeningSequences.Add(tweeningSequence);
		}
	}

    public static void SetMissionField(UIMissionField mf, MissionData missionData)
    {
        mf.spriteStar.gameObject.SetActive(Singleton<GameMgr>.Instance.savedData.IsCompletionMission(missionData.missionID));
        mf.labelMissionName.text = StageMissionFactory.CreateContent(missionData.missionID);
        
        // Icons and quantity are cleared first so a mission with no rewards shows neither; when
        // rewards exist, only the first one is displayed.
        mf.spriteHardCurrency.enabled = false;
        mf.spriteSoftCurrency.enabled = false;
        mf.labelQty.text = string.Empty;
        if(0 < missionData.rewards.Count){
            var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(missionData.rewards[0].itemID);
            mf.spriteHardCurrency.enabled = itemData.HasProperty(GameEnums.eHardCurrency);
            mf.spriteSoftCurrency.enabled = itemData.HasProperty(GameEnums.eSoftCurrency);
            mf.labelQty.text = GHelper.TryStringFormat("{0}",missionData.rewards[0].qty.GetValue());
        }
    }

    public static void SetMissionFieldToEmpty(UIMissionField mf)
    {
        mf.spriteStar.enabled = false;
        mf.labelMissionName.text = "?";
        mf.spriteHardCurrency.enabled = false;
        mf.spriteSoftCurrency.enabled = false;
        mf.labelQty.text = string.Empty;
    }

    /// <summary>
    /// Returns the incoming count plus 0 or 1, depending on which sticker or lock is shown.
    /// </summary>
    public int SettingRecommendWeapon(int thatActionCount)
    {
        int actionCount = thatActionCount;

        if(Singleton<GameMgr>.Instance.savedData == null){ return actionCount; }

        var spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.currentStageID);
        // A recommendWeaponID of zero or less means the stage has no recommendation: the slot is
        // blanked and the count is returned unchanged.
        if(0 >= spty.recommendWeaponID){
            recommendWeapon.spriteWeapon.spriteName = string.Empty;
            recommendWeapon.labelWeapon.text = string.Empty;
            recommendWeapon.spriteLocked.gameObject.SetActive(false);
            recommendWeapon.stickerPurchasable.spriteSticker.gameObject.SetActive(false);
            recommendWeapon.stickerEquippable.spriteSticker.gameObject.SetActive(false);
            return actionCount;
        }

        var weapon = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponRangeData>(spty.recommendWeaponID);
        recommendWeapon.labelWeapon.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(weapon.nk);
        // With a free aspect, MakePixelPerfect sizes the sprite to its source; switching to
        // height-based aspect and setting height 160 then scales the width to keep the sprite's
        // proportions.
        recommendWeapon.spriteWeapon.type                           = UIBasicSprite.Type.Simple;
        recommendWeapon.spriteWeapon.keepAspectRatio                = UIWidget.AspectRatioSource.Free;
        recommendWeapon.spriteWeapon.spriteName                     = weapon.img;
        recommendWeapon.spriteWeapon.MakePixelPerfect();
        recommendWeapon.spriteWeapon.keepAspectRatio                = UIWidget.AspectRatioSource.BasedOnHeight;
        recommendWeapon.spriteWeapon.height = 160;
        recommendWeapon.spriteLocked.gameObject.SetActive(false);
        recommendWeapon.stickerPurchasable.spriteSticker.gameObject.SetActive(false);
        recommendWeapon.stickerEquippable.spriteSticker.gameObject.SetActive(false);
        recommendWeapon.labelLv.text = GHelper.TryStringFormat("{0}",spty.recommendLv);

        var invItem = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(spty.recommendWeaponID);
        // Not owned and reqStar above the completed-mission count (e.g. 5 needed, 3 done) shows
        // the lock. Not owned otherwise shows "purchasable". Owned but unequipped shows
        // "equippable". Owned and equipped leaves everything hidden and the count unchanged.
        if(invItem == null && weapon.reqStar > Singleton<GameMgr>.Instance.savedData.CountCompletionMission()){
            recommendWeapon.spriteLocked.gameObject.SetActive(true);
            recommendWeapon.labelStar.text = GHelper.TryStringFormat("{0}",weapon.reqStar);

            actionCount++;
        }
        else if(invItem == null){
            //invItem == null
            recommendWeapon.stickerPurchasable.spriteSticker.gameObject.SetActive(true);
            // The sticker tween receives the count before it is incremented.
            recommendWeapon.stickerPurchasable.DOTweenSticker(actionCount);

            actionCount++;
        }
        else if(invItem != null && !Singleton<GameMgr>.Instance.savedData.IsEquiped(invItem.serialKey)){
            recommendWeapon.stickerEquippable.spriteSticker.gameObject.SetActive(true);
            recommendWeapon.stickerEquippable.DOTweenSticker(actionCount);
            
            actionCount++;
        }

        return actionCount;
    }

    public void SettingStamina()
    {
        var spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.currentStageID);
        if(spty != null){
            // The cost is shown negated, e.g. a stamina of 5 becomes "-5"; if the stage is not
            // found, the label keeps its old text.
            labelStaminaAmt.text = GHelper.TryStringFormat("-{0}", spty.stamina);
        }
     }
     
     public void OnClickStart()
     {
        // Expired items are purged first; the expiration is also compared with the current UTC
        // time below.
        Singleton<GameMgr>.Instance.savedData.TryRemoveExpirationItems();
        var spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.currentStageID);
        int staminaNeed = 0;
        var canStart = true;
        {
            // An active unlimited-stamina item leaves staminaNeed at 0. Otherwise enough stamina
            // charges the stage cost. Failing both opens a popup whose confirm jumps to the
            // stamina shop, and the stage does not start.
            var unlimitedStamina = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(Singleton<GameMgr>.Instance.dataMgr.cachedStaminaULItemID);
            if(unlimitedStamina != null && unlimitedStamina.expiration > GHelper.GetUnixTimestampWithUtc()){
                //구매된 아이템
            }
            else if(Singleton<GameMgr>.Instance.savedData.stamina >= spty.stamina){
                staminaNeed = spty.stamina;
            }
            else{
                var main4 = base.GetComponentInParent<UIRootMain4>();
                main4.commonPopup.Open("POPUP_NEED_FOOD",null);
                main4.commonPopup.onConfirm += ()=>{
                    main4.shopPanel.OpenByCategory(GameEnums.eShopStamina);
                };
                canStart = false;
            }
        }

        if(canStart){
            // Pulses the stamina label 0.7 → 1.5 → 1 over 0.45s; this sequence is not put in
            // tweeningSequences, so OnDisable does not kill it.
            var tweenSequence = DOTween.Sequence();
            tweenSequence.Append(labelStaminaAmt.transform.DOScale(0.7f,.2f).SetEase(Ease.OutCirc));
            tweenSequence.Append(labelStaminaAmt.transform.DOScale(1.5f,.15f).SetEase(Ease.InCirc));
            tweenSequence.Append(labelStaminaAmt.transform.DOScale(1f,.1f).SetEase(Ease.OutCirc));
            
            Singleton<GameMgr>.Instance.TryPlayStage(spty.sceneName, staminaNeed);
            var main4 = base.GetComponentInParent<UIRootMain4>();
            main4.wallPanel.LockPanel();
        }
     }

     public void OnClickPowerUp()
     {
        var main4 = base.GetComponentInParent<UIRootMain4>();
        main4.powerupPanel.GoToPowerUpWithBoost();
     }
     
     /// <summary>
     /// Refreshes only the weapon slots (with a fresh count of 0) and the mission texts; the
     /// recommended weapon and stamina labels are not redone.
     /// </summary>
     public void OnChangedLang()
     {
        UICharacterPanel.SettingEquipedWeapons(weaponElements,0);

        var spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.currentStageID);
        SettingMissionFields(missionFields, spty);
     }
}
