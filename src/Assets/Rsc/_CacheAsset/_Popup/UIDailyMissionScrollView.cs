/*
 * Builds the daily mission rows from missionMgr.dailyMissions each time it is readied, skipping
 * eMissionDailyComplete entries. It destroys all rows when disabled.
 */
using UnityEngine;
using System.Collections;

public class UIDailyMissionScrollView : MonoBehaviour
{
    public GameObject prefabUIMissionDailyItem;
    public UIGrid grid;

    void OnDisable()
    {
        // Deactivating first runs each row's OnDisable, which unsubscribes it right away. Destroy
        // is deferred to the end of the frame, so childCount does not shrink during the loop.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            var child = grid.transform.GetChild(i);
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
    }
    
    public void OnEnableDailyMissionItems()
    {
        if (null == Singleton<GameMgr>.Instance) return;
        
        var itemCount = 0;
        var dailyMissions = Singleton<GameMgr>.Instance.missionMgr.dailyMissions;
        for (int i = 0; i < dailyMissions.Count; ++i)
        {
            var dailyMission = dailyMissions[i];
            if (dailyMission.missionDailyData.missionType == GameEnums.eMissionDailyComplete)
            {
                continue;
            }

            // Each new row is parented to the grid with unit scale and then bound to its mission.
            var instGO = Instantiate(prefabUIMissionDailyItem, Vector3.zero, Quaternion.identity);
            instGO.transform.SetParent(grid.transform);
            instGO.transform.localScale = Vector3.one;
            instGO.transform.localPosition = new Vector3(0, itemCount * -grid.cellHeight, 0);

            var uiDailyMissionItem = instGO.GetComponent<UIDailyMissionItem>();
            uiDailyMissionItem.OnEnableByReady(dailyMission);
        }

        // Re-lays out all grid children after the rows are added.
        grid.Reposition();
    }

    /// <summary>
    /// Waits one frame, then springs this panel to a fixed offset at strength 8.
    /// </summary>
    IEnumerator DelayTask()
    {
        yield return null;
        
        SpringPanel.Begin(gameObject, new Vector3(-141, -27, 0), 8f);
    }
}
