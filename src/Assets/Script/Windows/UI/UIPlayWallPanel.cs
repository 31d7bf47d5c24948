/*
 * Counts nested locks: the wall stays active until every LockPanel call is matched by UnlockPanel.
 */
using UnityEngine;

public class UIPlayWallPanel : MonoBehaviour 
{
	int lockCount;

	public void LockPanel()
	{
		lockCount++;
		if (0 < this.lockCount) {
			this.gameObject.SetActive (true);
		}
	}

	public void UnlockPanel()
	{
		lockCount--;
		if (0 == lockCount) {
			this.gameObject.SetActive(false);
		}
	}
}
