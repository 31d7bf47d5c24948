/*
 * While enabled, a coroutine refills the saved stamina over time. It waits for saved data, then
 * loops until the game quits. It idles while stamina is at its maximum and otherwise sleeps until
 * a charge interval has passed. It then charges every full interval elapsed since the last update.
 */
using UnityEngine;
using System.Collections;

public class StaminaChanger : MonoBehaviour
{
	void OnEnable()
	{
		StartCoroutine(StartToUpdateStamina());
	}

	IEnumerator StartToUpdateStamina()
	{
		// Unity stops the coroutine when the component is disabled, and OnEnable starts a new one.
		while( null == Singleton<GameMgr>.Instance.savedData )
			yield return null;

		SavedData savedData = Singleton<GameMgr>.Instance.savedData;

		for( ;false == Singleton<GameMgr>.isQuitting;  )
		{
			var heroLvData = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(savedData.heroLv);
			int maxStamina = heroLvData.stamina + savedData.staminaEx;

			if( savedData.stamina >= maxStamina )
			{
				yield return new WaitForSeconds(1.0f);
				continue;
			}

			long unixTimestamp = GHelper.GetUnixTimestampWithUtc();
			long elapsedSecond = unixTimestamp - savedData.staminaUpdatedTime;
			// Polls at most every 5 seconds while a charge is pending.
			long requiredTime = Singleton<GameMgr>.Instance.dataMgr.conf.staminaChargeTime - elapsedSecond;

			if( 0 < requiredTime )
			{
				yield return new WaitForSeconds(requiredTime > 5 ? 5.0f : requiredTime);
				continue;
			}

			// Keeps partial progress: with a charge time of 300 and 700 seconds elapsed, two units
			// are charged, and the update time is set 100 seconds back.
			long sectionAmt = elapsedSecond / Singleton<GameMgr>.Instance.dataMgr.conf.staminaChargeTime;
			long adjustTime = elapsedSecond % Singleton<GameMgr>.Instance.dataMgr.conf.staminaChargeTime;

			savedData.ChargeStamina((int)sectionAmt, unixTimestamp-adjustTime);
		}
	}
}
