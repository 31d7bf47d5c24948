/*
 * Builds one mission row per play mission the first time the grid is enabled while empty. On every
 * enable, it refreshes each row's field from its stored mission data through
 * UIReadyPanel1.SetMissionField.
 */
using UnityEngine;

public class UIMissionScrollView : MonoBehaviour {
	public GameObject missionItem;
	public UIGrid grid;

	public void OnEnable()
	{
		if (null == GameMgr.Instance.missionMgr)
		{
			return;
		}
		// Rows are created only while the grid has no children, so re-enabling never duplicates
		// them; each row steps down by cellHeight before Reposition.
		if (0 == grid.transform.childCount) {
			for (int i = 0; i < GameMgr.Instance.missionMgr.playMissions.Count; ++i) {
				StageMission stageMission = GameMgr.Instance.missionMgr.playMissions [i];
				GameObject goItem = GameObject.Instantiate (missionItem, Vector3.zero, Quaternion.identity);
				goItem.transform.SetParent (grid.transform);
				goItem.transform.localScale = Vector3.one;
				goItem.transform.localPosition = new Vector3 (0, grid.cellHeight * -1 * i, 0);
				UIMissionItem1 item = goItem.GetComponent<UIMissionItem1> ();
				item.Ready (stageMission.missionData);
			}
			grid.Reposition();
		}
		if (0 < grid.transform.childCount) {
			foreach (Transform itemTr in grid.transform) {
				UIMissionItem1 missionItem = itemTr.GetComponent<UIMissionItem1> ();
				UIReadyPanel1.SetMissionField (missionItem.missionField, missionItem.missionData);
			}		
		}
	}

}
