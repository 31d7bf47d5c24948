/*
 * Runs the settings screen. Each time it is enabled, it mirrors the saved sound, music and
 * notification flags into toggles and shows the sign-in state, user ID, last sync time, app
 * version and graphic tier; it also registers a navigation entry and a sync-result listener.
 * Toggle handlers write flags back to saved data and apply them at once. Buttons start a
 * customer-support reward request, a sign-out with a final cloud sync, a language cycle, a forced
 * sync, or a resolution change that reverts unless confirmed. The parent UIRootMain4's wall panel
 * blocks input during network and sync steps.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class UISettingPanel1 : MonoBehaviour
{
	public GameObject goBtnCheat;
	public GameObject goBtnCredit;
	public GameObject goBtnSound;
	public GameObject goBtnBGM;
	public GameObject goBtnNoti;

	public UISprite spriteSignInOut;
	public UILabel labelUUID;
	public UILabel labelLastSyncTime;
	public UILabel labelAppVersion;

	public GameObject btnGraphicHigh;
	public GameObject btnGraphicMedium;
	public GameObject btnGraphicLow;

	/// <summary>
	/// Set only when this panel locked the wall for a forced sync, so ForceSyncResult releases that
	/// lock and not one taken elsewhere.
	/// </summary>
	private bool hasLockInSetting = false;

	/// <summary>
	/// Handle of the language coroutine, which runs on GameMgr; while it is non-null a change is in
	/// progress and further clicks are ignored.
	/// </summary>
	private Coroutine coroutineChangeLang;

	#region Unity Funcs
	void OnEnable()
	{
		// Without saved data, the panel sets nothing up and registers no sync listener.
		if(null == Singleton<GameMgr>.Instance.savedData)
		{
			return;
		}

		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();
		comp.uiBottomMenu.MenuDown ();
		// This navigation entry is keyed to the panel's instance ID, and its third callback clicks
		// the root's setting button.
		comp.navi.Push (
			gameObject.GetInstanceID(), 
			null,
			delegate() {
				comp.goBtnSetting.SendMessage("OnClick");
			}
		);

		if(null != Singleton<GameMgr>.Instance.savedData)
		{
			// sound & bgm
			goBtnSound.GetComponent<UIToggle> ().value = Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagSound);
			goBtnBGM.GetComponent<UIToggle> ().value = Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagBGM);
			goBtnNoti.GetComponent<UIToggle> ().value = Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagPush);
		}

		if (true == Singleton<GameMgr>.Instance.gameSigner.authenticated)
		{
			// sign 
			spriteSignInOut.spriteName = "Google_Sign_out_normal";
			spriteSignInOut.GetComponent<UIButton>().pressedSprite = "Google_Sign_out_pressed";
		}
		else
		{
			// not sign
			spriteSignInOut.spriteName = "Google_Sign_in_normal";
			spriteSignInOut.GetComponent<UIButton>().pressedSprite = "Google_Sign_in_pressed";
		}

		labelUUID.text = Singleton<GameMgr>.Instance.savedData.GetShortUserID ();

		UpdateSyncTime ();

		labelAppVersion.text = GHelper.TryStringFormat ("V. {0}", Application.version);

		goBtnCheat.SetActive (false);

		UpdateCurrentGraphicOption ();

		// Cleared on every enable so a lock flag from an earlier visit does not carry over.
		hasLockInSetting = false;
		Singleton<GameMgr>.Instance.gameSigner.onSyncResult += ForceSyncResult;
	}

	void UpdateSyncTime()
	{
		// A sync time of zero or below means none was recorded and shows a placeholder; otherwise
		// the Unix time is shown in local time using the localized time format.
		if(0L >= Singleton<GameMgr>.Instance.savedData.lastSyncTime)
		{
			labelLastSyncTime.text = "...";
		}
		else
		{
			DateTime utcDateTime = GHelper.ToDateTimeUtcByUnixTime(Singleton<GameMgr>.Instance.savedData.lastSyncTime);
			
			string format = Singleton<GameMgr>.Instance.dataMgr.GetLang("KeyTimeFormat");

			labelLastSyncTime.text = GHelper.TryStringFormat(format, utcDateTime.ToLocalTime());
		}
	}

	void OnDisable()
	{
		if (Singleton<GameMgr>.isQuitting) return;
		if (null == Singleton<GameMgr>.Instance.gameSigner) return;

		Singleton<GameMgr>.Instance.gameSigner.onSyncResult -= ForceSyncResult;

		// The language coroutine was started on GameMgr, and Unity stops a coroutine only through
		// the behaviour that started it, so it is stopped there.
		if (null != coroutineChangeLang)
		{
			Singleton<GameMgr>.Instance.StopCoroutine (coroutineChangeLang);
			coroutineChangeLang = null;
		}
	}
	#endregion

	#region Functions
	public void OnChangedSoundToggle(UIToggle toggle)
	{
		// The saved flag and the global NGUI sound volume change together, matching the mapping
		// UIRootMain4.Ready applies at scene start.
		if (true == toggle.value) 
		{
			Singleton<GameMgr>.Instance.savedData.IncSavedStatus(SavedFlags.eSavedFlagSound);
			
			NGUITools.soundVolume = 1f;
		} 
		else 
		{
			Singleton<GameMgr>.Instance.savedData.RemSavedStatus(SavedFlags.eSavedFlagSound);
			
			NGUITools.soundVolume = 0f;
		}
	}
	
	public void OnChangedBGMToggle(UIToggle toggle)
	{
		// Turning music off always goes through, but turning it on while the flag is already set
		// returns before saved data or the sound manager are touched.
		if (true == Singleton<GameMgr>.Instance.savedData.HasSavedStatus (SavedFlags.eSavedFlagBGM)) 
		{
			if(true == toggle.value)
			{
				// 기존값이 bgm 재생이면 무처리
				return ;
			}
		}

		if (true == toggle.value) 
		{
			Singleton<GameMgr>.Instance.savedData.IncSavedStatus(SavedFlags.eSavedFlagBGM);
		} 
		else 
		{
			Singleton<GameMgr>.Instance.savedData.RemSavedStatus(SavedFlags.eSavedFlagBGM);
		} 

		Singleton<GameMgr>.Instance.soundMgr.BGM (toggle.value);
	}

	public void OnChangedNotiToggle(UIToggle toggle)
	{
		if (true == toggle.value) 
		{
			Singleton<GameMgr>.Instance.savedData.IncSavedStatus(SavedFlags.eSavedFlagPush);
		} 
		else 
		{
			Singleton<GameMgr>.Instance.savedData.RemSavedStatus(SavedFlags.eSavedFlagPush);
		}

		// The notification manager is refreshed after the flag changes so it reads the new value.
		Singleton<GameMgr>.Instance.notiMgr.Refresh ();
	}

	public void OnClickSupport()
	{
		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();

		comp.commonPopup.Open ("POPUP_CUSTOMER_SUPPORT");

		// Confirming the support popup starts the reward request.
		comp.commonPopup.onConfirm += RequestCustomerSupportWithHttpClient;
	}

	/// <summary>
	/// Requests a customer-support reward: it obtains an HTTP client, locks the wall, posts the
	/// game id and short user ID, and grants the returned amount of hard currency.
	/// </summary>
	void RequestCustomerSupportWithHttpClient()
	{
		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();

		HttpClient hc = Singleton<GameMgr>.Instance.netMgr.ResourceHttpClient
		(
			GHelper.GetUniqueSerialKey()
		);

		// With no client available, the failure popup opens and the wall is never locked.
		if(null == hc)
		{
			comp.commonPopup.Open("POPUP_CUSTOMER_SUPPORT_FAILURE");
			return;
		}

		// Lock
		comp.wallPanel.LockWithAnim ();

		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField ("gameid", "YOUR_GAME_ID");
		wwwForm.AddField ("idx", Singleton<GameMgr>.Instance.savedData.GetShortUserID());

		HttpRequest httpReq = new HttpRequest();
		httpReq.PostForm ("http://203.0.113.10:33364/GameData/GameReward.aspx", wwwForm);

		// setup call back
		// complete
		httpReq.OnComplete (
			delegate(WWW thatWWW, HttpRequest thatHttpRequest) {
				string res = thatWWW.text.Trim();
				int hardCurrency = 0;
				
				// A body that is not an integer leaves the amount at 0, so it counts as failure
				// along with any value of 0 or below. For example, a body of " 50 " trims to 50,
				// grants 50 hard currency and logs it.
				int.TryParse(res, out hardCurrency);

				if(0 >= hardCurrency)
				{
					comp.commonPopup.Open("POPUP_CUSTOMER_SUPPORT_FAILURE");
				}
				else
				{
					Singleton<GameMgr>.Instance.savedData.AddHardCurrency(hardCurrency);
					
					Singleton<GameMgr>.Instance.gaMgr.LogEvent("UserStats"
					                                           , "CSHardCurrency"
					                                           , Singleton<GameMgr>.Instance.savedData.GetShortUserID()
					                                           , hardCurrency);
					
					comp.commonPopup.Open("POPUP_CUSTOMER_SUPPORT_SUCCESS"
					                      , delegate() {
						return comp.commonPopup.WhenReward(hardCurrency, GameEnums.eHardCurrency);
					}
					);
				}
			}
		);
		
		// Error
		httpReq.OnError (
			delegate(WWW thatWWW, HttpRequest thatHttpRequest) {
				comp.commonPopup.Open("POPUP_CUSTOMER_SUPPORT_FAILURE");
			}
		);
		
		// Finish
		httpReq.OnFinish (
			delegate(WWW thatWWW, HttpRequest thatHttpRequest) {
				// Unlock
				comp.wallPanel.UnlockWithAnim ();

				Singleton<GameMgr>.Instance.netMgr.ReleaseHttpClient(hc.clientID);
			}
		);

		hc.Request (httpReq);
	}

	public void OnLoginOrLogout()
	{
		// Signed-in players go through a sync and then sign out; signed-out players are sent to
		// the title scene.
		if (true == Singleton<GameMgr>.Instance.gameSigner.authenticated)
		{
			StartCoroutine (LogoutWithSync ());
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

	public IEnumerator LogoutWithSync()
	{
		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();
		
		// is busy
		comp.wallPanel.LockWithAnim ();

		Singleton<GameMgr>.Instance.gameSigner.SyncToCloud ();
		
		// Polls once per frame until the signer reports no sync task, so SignOut runs only after
		// the sync has finished.
		while (Singleton<GameMgr>.Instance.gameSigner.syncTaskStatus != SyncTaskStatus.eSyncNone) 
		{
			// wait. cloud update task finish...
			yield return null;
		}
		
		Singleton<GameMgr>.Instance.gameSigner.SignOut ();

		Singleton<GameMgr>.Instance.savedData.IncSavedStatus (SavedFlags.eSavedFlagManualLogin);
		
		comp.wallPanel.UnlockWithAnim ();

		SceneLoader loader = SceneLoader.Loader()
			.SetSceneName("Scene_Ep3_Fix")
				.SetSceneMode(SceneLoadMode.eSceneTitle)
				.SetBGM("BGM_UI_1");
		
		SceneLoader.AsyncLoadScene(loader);	
	}

	public void OnClickLanguage ()
	{
		// A second click while a change is running is ignored.
		if (null != coroutineChangeLang) 
		{
			return;
		}

		// Started on GameMgr rather than on this panel, which is why OnDisable stops it through
		// GameMgr.
		coroutineChangeLang = Singleton<GameMgr>.Instance.StartCoroutine (ChangeLanguage ());
	}

	public IEnumerator ChangeLanguage()
	{
		// Steps to the next language, loads its language pack, then relabels everything under the
		// UIRootMain4 root; the handle is cleared only after the relabel finishes.
		Singleton<GameMgr>.Instance.dataMgr.ChangeNextLanguage ();

		yield return Singleton<GameMgr>.Instance.StartCoroutine (
			Singleton<GameMgr>.Instance.dataMgr.LoadLangPackXML(Singleton<GameMgr>.Instance.dataMgr.langCode)
		);

		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();

		yield return Singleton<GameMgr>.Instance.StartCoroutine(GHelper.ChangeLanguage (comp.transform));

		coroutineChangeLang = null;
	}

	public void OnClickCheat ()
	{
	}

	public void OnClickCredit()
	{
		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();

		comp.goBtnCredit.SendMessage ("OnClick");
	}

	public void OnClickSyncForce ()
	{
		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();

		comp.wallPanel.LockWithAnim ();

		// Marks that this panel owns the wall lock, so the next sync result unlocks it.
		hasLockInSetting = true;

		Singleton<GameMgr>.Instance.gameSigner.SyncToCloud ();
	}

	void ForceSyncResult(GameDataResponseBody resBody)
	{
		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();

		if (true == hasLockInSetting) 
		{
			comp.wallPanel.UnlockWithAnim ();
			
			hasLockInSetting = false;
		}

		if(GameDataResponseStatus.SuccessLoadSave == resBody.status)
		{
			UpdateSyncTime();
		}
		else if(GameDataResponseStatus.ConflictSession == resBody.status)
		{
			
		}
		else
		{
			comp.commonPopup.Open("POPUP_PLAY_DATA_SYNC_FAILUE");
		}
	}

	/// <summary>
	/// The sync time text uses the localized time format, so it is rebuilt when the language
	/// changes.
	/// </summary>
	public void OnChangedLang()
	{
		UpdateSyncTime ();
	}

	public bool TrySetResolution(int width, int height)
	{
		// The current resolution is captured before anything changes so that closing the popup can
		// restore it.
		Resolution curResolution = Screen.currentResolution;
		
		// If either requested dimension equals the current one, it returns false and nothing
		// changes. For example, at 1280x720 a request for 800x450 proceeds.
		if(width == curResolution.width)
		{
			// No changed resolution width.
			return false;
		}
		if(height == curResolution.height)
		{
			// No changed resolution height.
			return false;
		}
		
		Screen.SetResolution (width, height, true);
		
		PopupTableData ptd = Singleton<GameMgr>.Instance.dataMgr.GetPopupTableData("POPUP_TRY_SET_RESOLUTION");
		string popupTitle = Singleton<GameMgr>.Instance.dataMgr.GetLang(ptd.titleKey);
		string popupContent = Singleton<GameMgr>.Instance.dataMgr.GetLang(ptd.contentKey);

		UIRootMain4 comp = GetComponentInParent<UIRootMain4>();
		
		bool bOpened = comp.commonPopup.Open(
			"POPUP_TRY_SET_RESOLUTION", popupTitle, popupContent
		);

		// Closing restores the captured resolution, confirming saves the new one, and finishing
		// refreshes the graphic toggles; the popup counts down from 5.
		if(true == bOpened)
		{
			comp.commonPopup.onClose += delegate() {
				Screen.SetResolution(curResolution.width, curResolution.height, true);
			};
			comp.commonPopup.onConfirm += delegate() {
				Singleton<GameMgr>.Instance.savedData.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height);
			};
			comp.commonPopup.onFinish += delegate() {
				UpdateCurrentGraphicOption();
			};
			
			comp.commonPopup.StartCoroutine(comp.commonPopup.CoroutineCountDown(5, popupContent));
		}
		
		return true;
	}

	void UpdateCurrentGraphicOption()
	{
		// Picks the tier toggle from the saved width: 801 and above is high, 481 to 800 is medium,
		// and anything lower is low. The three buttons' widths of 1280, 800 and 480 each land in
		// their own tier.
		int width = Singleton<GameMgr>.Instance.savedData.resolution.width;
		UIToggle uiToggle = null;

		if (width >= 801) {
			uiToggle = btnGraphicHigh.GetComponent<UIToggle>();
		} else if (width >= 481) {
			uiToggle = btnGraphicMedium.GetComponent<UIToggle>();
		} else { 
			uiToggle = btnGraphicLow.GetComponent<UIToggle>();
		}

		uiToggle.value = true;
	}

	public void OnGraphicLow()
	{
		TrySetResolution (480, 270);
	}
	public void OnGraphicMedium()
	{
		TrySetResolution (800, 450);
	}
	public void OnGraphicHigh()
	{
		TrySetResolution (1280, 720);
	}
	#endregion
}
