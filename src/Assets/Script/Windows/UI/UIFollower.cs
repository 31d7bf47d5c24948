/*
 * Keeps a UI arrow placed over a world-space target, updated in LateUpdate. Ready picks one of two
 * update strategies. With a pivot transform, the arrow's sprite is shown once the horizontal gap
 * between pivot and target drops to viewRange, and hidden once the gap grows past that. Without a
 * pivot, the marker only tracks the target while its sprite is already active.
 * OnReleaseWithDestroy notifies onRelease listeners before destroying the object.
 */
using UnityEngine;

public class UIFollower : MonoBehaviour {
	public event System.Action onRelease = delegate {};

	Transform followTargetTr;		// UI타겟이 거리계산 후 따라갈 드로이드 트랜스폼. <외부세팅>
	Transform pivotTr;				// 드로이드 중 현재 플레이어 트랜스폼.
	float viewRange;				// UI타겟의 화살표 보여지기 시작하는 사정거리. <외부세팅>

	System.Action updateStrategy;

	public GameObject goSprite { get; private set; }	// UI타겟 화살표 루트.
	public int searchKey { get; private set; }			// UI타겟 검색 키.


	///////////////////////////////////////////////////////////	<GET, SET>

	public void Ready(Transform thatTarget, Transform thatPivotTr, float thatViewRange)
	{
		UISprite findsprite = base.gameObject.GetComponentInChildren<UISprite>();
		if (null != findsprite) {
			this.goSprite = findsprite.gameObject;
		}
		
		this.followTargetTr = thatTarget;
		if (null == thatPivotTr)
		{
			// Without a pivot, nothing here toggles the sprite, so it keeps whatever active state
			// it already has.
			this.updateStrategy = this.UpdateOnlyFollower;
		}
		else
		{
			this.pivotTr = thatPivotTr;
			this.viewRange = thatViewRange;
			this.updateStrategy = this.UpdateByPivotTarget;
		}
	}

	public void SetSearchKey(int targetID)
	{
		this.searchKey = targetID;
	}

	///////////////////////////////////////////////////////////	<Update>

	void UpdateByPivotTarget()
	{
		if (false == this.goSprite.activeSelf)
		{
			if (this.viewRange >= Mathf.Abs(this.pivotTr.position.x - this.followTargetTr.position.x))
			{
				this.goSprite.SetActive(true);
				this.transform.position = this.followTargetTr.position.ConvertWorldPointToUIWorldPoint();
			}
		}
		else if (true == this.goSprite.activeSelf)
		{
			this.transform.position = this.followTargetTr.position.ConvertWorldPointToUIWorldPoint();

			// The extra 1 unit stops flicker at the edge: with viewRange 5, the arrow appears at a
			// gap of 5 or less and hides only at 6 or more.
			if (this.viewRange + 1f <= Mathf.Abs(this.pivotTr.position.x - this.followTargetTr.position.x))	// 이만큼 차이난다면, 꺼준다.
			{
				this.goSprite.SetActive(false);
			}
		}
	}

	void UpdateOnlyFollower()
	{
		if (true == this.goSprite.activeSelf)
		{
			this.transform.position = this.followTargetTr.position.ConvertWorldPointToUIWorldPoint();
		}
	}

	public void LateUpdate()
	{
		// followTargetTr and updateStrategy are both set only in Ready, so this check also keeps
		// the strategy from running before Ready.
		if (null != this.followTargetTr)
		{
			this.updateStrategy.Invoke();
		}
	}

	public void OnReleaseWithDestroy()
	{
		if (null != this.onRelease)
		{
			onRelease();
		}

		GameObject.Destroy(this.gameObject);
	}
}
