/*
 * Trigger volume that, while the stage is in its play state, reports a collider tagged
 * PlayerExistence entering it to the stage manager.
 */
using UnityEngine;

public class PropEscapeArea : MonoBehaviour
{
	void OnTriggerEnter(Collider c)
	{
		if(null == Singleton<GameMgr>.Instance || 
			null == Singleton<GameMgr>.Instance.stageMgr)
		{
			return;
		}

		if(	StageState.ePlay == Singleton<GameMgr>.Instance.stageMgr.state)
		{
			if (c.CompareTag("PlayerExistence")) 
			{
				ArgsHeroEnterEscapeArea args = new ArgsHeroEnterEscapeArea();
				Singleton<GameMgr>.Instance.stageMgr.Poll(args);
			}
		}
	}
}
