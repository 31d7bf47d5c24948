/*
 * Drives the in-play grenade button. Ready subscribes to the ThrowGrenade skill's throw and refill
 * events, shows the count, and wires press and release to the hero behaviour's grenade key
 * handlers. Each count change plays a scale punch on the label. When the count reaches zero the
 * button hides once that animation ends, and a refill shows it again.
 */
using UnityEngine;
using DG.Tweening;

public class UIBtnGrenade : MonoBehaviour {

	public UIEventTrigger trigger;
	public UILabel labelQty;
	
	Sequence scaleSequence = null;
	
	public void Ready(HeroPropertyCache hpc) {
		SkillThrowGrenade skillTG = hpc.skillCommander.GetSkillCommand<SkillThrowGrenade>("ThrowGrenade");
		if(null != skillTG) {
			skillTG.onBeginCmd 	+= OnThrow;
			skillTG.onRefill 	+= OnRefill;
			
			labelQty.text = GHelper.TryStringFormat("{0}", skillTG.throwCount);
		}
		
		gameObject.SetActive(true);
		
		// 버튼 이벤트 바인딩.
		this.trigger.onPress.Add(new EventDelegate(hpc.beh.OnKeyDownGrenade));
		this.trigger.onRelease.Add(new EventDelegate(hpc.beh.OnKeyUpGrenade));
	}
	
	public void OnThrow(SkillCommand sc) {
		SkillThrowGrenade skillTG = sc as SkillThrowGrenade;
		if(null == skillTG) {
			return;
		}
		
		// UI갱신.
		this.labelQty.text = GHelper.TryStringFormat("{0}", skillTG.throwCount);
		ThrowNumberAction(skillTG);
	}
	
	public void OnRefill(SkillCommand sc) {
		gameObject.SetActive(true);
		
		// UI갱신.
		SkillThrowGrenade skillTG = sc as SkillThrowGrenade;
		this.labelQty.text = GHelper.TryStringFormat("{0}", skillTG.throwCount);
		ThrowNumberAction(skillTG);
	}
	
	void ThrowNumberAction(SkillThrowGrenade throwSkill) {
		// An unfinished punch is killed so two sequences never fight over the label scale. The
		// label grows to 3x in 0.3 s, then bounces back to 1x in 0.3 s.
		if(scaleSequence != null && scaleSequence.IsComplete() == false) {
			scaleSequence.Kill();
		}
		
		scaleSequence = DOTween.Sequence();
		scaleSequence.Append(labelQty.transform.DOScale(3.0f, 0.3f).SetEase(Ease.InCirc));
		scaleSequence.Append(labelQty.transform.DOScale(1.0f, 0.3f).SetEase(Ease.OutBounce));
		
		if(0 >= throwSkill.throwCount) {
			scaleSequence.OnComplete(() => {
				gameObject.SetActive(false);
			});
		}
	}
}
