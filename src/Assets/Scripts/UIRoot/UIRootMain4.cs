/*
 * Drives the main UI scene root. When the scene is readied it picks logo, title or main mode, then
 * chains logo completion into title mode and a title touch into main mode, switching panels and
 * menus on and off for each. A shared navigation rig is reset for each mode and given an entry
 * whose callback opens the quit popup. While enabled, the root listens for cloud sync results. On
 * a session conflict it asks the player whether to keep local data or take the cloud copy, and
 * keeps input locked until the chosen save finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using DG.Tweening;

public class UIRootMain4 : MonoBehaviour
{
	public NavigationRig navi;

	public UIWallPanel wallPanel;
	public UICommonPopupPanel commonPopup;
	public UIQuitPopupPanel quitPopup;
	public UIAgreedPopupPanel agreedPopup;
	public UILogoPanel logoPanel;
	public UITitlePanel titlePanel;
	public UIEmptyPanel emptyPanel;
	public UIPowerUpPanel1 powerupPanel;
	public UIShopPanel shopPanel;
	public UICreditPanel creditPanel;
	public UITopMenu uiTopMenu;
	public UIBottomMenu uiBottomMenu;
	public UIWeaponPanel weaponPanel;

	public GameObject goBtnEmpty;
	public GameObject goBtnDailyAttend;
	public GameObject goBtnCharacter;
	public GameObject goBtnWeapon;
	public GameObject goBtnPowerUp;
	public GameObject goBtnShop;
	public GameObject goBtnMap;
	public GameObject goBtnReady;
	public GameObject goBtnResult;
	public GameObject goBtnSetting;
	public GameObject goBtnCheat;
	public GameObject goBtnCredit;

	#region Unity
	void Awake()
	{
		// Cameras
		{
			// Every direct child of the Camera object is deactivated at startup, and nothing in
			// this class turns them back on.
			Transform tr = transform.FindChild("Camera");
			foreach (Transform child in tr)
			{
				child.gameObject.SetActive (false);
			}
		}

		// sequence 
		logoPanel.onComplete += TitleMode;
		// These two subscriptions form the startup chain: when the logo finishes the title shows,
		// and when the title is touched the main menus show.
		titlePanel.onTouchToStart += MainMode;

		goBtnCheat.SetActive (false);
	}

	public IEnumerator Ready(SceneLoadMode mode)
	{
		// Waits one frame before reading saved settings and choosing the mode.
		yield return null;

		// Sound
		if(false == Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagSound))
		{
			// Sound effects are muted unless the saved sound flag is set; the settings panel's
			// sound toggle writes the same flag and volume pair.
			NGUITools.soundVolume = 0f;
		}
		else
		{
			NGUITools.soundVolume = 1f;
		}

		StartCoroutine (GHelper.ChangeLanguage (transform));

		// switch mode
		if (mode == SceneLoadMode.eSceneLogo)
		{
			LogoMode ();
		}
		else if (mode == SceneLoadMode.eSceneTitle)
		{
			TitleMode ();
		}
		else if (mode == SceneLoadMode.eSceneMain)
		{
			MainMode ();
		}
	}

	public void OnEnable()
	{
		if (null != Singleton<GameMgr>.Instance.gameSigner)
		{
			Singleton<GameMgr>.Instance.gameSigner.onSyncResult += ConflictCallback;
		}
	}

	void OnDisable()
	{
		if (Singleton<GameMgr>.isQuitting) return;
		if (null == Singleton<GameMgr>.Instance.gameSigner) return;

		Singleton<GameMgr>.Instance.gameSigner.onSyncResult -= ConflictCallback;
	}
	#endregion

	#region Functions
	/// <summary>
	/// Builds a callback that fires a button the way a click would, by running the UIButton's
	/// onClick delegates and also sending the OnClick message; a null button makes the callback do
	/// nothing.
	/// </summary>
	public Action BtnClickAction(GameObject goBtn)
	{
		return delegate() {
			if(null != goBtn)
			{
				UIButton thatUIButton = goBtn.GetComponent<UIButton>();

				EventDelegate.Execute(thatUIButton.onClick);
				goBtn.SendMessage("OnClick");
			}
		};
	}

	void LogoMode()
	{
		titlePanel.gameObject.SetActive(false);
		uiTopMenu.gameObject.SetActive(false);
		uiBottomMenu.gameObject.SetActive(false);

		navi.Reset ();

		logoPanel.gameObject.SetActive(true);
		logoPanel.Ready ();
	}

	void TitleMode()
	{
		Singleton<GameMgr>.Instance.soundMgr.PlayBGM ("BGM_UI_1");

		logoPanel.gameObject.SetActive(false);
		uiTopMenu.gameObject.SetActive(false);
		uiBottomMenu.gameObject.SetActive(false);

		// After the reset, the only entry pushed here is keyed to this root's instance ID, and its
		// callback opens the quit popup with no follow-up action.
		navi.Reset ();

		navi.Push (
			gameObject.GetInstanceID(), 
			delegate() {
				QuitAction(null);
			}, 
			null
		);

		titlePanel.gameObject.SetActive(true);
		titlePanel.Ready ();
	}

	void MainMode()
	{
		titlePanel.gameObject.SetActive(false);
		logoPanel.gameObject.SetActive(false);
		uiTopMenu.gameObject.SetActive(true);
		uiBottomMenu.gameObject.SetActive(true);

		{
			UIWidget topWidget = uiTopMenu.GetComponent<UIWidget>();
			// The top and bottom menus fade in from transparent over 1.5 seconds with an out-quart
			// ease, while the empty panel's black sprite fades up to its base alpha in step.
			DOTween.To (
				delegate(float d) {
					topWidget.alpha = d;
				}, 
				0.0f, 1.0f, 
				1.5f
			).SetEase(Ease.OutQuart);

			UIWidget bottomWidget = uiBottomMenu.GetComponent<UIWidget> ();
			DOTween.To (
				delegate(float d) {
					bottomWidget.alpha = d;
				}, 
				0.0f, 1.0f, 
				1.5f
			).SetEase(Ease.OutQuart);
			
			DOTween.To (
				delegate(float d) {
					emptyPanel.spriteBlack.alpha = d;
				}, 
				0.0f, UIEmptyPanel.baseAlpha, 
				1.5f
			).SetEase(Ease.OutQuart);
		}

		// sequence of beginning
		if (Singleton<GameMgr>.Instance.resultMgr.HasFlag (ResultFlags.eResultFlagHasAD))
		{
			Singleton<GameMgr>.Instance.adMgr.ShowInterstitialAd ();
		}

		// If a result exists and was not yet viewed, the result screen opens; otherwise, or with
		// no result at all, the empty panel opens. The interstitial ad above is requested first
		// when its flag is set.
		if (Singleton<GameMgr>.Instance.resultMgr.HasFlag (ResultFlags.eResultFlagHas))
		{
			if (false == Singleton<GameMgr>.Instance.resultMgr.HasFlag (ResultFlags.eResultFlagViewed))
			{
				goBtnResult.SendMessage ("OnClick");
			}
			else
			{
				goBtnEmpty.SendMessage ("OnClick");
			}
		}
		else
		{
			goBtnEmpty.SendMessage ("OnClick");
		}
	}

	/// <summary>
	/// Opens the quit popup. When it closes, the navigation entry is pushed again with the same
	/// comeAction, so a later back action reopens the popup. Confirming runs GameMgr.OnClickQuit.
	/// </summary>
	public void QuitAction(Action comeAction)
	{
		quitPopup.Open ();

		quitPopup.onClose += delegate() {
			navi.Push (
				gameObject.GetInstanceID(), 
				delegate() {
					QuitAction(comeAction);
				}, 
				comeAction
			);
		};

		quitPopup.onConfirm += GameMgr.OnClickQuit;
	}
	#endregion

	#region Cloud Sync Conflict
	public void ConflictCallback(GameDataResponseBody resBody)
	{
		// Only a ConflictSession status is handled here; every other status does nothing.
		if(GameDataResponseStatus.ConflictSession == resBody.status)
		{
			wallPanel.LockWithAnim();

			// 4. Decode encrypted data
			var decrypted = AES256.Decrypt(resBody.resData);
			var decode = Encoding.UTF8.GetString(decrypted);
			Dictionary<string, object> jsonToken = fastJSON.JSON.ToObject<Dictionary<string, object>>(decode);
			// LastSyncTime is read from the decoded cloud data as Unix time, falling back to 0
			// when absent, and is shown in local time inside the popup text.
			long utcTime = 0L;
			GHelper.DicToObject<long>(jsonToken, "LastSyncTime", 0L, out utcTime);
			DateTime utcDateTime = GHelper.ToDateTimeUtcByUnixTime(utcTime);

			PopupTableData ptd = Singleton<GameMgr>.Instance.dataMgr.GetPopupTableData("POPUP_CONFLICT_PLAY_DATA");
			string popupTitle = Singleton<GameMgr>.Instance.dataMgr.GetLang(ptd.titleKey);
			string popupContent = Singleton<GameMgr>.Instance.dataMgr.GetLang(ptd.contentKey);
			popupContent = GHelper.TryStringFormat(popupContent, utcDateTime.ToLocalTime());

			bool bOpened = commonPopup.Open("POPUP_CONFLICT_PLAY_DATA", popupTitle, popupContent);
			// If the popup cannot open, the wall lock is undone at once so input is not left
			// blocked.
			if(false == bOpened)
			{
				wallPanel.UnlockWithAnim();
				return;
			}

			// The hardware key lock is released only inside the two save callbacks below, so it
			// lasts until one of those saves reports back.
			navi.LockHWKey();

			// Closing keeps the local data and uploads it under a new session; a failure only
			// shows the sync failure popup.
			commonPopup.onClose += delegate() {
				Singleton<GameMgr>.Instance.gameSigner.SaveLocalToCloudWithNewSession
				(
					delegate(GameDataResponseBody saveResBody) {
						navi.UnlockHWKey();
						wallPanel.UnlockWithAnim();

						if(saveResBody.status != GameDataResponseStatus.SuccessLoadSave)
						{
							commonPopup.Open("POPUP_PLAY_DATA_SYNC_FAILUE");
						}
					}
				);
			};

			// Confirming replaces local data with the cloud copy and then reloads the title scene.
			// On failure, the reload waits until the failure popup finishes.
			commonPopup.onConfirm += delegate() {
				Singleton<GameMgr>.Instance.gameSigner.SaveCloudToLocalWithNewSession
				(
					delegate(GameDataResponseBody saveResBody) {
						navi.UnlockHWKey();
						wallPanel.UnlockWithAnim();

						if(saveResBody.status != GameDataResponseStatus.SuccessLoadSave)
						{
							commonPopup.Open("POPUP_PLAY_DATA_SYNC_FAILUE");
							commonPopup.onFinish += delegate() {

								SceneLoader loader = SceneLoader.Loader()
									.SetSceneName("Scene_Ep3_Fix")
									.SetSceneMode(SceneLoadMode.eSceneTitle)
									.SetBGM("BGM_UI_1");

								SceneLoader.AsyncLoadScene(loader);
							};
						}
						else
						{
							SceneLoader loader = SceneLoader.Loader()
								.SetSceneName("Scene_Ep3_Fix")
								.SetSceneMode(SceneLoadMode.eSceneTitle)
								.SetBGM("BGM_UI_1");

							SceneLoader.AsyncLoadScene(loader);
						}
					}
				);
			};
		}
	}
	#endregion
}
