/*
 * Sends Google Analytics hits through a throttled queue: LogEvent, LogScreen and LogTiming only
 * append closures to taskQueue, and the QueueTask coroutine started in OnEnable runs them one at a
 * time. It polls every 1.1 seconds while idle and waits 1.2 seconds after each hit. Each closure
 * checks ga only when it runs, so a hit queued before Ready is still sent if Ready has run by its
 * turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GaMgr : MonoBehaviour {
	private GoogleAnalyticsV4 ga;

	private List<System.Action> taskQueue = new List<System.Action>();
	private List<System.Action> executeQueue = new List<System.Action>();

	private void OnEnable() {
		StartCoroutine(QueueTask());
	}

	/// <summary>
	/// Needs GameMgr's savedData to exist already, because the user ID is read from it.
	/// </summary>
	public void Ready() {
		ga = gameObject.AddComponent<GoogleAnalyticsV4>();
		
		ga.androidTrackingCode = "YOUR_ANDROID_TRACKING_CODE";
		ga.IOSTrackingCode = "YOUR_IOS_TRACKING_CODE";

		ga.productName = Application.productName;
		ga.bundleIdentifier = Application.bundleIdentifier;
		ga.bundleVersion = Application.version;
		ga.logLevel = GoogleAnalyticsV4.DebugMode.VERBOSE;
		ga.UncaughtExceptionReporting = true;
		ga.sendLaunchEvent = true;

		ga.enableAdId = true;
		ga.SetUserIDOverride(Singleton<GameMgr>.Instance.savedData.userID);

		ga.Ready();

		ga.StartSession();
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) {
		taskQueue.Add(() => {
			if(null!=ga) {
				ga.LogEvent(eventCategory, eventAction, eventLabel, value);
			}
		});
	}

	public void LogScreen(string title) {
		taskQueue.Add(() => {
			if(null!=ga) {
				ga.LogScreen(title);
			}
		});
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel) {
		taskQueue.Add(() => {
			if(null!=ga) {
				ga.LogTiming(timingCategory, timingInterval, timingName, timingLabel);
			}
		});
	}

	/// <summary>
	/// Runs at once rather than through the queue, so it can be used from OnDisable.
	/// </summary>
	public void StopSession() {
		if(null!=ga) {
			ga.StopSession();
		}
	}

	public IEnumerator QueueTask() {
		while(true) {
			if(0>=taskQueue.Count) {
				yield return new WaitForSeconds(1.1f);
				continue;
			}

			// Moving the batch into executeQueue lets hits queued during the 1.2-second waits land
			// in taskQueue without changing the list being iterated.
			executeQueue.AddRange(taskQueue);
			taskQueue.Clear();

			for(int i = 0; i < executeQueue.Count; i++) {
				executeQueue[i]();
				yield return new WaitForSeconds(1.2f);
			}

			executeQueue.Clear();
		}
	}
}
