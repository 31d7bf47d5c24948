/*
 * Runs the pause menu. Opening locks the shared wall panel, shows the frame, refreshes the retry
 * button and sets timeScale to 0. Closing restores timeScale to 1, unlocks the wall and
 * deactivates the panel. Resume plays a 3-2-1 countdown on unscaled time before closing. Enabling
 * the panel shows the bottom banner ad and disabling hides it.
 */
using UnityEngine;
using DG.Tweening;

public class UIPausePanel1 : MonoBehaviour 
{
	public UIPlayWallPanel wallPanel;


	public UILabel labelPauseCount;
	public UISprite spriteFrame;
	Sequence sequence;
	public GameObject goRetryBtn;
	public UILabel labelRetryStaminaAmt;
	public UILabel labelRetryCount;


	void Awake()
	{
		this.labelPauseCount.gameObject.SetActive (false);
	}


	/// <summary>
	/// True only while the resume countdown sequence is still running.
	/// </summary>
	public bool IsClosing()
	{
		if (	null != this.sequence
			&&	false == this.sequence.IsComplete()) {
			return true;
		}
		return false;
	}

	public void OpenPausePanel()
	{
		// Reopening mid-countdown kills the sequence so its OnComplete cannot close the panel just
		// opened.
		if (	null != this.sequence
			&&	false == this.sequence.IsComplete()) {
			this.sequence.Kill();
			this.sequence = null;
		}

		this.gameObject.SetActive (true);
		this.wallPanel.LockPanel ();

		this.spriteFrame.gameObject.SetActive (true);
		this.labelPauseCount.gameObject.SetActive (false);

		UIPausePanel1.SetRetryStaminaLabel (goRetryBtn, labelRetryStaminaAmt, labelRetryCount);

		Time.timeScale = 0.0f;
	}


	/// <summary>
	/// The collider is disabled when no retries remain or HasStamina returns false; the cost and
	/// count labels are filled either way.
	/// </summary>
	public static void SetRetryStaminaLabel(GameObject goBtnRoot, UILabel thatLabelRetryStaminaAmt, UILabel thatLabelRetryCount)
	{
		bool enoughStamina = false;
		goBtnRoot.GetComponent<BoxCollider>().enabled = true;
		StageProperty pty = GameMgr.Instance.stageMgr.pty;
		if( 0 >= GameMgr.Instance.resultMgr.remainRetryCount
			|| false == GameMgr.Instance.savedData.HasStamina(pty.staminaRetry, out enoughStamina)
		  ){
			goBtnRoot.GetComponent<BoxCollider>().enabled = false;
		}

		thatLabelRetryStaminaAmt.text = GHelper.TryStringFormat ("-{0}", pty.staminaRetry);
		thatLabelRetryCount.text = GHelper.TryStringFormat ("{0}", GameMgr.Instance.resultMgr.remainRetryCount);
	}

	public void ClosePausePanel()
	{
		Time.timeScale = 1.0f;
		this.wallPanel.UnlockPanel ();
		this.gameObject.SetActive (false);
	}
	void OnEnable()
	{
		GameMgr.Instance.adMgr.ShowBottomBanner();
	}

	void OnDisable()
	{
        // Checked for null so disabling still works when no GameMgr instance exists.
        if (null != GameMgr.Instance)
        {
		    GameMgr.Instance.adMgr.HideBottomBanner();
        }
	}
	public void OnClickResume()
	{
		this.spriteFrame.gameObject.SetActive (false);
		// Countdown: after 0.3 s "3" appears at half scale. Three 1-second scale-ups each end by
		// swapping the digit and resetting the scale, about 3.3 s in total. The last step sets
		// scale to zero, hiding the label.
		this.sequence = DOTween.Sequence ();
		this.sequence.Append (DOVirtual.DelayedCall (0.3f, () => {
			this.labelPauseCount.gameObject.SetActive(true);

			this.labelPauseCount.transform.localScale = Vector3.one * 0.5f;
			this.labelPauseCount.text = "3";
		}));

		// 3 => 2
		this.sequence.Append (this.labelPauseCount.transform.DOScale (1.0f, 1)
			.SetEase (Ease.OutExpo).OnComplete (() => {
			this.labelPauseCount.transform.localScale = Vector3.one * 0.5f;
			this.labelPauseCount.text = "2";	
		}));

		// 2 => 1
		this.sequence.Append (this.labelPauseCount.transform.DOScale (1.0f, 1)
			.SetEase (Ease.OutExpo).OnComplete (() => {
			this.labelPauseCount.transform.localScale = Vector3.one * 0.5f;
			this.labelPauseCount.text = "1";	
		}));

		// 1 => 0
		this.sequence.Append (this.labelPauseCount.transform.DOScale (1.0f, 1)
			.SetEase (Ease.OutExpo).OnComplete (() => {
			this.labelPauseCount.transform.localScale = Vector3.zero;
			this.labelPauseCount.text = "0";	
		}));

		// Unscaled update is required, since timeScale is 0 while paused.
		this.sequence.SetUpdate (true);
		this.sequence.OnComplete (() => {
			this.ClosePausePanel ();
		});
	}

	public void OnClickReturnToMain()
	{
		this.ClosePausePanel ();
		HeroPropertyCache hpc = GameMgr.Instance.heroPropertyCache;
		if (	null != hpc
			&& 	false == hpc.health.IsDead ()) {
			// A living hero gets the eInvincibleForEnding buff before the result transition; a
			// dead or missing hero is skipped.
			hpc.heroBuff.ApplyBuff (BuffFactory.Create (HeroBuffTypes.eInvincibleForEnding));
		}
		GameMgr.Instance.resultMgr.GoToResult (false, false);
	}

	public void OnClickRetry()
	{
		// The panel closes only when TryRetry succeeds; otherwise it stays open with time frozen.
		if ( true == GameMgr.Instance.resultMgr.TryRetry (GameMgr.Instance.stageMgr.pty))
		{
			this.ClosePausePanel ();
		}
	}
}
