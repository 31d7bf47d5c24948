/*
 * Replaces the grid's children with one UIStageItem1 per stage of an episode. Each item is named
 * by its stage label and subscribed to UIMapPanel.OnClickStageItem before Ready runs. The grid is
 * then flagged to reposition.
 */
using UnityEngine;

public class UIStageScrollView : MonoBehaviour {
    public GameObject prefabStageItem;
	public UIGrid grid;
	
	public void SettingStagePanel(int epIndex) {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < grid.transform.childCount; ++i) {
            Transform child = grid.transform.GetChild(i);
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

		UIMapPanel panel = GetComponentInParent<UIMapPanel>();
		int stageCount = Singleton<GameMgr>.Instance.dataMgr.GetStageCountByEpIndex(epIndex);
		for (int i = 0; i < stageCount; ++i) {
			StageProperty spty = Singleton<GameMgr>.Instance.dataMgr.GetStageByIndex(epIndex, i);

			GameObject go = Instantiate(prefabStageItem, Vector3.zero, Quaternion.identity);
			go.name = UIStageItem1.StrStageID(spty.stageID);
			go.transform.SetParent(grid.transform);
			go.transform.localScale = Vector3.one;

			UIStageItem1 item = go.GetComponent<UIStageItem1>();
			item.onClickStageItem += panel.OnClickStageItem;
			item.Ready(spty);
		}

		grid.repositionNow = true;
	}
}
