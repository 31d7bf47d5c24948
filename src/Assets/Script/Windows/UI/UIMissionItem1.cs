/*
 * Pairs a mission row's display field with the data given to Ready.
 */
using UnityEngine;

public class UIMissionItem1 : MonoBehaviour 
{
	public MissionData missionData { get; private set; }
	public UIMissionField missionField;

	public void Ready(MissionData thatMissionData)
	{
		this.missionData = thatMissionData;
	}
}
