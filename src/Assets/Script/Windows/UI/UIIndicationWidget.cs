/*
 * Drives the in-stage indication HUD. Bind hides every label and indicator and plays a timed
 * title, condition and progress intro. It then starts a coroutine that counts nearby off-screen
 * zombies on each side of the hero, hooks the escape-distance display for survival-time stages,
 * and subscribes to stage and hero events that fade result text in or out. OnDisable pauses the
 * counting coroutine and OnEnable resumes it, so the loop keeps its place across deactivation. The
 * tweens use unscaled updates, so they still animate while time scale is zero.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using DG.Tweening;

/// <summary>
/// One side's off-screen zombie counter; UpdateZombieIndication uses index 0 for the left side and
/// index 1 for the right.
/// </summary>
[System.Serializable]
public class ZombieIndication {
	public GameObject goRoot;
	public UILabel labelCount;
}

/// <summary>
/// One side's escape-distance readout; index 0 shows for negative distances and index 1 for
/// positive ones.
/// </summary>
[System.Serializable]
public class EscapeIndication {
	public GameObject goRoot;
	public UILabel labelMeter;
}

public class UIIndicationWidget : MonoBehaviour {
	public UILabel labelStageTitle;
	public UILabel labelCondition;
	public UILabel labelProgress;
	public UILabel labelStageResult;
	public ZombieIndication[] zombieIndications;
	public EscapeIndication[] escapeIndications;
	CoroutineController coroutineController;

	public float minZombieDist = 1.0f;
	public float maxZombieDist = 10.0f;

	void OnDisable()
	{
		if (this.coroutineController != null)
		{
			if (this.coroutineController.state == CoroutineState.Running)
			{
				this.coroutineController.Pause();
			}
			else if (this.coroutineController.state == CoroutineState.Finished)
			{
				// A paused controller is kept so OnEnable can resume it; a finished one is
				// released.
				this.coroutineController = null;
			}
		}
	}

	void OnEnable()
	{
		if (	this.coroutineController != null
			&&	this.coroutineController.state == CoroutineState.Paused)
		{
			this.coroutineController.Resume();
		}
	}



	public void Bind(StageMgr stageMgr, HeroPropertyCache hpc, float stayTime)
	{
		labelStageTitle.gameObject.SetActive(false);
		labelCondition.gameObject.SetActive(false);
		labelProgress.gameObject.SetActive(false);
		labelStageResult.gameObject.SetActive(false);
		this.ViewStageTitleConditionProgress(stageMgr.pty.titleKey, stageMgr.pty.linkStageTyPty.contentFormatKey);

		Array.ForEach(zombieIndications, zi => zi.goRoot.SetActive(false));
		Array.ForEach(escapeIndications, ei => ei.goRoot.SetActive(false));
		
		// This controller is the one OnDisable pauses and OnEnable resumes.
		coroutineController = this.StartCoroutineEx(this.UpdateZombieIndication(hpc));

		BindSurvivalEscapeIndication(stageMgr);

		///////////////////Event

		stageMgr.onChangedClearCondition += OnChangeClearCondition;
		// The handler is subscribed before this call, so anything the call raises already reaches
		// OnChangeClearCondition.
		stageMgr.OnChangedClearCondition();

		stageMgr.onChangedClearProgress += OnChangedClearProgress;
		stageMgr.OnChangedClearProgress();

		stageMgr.onStageSuccess += OnStageSuccess;
		stageMgr.onStageFailure += OnStageFailure;
		hpc.onDie += OnCharacterDie;
		hpc.onRevive += OnCharacterRevive;
	}


	public void OnStageSuccess()
	{
		labelStageResult.gameObject.SetActive(true);
		labelStageResult.alpha = 0;
		labelStageResult.text = GameMgr.Instance.dataMgr.GetLang("Stage_Clear_Success");

		DOTween.To(d => {
			labelStageResult.alpha = d;
		}, 0, 1, 2f)
		.SetEase(Ease.InCirc)
		.SetUpdate(true);
	}

	public void OnStageFailure()
	{
		labelStageResult.gameObject.SetActive(true);
		labelStageResult.alpha = 0;
		labelStageResult.text = GameMgr.Instance.dataMgr.GetLang("Stage_Clear_Failure");

		DOTween.To(d => {
			labelStageResult.alpha = d;
		}, 0, 1, 2f)
		.SetEase(Ease.InCirc)
		.SetUpdate(true);
	}

	public void OnCharacterDie(HeroPropertyCache hpc)
	{
		labelStageResult.gameObject.SetActive(true);
		labelStageResult.alpha = 0;
		labelStageResult.text = GameMgr.Instance.dataMgr.GetLang("Stage_Death");

		DOTween.To(d => {
			labelStageResult.alpha = d;
		}, 0, 1, 2f)
		.SetEase(Ease.InCirc)
	   .SetUpdate(true);
	}

	/// <summary>
	/// Undoes OnCharacterDie's message by fading the label from 1 to 0 over one second, then hides
	/// it.
	/// </summary>
	public void OnCharacterRevive(HeroPropertyCache hpc)
	{
		DOTween.To(d => {
			labelStageResult.alpha = d;
		}, 1, 0, 1f)
		.SetEase(Ease.OutCirc)
		.SetUpdate(true)
		.OnComplete(() => {
			labelStageResult.gameObject.SetActive(false);
		});
	}


	public void OnChangeClearCondition(string contentText)
	{
		labelCondition.text = contentText;
	}

	public void OnChangedClearProgress(string progressText)
	{
		labelProgress.text = progressText;
	}



	
		
	/// <summary>
	/// Timeline on unscaled time: the title fades in for 1.15 s and out for 1.15 s, ending at 2.3
	/// s. At 2 s the progress fade-in (1 s) and the condition sequence start. The condition
	/// sequence fades in for 1 s, holds at 1 for 7 s and fades out for 2 s, so it ends at 12 s. The
	/// title's OnComplete activates both labels at 2.3 s.
	/// </summary>
	void ViewStageTitleConditionProgress(string titleKey, string contentKey)
	{
		// Title => Condition, Progress 순으로 들어와야 한다.
		// ==, ==, === 길이 순으로 들어와야 보기 좋다.

		Sequence seqTotal = DOTween.Sequence();
		seqTotal.SetUpdate(true);
		
		this.labelStageTitle.text = GameMgr.Instance.dataMgr.GetLang(titleKey);
		this.labelCondition.text = GameMgr.Instance.dataMgr.GetLang(contentKey);
		
		this.labelStageTitle.gameObject.SetActive(true);
		this.labelStageTitle.alpha = 0f;
		Sequence seqTitle = DOTween.Sequence();
		seqTitle.Append(DOTween.To(delta => {
			this.labelStageTitle.alpha = delta;
		}, 0f, 1f, 1.15f).SetEase(Ease.InCirc));
		seqTitle.Append(DOTween.To(delta => {
			this.labelStageTitle.alpha = delta;
		}, 1f, 0f, 1.15f).SetEase(Ease.InCirc));
		seqTitle.OnComplete(() => {
			this.labelStageTitle.gameObject.SetActive(false);
			
			this.labelCondition.alpha = 0f;
			this.labelCondition.gameObject.SetActive(true);
			
			this.labelProgress.alpha = 0f;
			this.labelProgress.gameObject.SetActive(true);
		});

		Sequence seqProgress = DOTween.Sequence();
		seqProgress.Append(DOTween.To(delta => {
			this.labelProgress.alpha = delta;
		}, 0f, 1f, 1f).SetEase(Ease.InCirc));


		Sequence seqCondition = DOTween.Sequence();
		seqCondition.Append(DOTween.To(delta => {
			this.labelCondition.alpha = delta;
		}, 0f, 1f, 1f).SetEase(Ease.InCirc));
		seqCondition.Append(DOTween.To(delta => {
			this.labelCondition.alpha = delta;
		}, 1f, 1f, 7f).SetEase(Ease.InCirc));
		seqCondition.Append(DOTween.To(delta => {
			this.labelCondition.alpha = delta;
		}, 1f, 0f, 2f).SetEase(Ease.InCirc));
		// The label is left active but empty at full alpha, so text assigned later through
		// OnChangeClearCondition is fully visible.
		seqCondition.OnComplete(() => {
			this.labelCondition.text = string.Empty;
			this.labelCondition.alpha = 1f;
		});

		seqTotal.Append(seqTitle);
		seqTotal.Insert(2f, seqProgress);
		seqTotal.Insert(2f, seqCondition);
	}

	
	/// <summary>
	/// Shows the text for 30% of stayTime, then fades it out over the remaining 70%. With stayTime
	/// 5, the text holds for 1.5 s and fades for 3.5 s. The wait uses scaled time, while the fade
	/// ignores time scale.
	/// </summary>
	IEnumerator BeginToViewSimpleInfo(UILabel labelInfo, string contentText, float stayTime)
	{
		labelInfo.gameObject.SetActive(true);
		labelInfo.text = contentText;

		yield return new WaitForSeconds(stayTime * 0.3f);

		DOTween.To(delta => {
			labelInfo.alpha = delta;
		}, 1f, 0f, stayTime * 0.7f)
		.SetUpdate(true)
		.SetEase(Ease.InCirc)
		.OnComplete(() => {
			labelInfo.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Each pass waits one frame per zombie and then 0.3 s, so ten zombies take ten frames plus 0.3
	/// s per refresh. Count is re-read on every step, so changes to the list during a pass are
	/// picked up.
	/// </summary>
	IEnumerator UpdateZombieIndication(HeroPropertyCache hpc)
	{
		while (true)
		{
			int leftCount = 0;
			int rightCount = 0;
			int heroDir = hpc.transform.forward.x.CheckSign();

			for (int i = 0; i < Singleton<GameMgr>.Instance.stageMgr.activeZombies.Count; ++i)
			{
				ZombiePropertyCache zpc = Singleton<GameMgr>.Instance.stageMgr.activeZombies[i];

				yield return null;

				float dist = zpc.transform.position.x - hpc.transform.position.x;

				if (	Mathf.Abs(dist) >= 8.0f)
				{
					continue;
				}

				// Zombies on the side the hero faces are skipped. For example, a hero facing right
				// (heroDir > 0) at x = 0 ignores a zombie at x = 5 but keeps one at x = -5.
				if (0 < heroDir && 0.0f < dist)
				{
					continue;
				}

				if (0 > heroDir && 0.0 > dist)
				{
					continue;
				}
				
				Vector3 screenPoint = Camera.main.WorldToScreenPoint (zpc.transform.position);

				// Zombies already inside the camera's pixel rect need no indicator.
				if (Camera.main.pixelRect.Contains (screenPoint) == true)
				{
					continue;
				}

				// A zombie at exactly the hero's x counts as right.
				if (0.0f <= dist)
				{
					rightCount++;
				}
				else
				{
					leftCount++;
				}
			}

			// zombieIndications needs at least two entries: left count to index 0, right count to
			// index 1.
			UpdateMonsterCountLabel (this.zombieIndications [0], leftCount);
			UpdateMonsterCountLabel (this.zombieIndications [1], rightCount);

			yield return new WaitForSeconds (0.3f);
		}
	}

	void UpdateMonsterCountLabel(ZombieIndication zombieIndication, int amt)
	{
		if (0 < amt)
		{
			zombieIndication.goRoot.SetActive (true);
			zombieIndication.labelCount.text = GHelper.TryStringFormat ("{0}", amt);
		}
		else
		{
			zombieIndication.goRoot.SetActive (false);
		}
	}


	///////////////////////////Escape Effect



	public void BindSurvivalEscapeIndication(StageMgr stageMgr)
	{
		// The cast yields null for any other clear strategy, so non-survival stages never show the
		// escape indicators.
		StageClearSurvivalTime ss = stageMgr.strategy as StageClearSurvivalTime;
		if (null == ss)
		{
			return;
		}

		ss.onUpdateBetweenDist += OnUpdateSurvivalEscapeIndication;
	}

	public void OnUpdateSurvivalEscapeIndication(int betweenDist)
	{
		EscapeIndication ei = null;
		// The sign picks the side and the magnitude is shown. For example, -12 shows "12" on index
		// 0 and hides index 1; 0 hides both.
		if (0 < betweenDist)
		{
			ei = this.escapeIndications [1];
			this.escapeIndications [0].goRoot.SetActive (false);
			this.escapeIndications [1].goRoot.SetActive (true);
			ei.labelMeter.text = GHelper.TryStringFormat ("{0}", Mathf.Abs (betweenDist));
		}
		else if (0 > betweenDist)
		{
			ei = this.escapeIndications[0];
			this.escapeIndications [0].goRoot.SetActive (true);
			this.escapeIndications [1].goRoot.SetActive (false);
			ei.labelMeter.text = GHelper.TryStringFormat ("{0}", Mathf.Abs (betweenDist));
		}
		else if (0 == betweenDist)
		{
			this.escapeIndications [0].goRoot.SetActive (false);
			this.escapeIndications [1].goRoot.SetActive (false);
		}
	}
}
