/*
 * Shows one stage entry: number, localized name and type, icon, lock state and mission stars. A
 * click raises onClickStageItem. Ready fills everything from the StageProperty, and when the stage
 * is the saved current stage, it clicks itself one frame later.
 */
using UnityEngine;
using System.Collections;

public class UIStageItem1 : MonoBehaviour {
	public UIButton button;
	public UILabel labelStageNum;
	public UILabel labelStageName;
	public UILabel labelStageType;
	public UISprite spriteStageTypeIcon;

	public UISprite spriteLocked;
	public UISprite[] spriteStars;

	/// <summary>
	/// Starts with an empty handler, so raising it without subscribers does not throw.
	/// </summary>
	public event System.EventHandler<System.EventArgs> onClickStageItem = (object a, System.EventArgs b) => {};

    public StageProperty spty { get; private set; }
	public void Ready(StageProperty thatSpty) {
		spty = thatSpty;
		
		OnChangedLang ();
		
		
		spriteStageTypeIcon.type = UIBasicSprite.Type.Simple;
		// The icon is made pixel-perfect with a free aspect, then switched to height-based aspect,
		// so setting height 200 scales the width in proportion.
		spriteStageTypeIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		spriteStageTypeIcon.spriteName = spty.linkStageTyPty.iconName;
		spriteStageTypeIcon.MakePixelPerfect();
		spriteStageTypeIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		spriteStageTypeIcon.height = 200;

		StageACL acl = Singleton<GameMgr>.Instance.savedData.GetStageACL(spty.stageID);
		
		labelStageNum.text = StrStageID(spty.stageID);
		button.enabled = true;

		spriteLocked.gameObject.SetActive(false);
		// A stage with no saved ACL is shown locked, and its button is disabled.
		if (null == acl) {
			button.enabled = false;
			spriteLocked.gameObject.SetActive(true);
		} else if (Singleton<GameMgr>.Instance.resultMgr.openedStageID == spty.stageID) {
			// 오픈된 스테이지가 있어시, 완료할려고 했으나 리트라이 항목을 선택한 경우
			if (0 >= acl.failureCount && 0 >= acl.successCount) {
				// A stage opened from results but with no recorded success or failure has its
				// opened ID cleared, and plays the lock sprite's tween.
				Singleton<GameMgr>.Instance.resultMgr.ResetOpenedStageID();
				
				spriteLocked.gameObject.SetActive(true);
				GHelper.BeginUITweener(spriteLocked.gameObject);
			}
		}

		for (int i = 0; i < spriteStars.Length; ++i)
		{
			spriteStars[i].enabled = false;

			// 미션이 3개가 되지 않을 수도 있다 테스트 있을 수도. ㅠㅠ
			if (spty.missionIDs.Count <= i) {	
				continue;
			}

			if (Singleton<GameMgr>.Instance.savedData.IsCompletionMission(spty.missionIDs[i])) {
				spriteStars[i].enabled = true;
			}
		}

		if (spty.stageID == Singleton<GameMgr>.Instance.savedData.currentStageID) {
			StartCoroutine(SelectDelay());
		}
	}

	/// <summary>
	/// Thousands become the episode and the remainder divided by 10 becomes the stage number. For
	/// example, 12030 gives "12-3", and 1005 gives "1-0".
	/// </summary>
	public static string StrStageID(int stageID) {
		return GHelper.TryStringFormat("{0}-{1}", stageID / 1000, (stageID % 1000) / 10);
	}

	IEnumerator SelectDelay() {
		yield return null;		
		gameObject.SendMessage("OnClick");
	}
	
	#region
	void OnClick() {
		onClickStageItem(this, System.EventArgs.Empty);
	}

	void OnChangedLang() {
		labelStageName.text = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog(spty.titleKey);
		labelStageType.text = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog(spty.linkStageTyPty.typeName);		
	}
    #endregion
}
