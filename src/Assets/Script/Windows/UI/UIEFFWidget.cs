using UnityEngine;
using DG.Tweening;

public class UIEFFWidget : MonoBehaviour {
	// 체력감소 시, 약한 피격 화면이 나타나면서 반짝거림.
	// 체력이 낮을 때, 화면 가장자리가 빨갛게 변하고 천천히 깜박임.

	public UISprite spriteBloodScreen;		// 체력이 낮을 때 나타나는 피 화면.
	public UISprite spriteHitScreen;		// 체력이 감소될 시 약하게 나타났다가 사라지는 화면.
	public float bloodScreenFactor;			// 현재 체력 / 현재 가능한 최대 체력 = X%, X%가 임계도 이하일 시 피화면 보임.
	Tweener bloodTweener;
	Tweener hitTweener;

	void OnDisable()
	{
		bloodTweener = this.NullTweener(bloodTweener);
		hitTweener = this.NullTweener(hitTweener);
	}

	/// <summary>
	/// Kills the tween only if it is still running, and always returns null so the caller clears
	/// its field in the same assignment.
	/// </summary>
	Tweener NullTweener(Tweener tweener)
	{
		if (null != tweener && false == tweener.IsComplete())
		{
			tweener.Kill();
		}
		return null;
	}

	////////////////////////////////////////////////////////////	<Health>
	public void OnChangedPlayerHP(Health health, int amt)
	{
		if (0 > amt)		// 감소되었을 때.
		{
			if (false == this.IsBloodState(health))
			{
				bloodTweener = this.NullTweener(bloodTweener);
				hitTweener = this.NullTweener(hitTweener);

				spriteBloodScreen.gameObject.SetActive(false);
				spriteHitScreen.gameObject.SetActive(true);

				// Fades up to 0.7 over 0.4s, then the yoyo's second loop fades back to 0. That is
				// 0.8s in all, after which the hit screen hides.
				hitTweener = DOTween.To(delta => {
					spriteHitScreen.alpha = delta;
				}, 0f, 0.7f, 0.4f)
				.SetEase(Ease.InOutQuart)
				.SetLoops(2, LoopType.Yoyo)
				.OnComplete(() => {
					spriteHitScreen.gameObject.SetActive(false);
				});
			}
			else
			{
				// 만약 체력이 걱정 수준이라면, 피 화면을 보여주고 깜박이는 형식으로 알림.
				if (null == bloodTweener)
				{
					// The blood tween loops forever and stays non-null, so further damage does not
					// restart it. Only healing above the threshold kills it.
					spriteBloodScreen.gameObject.SetActive(true);

					bloodTweener = DOTween.To(delta => {
						spriteBloodScreen.alpha = delta;
					}, 0f, 0.7f, 0.5f)
					.SetEase(Ease.InOutQuart)
					.SetLoops(-1, LoopType.Yoyo)
					.OnComplete(() => {
						spriteBloodScreen.gameObject.SetActive(false);
					});
				}
			}
		}
		else if (0 < amt)	// 회복되었을 때.
		{
			if (null != bloodTweener)
			{
				// The blood screen stays up on healing until the ratio rises above
				// bloodScreenFactor.
				if (false == this.IsBloodState(health))
				{
					bloodTweener = this.NullTweener(bloodTweener);
					spriteBloodScreen.gameObject.SetActive(false);
				}
			}
		}
	}

	bool IsBloodState(Health health)
	{
		// Float casts keep the ratio fractional. For example, with a factor of 0.3 and 25/100 HP,
		// 0.3 >= 0.25, so the blood state applies.
		return this.bloodScreenFactor >= (float)health.healthAmt / (float)health.maxHealthAmt;	
	}
}
