/*
 * Holds the game's global managers as a singleton and builds them in order through coroutines:
 * MakeMgrs creates the app-wide services, MakeMgrsForPlay adds the in-play parent object, prefab
 * loader, reuse pool and camera, and ReadyStageMgr then MakeHero build a stage and its hero. Each
 * Make step skips anything already assigned, so repeated calls do not duplicate managers. Other
 * code reads the managers through Singleton<GameMgr>.Instance. It also handles scene and resource
 * loading, stamina-gated stage starts and local data reset.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameMgr : Singleton<GameMgr> {
	private GameMgr() {}
	
	public HeroPropertyCache heroPropertyCache { get; private set; }
	public ParentMgr parentMgr { get; private set; }
	public NetMgr netMgr { get; private set; }
	public Biller biller { get; private set; }
	public AdMgr adMgr { get; private set; }
	public GaMgr gaMgr { get; private set; }
	public GameSigner gameSigner { get; private set; }
	public AchieveKeeper achieveKeeper { get; private set; }
	public SavedData savedData { get; private set; }
	public StaminaChanger staminaCharger { get; private set; }
	public RALROVOPluginMgr ralrovoPluginMgr { get; private set; }
	public DataMgr dataMgr { get; private set; }
	public SoundMgr soundMgr { get; private set; }
	public MissionMgr missionMgr { get; private set; }
	public TutorMgr tutorMgr { get; private set; }
	public ResultMgr resultMgr { get; private set; }
	public PromotionMgr promotionMgr { get; private set; }
	public CameraMgr cameraMgr { get; private set; }
	public Consolation.Console logConsoleMgr { get; private set; }
	public FPSCounter fpsCounter { get; private set; }
	public NotificationMgr notiMgr { get; private set; }

	public StageMgr stageMgr { get; private set; }
	public ReuseMgr reuseMgr { get; private set; }
	public PrefabLoaderInPlay prefabLoader { get; private set; }

	public void Awake() {
		// fastJSON settings are global, so setting them here affects every later serialize and
		// parse in the game.
		fastJSON.JSON.Parameters.EnableAnonymousTypes = true;
		fastJSON.JSON.Parameters.UseExtensions = false;

		Application.targetFrameRate = 50;
		Screen.SetResolution(1280, 720, true);
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}

	private void OnDisable() {
		if(null!=gaMgr) {
			gaMgr.StopSession();
		}
	}

	public IEnumerator MakeMgrs() {
		// The default equals the current version, so a missing "GameVer" entry counts as a match
		// and the cache is kept.
		if(Application.version!=SecurityPlayerPrefs.GetString("GameVer", Application.version)) {
			Caching.CleanCache();
		}

		if(null==ralrovoPluginMgr) {
			ralrovoPluginMgr = GHelper.MakeSingleComponent<RALROVOPluginMgr>(transform);
		}

		if(null==adMgr) {
			adMgr = GHelper.MakeSingleComponent<AdMgr>(transform);
		}

		// Must finish loading XML before the biller is built, because its SKU list comes from
		// dataMgr.products.
		if(null==dataMgr) {
			dataMgr = GHelper.MakeSingleComponent<DataMgr>(transform);
			yield return StartCoroutine(dataMgr.LoadXML());
		}

		if(null==biller) {
			biller = GHelper.MakeSingleComponent<Biller>(transform);
			System.Collections.Generic.List<SKUField> skuFieldList = GHelper.ProductItemToSKUMap(dataMgr.products);
			biller.Init(GConsumer.ConsumeSKU, skuFieldList);
		}

		// Built before the sound manager and GaMgr, which both read savedData (GaMgr through the
		// singleton for the user ID).
		if(null==savedData) {
			savedData = new SavedData();
			savedData.LoadTemp();
			string cachedJson = savedData.LocalToJson();
			savedData.FromJson(cachedJson);
			savedData.SaveToLocal();
		}

		if(null==gameSigner) {
			gameSigner = GHelper.MakeSingleComponent<GameSigner>(transform);
			gameSigner.Init();
		}

		if(null==achieveKeeper) {
			achieveKeeper = new AchieveKeeper();
			achieveKeeper.Init();
			achieveKeeper.Ready();
		}

		if(null==staminaCharger) {
			staminaCharger = GHelper.MakeSingleComponent<StaminaChanger>(transform);
		}

		if(null==resultMgr) {
			resultMgr = GHelper.MakeSingleComponent<ResultMgr>(transform);
		}

		if(null==promotionMgr) {
			promotionMgr = GHelper.MakeSingleComponent<PromotionMgr>(transform);
			promotionMgr.Ready();
		}

		if(null==missionMgr) {
			missionMgr = GHelper.MakeSingleComponent<MissionMgr>(transform);
			missionMgr.Ready();
		}

		if(null==netMgr) {
			netMgr = GHelper.MakeSingleComponent<NetMgr>(transform);
		}

		if(null==notiMgr) {
			notiMgr = GHelper.MakeSingleComponent<NotificationMgr>(transform);
			notiMgr.Ready();
		}

		if(null==soundMgr) {
			// The callback fills soundMgr before the yield returns, so Ready can be called right
			// after.
			yield return StartCoroutine(MakeSoundMgr(transform, (SoundMgr thatSoundMgr) => {
				soundMgr = thatSoundMgr;
			}));
			soundMgr.Ready(savedData);
		}

		if(null==gaMgr) {
			gaMgr = GHelper.MakeSingleComponent<GaMgr>(transform);
			gaMgr.Ready();
		}
	}

	/// <summary>
	/// Reuses an existing root found by the last path segment, e.g. "UI/Root" looks for an object
	/// named "Root"; only if none exists is the prefab loaded and added at scene top level.
	/// </summary>
	public IEnumerator MakeUI(string prefabName, Action<GameObject> call) {
		string[] names = prefabName.Split('/');
		GameObject goUIRoot = GameObject.Find(names[names.Length-1]);
		if(null==goUIRoot) {
			GameObject uiRootPrefab = null;
			yield return StartCoroutine(LoadResourceAsync(prefabName, (GameObject go) => {
				uiRootPrefab = go;
			}));
			
			goUIRoot = NGUITools.AddChild(null, uiRootPrefab);
			goUIRoot.name = uiRootPrefab.name;	
		}

		call(goUIRoot);
	}

	public IEnumerator MakeSoundMgr(Transform parent, Action<SoundMgr> call) {
		GameObject goSoundMgr = GameObject.Find("SoundMgr");
		if(null==goSoundMgr) {
			// Waits one frame before loading the SoundMgr2 prefab.
			yield return null;

			GameObject prefabSoundMgr = null;
			yield return StartCoroutine(LoadResourceAsync("Prefabs/Environment/SoundMgr2", (GameObject go) => {
				prefabSoundMgr = go;
			}));
			goSoundMgr = GameObject.Instantiate(prefabSoundMgr, Vector3.zero, Quaternion.identity);
			goSoundMgr.name = "SoundMgr";
			goSoundMgr.transform.SetParent(parent);
		}

		// The SoundMgr component may sit on a child of the found or created object.
		call(goSoundMgr.GetComponentInChildren<SoundMgr>());
	}

	public IEnumerator MakeMgrsForPlay() {
		// A ParentMgr found in the scene is reused as is; only a newly created one gets Ready.
		if(null==parentMgr) {
			GameObject goParentMgr = GameObject.Find("ParentMgrs");
			if(null==goParentMgr) {
				goParentMgr = new GameObject("ParentMgrs");
				parentMgr = goParentMgr.AddComponent<ParentMgr>();
				parentMgr.Ready();
			} else {
				parentMgr = goParentMgr.GetComponent<ParentMgr>();
			}
		}

		// Comes after parentMgr, which it is parented to, and finishes Ready before the camera
		// step uses it to get the CameraMgr prefab.
		if(null==prefabLoader) {
			prefabLoader = GHelper.MakeSingleComponent<PrefabLoaderInPlay>(parentMgr.transform);
			yield return StartCoroutine(prefabLoader.Ready());
		}

		if(null==reuseMgr) {
			reuseMgr = GHelper.MakeSingleComponent<ReuseMgr>(parentMgr.transform);
			reuseMgr.Clear();
		}
		
		if(null==cameraMgr) {
			CameraMgr foundCameraMgr = FindObjectOfType<CameraMgr>();
			if(null==foundCameraMgr) {
				GameObject prefabCameraMgr = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab("Prefabs/Environment/CameraMgr");
			
				GameObject goCameraRig = Instantiate(prefabCameraMgr);
				goCameraRig.name = prefabCameraMgr.name;
				goCameraRig.transform.SetParent(parentMgr.transform);
				
				foundCameraMgr = goCameraRig.GetComponent<CameraMgr>();
			}
			cameraMgr = foundCameraMgr;
		}
	}

	/// <summary>
	/// Call after ReadyStageMgr, since stageMgr is read without a null check.
	/// </summary>
	public IEnumerator MakeHero(int heroID) {
		HeroProperty heroProperty = Singleton<GameMgr>.Instance.dataMgr.GetHeroByID(heroID);
		HeroLv heroLv = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.savedData.heroLv);

		// Used only when the stage has no hero anchor transform.
		Vector3 heroSpawnPosition = new Vector3(1f, 2f, 0f);
		Quaternion heroSpawnRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		if(null!=stageMgr.transformHero) {
			heroSpawnPosition = stageMgr.transformHero.position;
			heroSpawnRotation = stageMgr.transformHero.rotation;
		}

		GameObject prefabHero = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(heroProperty.prefabHero);
		if(null==prefabHero) {
			// A prefab not yet cached is loaded from the heroes bundle, then fetched again from
			// the loader.
			yield return StartCoroutine(Singleton<GameMgr>.Instance.prefabLoader.LoadPrefab("resource_prefab/heroes.unity3d", heroProperty.prefabHero));
			prefabHero = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(heroProperty.prefabHero);
		}
		
		GameObject goNewHero = Instantiate(prefabHero, heroSpawnPosition, heroSpawnRotation);
		goNewHero.SetActive(true);
		goNewHero.name = prefabHero.name;
		goNewHero.transform.position = heroSpawnPosition;
		goNewHero.transform.rotation = heroSpawnRotation;

		HeroPropertyCache hpc = goNewHero.GetComponent<HeroPropertyCache>();
		hpc.onDie += ScreenDirector.WhenHeroDie;
		hpc.onRevive += ScreenDirector.WhenHeroRevive;

		hpc.beh.SetPropertyWithLv(heroProperty, heroLv);
		hpc.beh.ConsumeBoostItem();

		// heroPropertyCache is set only after Ready completes, so WaitForHeroToFind does not
		// release callers on a half-built hero.
		yield return StartCoroutine(hpc.beh.Ready());
		heroPropertyCache = hpc;
	}

	public void MakeTutorMgr(UITutorKit thatKit, int stageID) {
		System.Collections.Generic.IList<TutorData> tutorIter = Singleton<GameMgr>.Instance.dataMgr.tutorTable;
		System.Collections.Generic.List<Tutor> tutors = new System.Collections.Generic.List<Tutor>();
		for(int i=0; i<tutorIter.Count; ++i) {
			TutorData tutorData = tutorIter[i];

			// Skips a tutorial once it has been counted playCount times, e.g. playCount 1 with one
			// recorded play.
			if(tutorData.playCount<=Singleton<GameMgr>.Instance.savedData.CountTutorial(tutorData.tutorID)) {
				continue;
			}

			// A stageID of 0 in the table matches every stage.
			if(stageID==tutorData.stageID || 0==tutorData.stageID) {
				Tutor curTutor = TutorFactory.Create(tutorData);
				if(null==curTutor) {
					continue;
				}

				tutors.Add(curTutor);
			}
		}

		// The TutorMgr is created only when at least one tutor qualifies and none exists yet;
		// otherwise the collected list is discarded.
		if(0<tutors.Count && null==tutorMgr) {
			tutorMgr = GHelper.MakeSingleComponent<TutorMgr>(parentMgr.transform);
			tutorMgr.Ready(thatKit, tutors);
		}
	}

	public IEnumerator ReadyStageMgr(int stageID) {
		StageProperty stageProperty = dataMgr.GetStagePropertyByID(stageID);

		stageMgr = FindObjectOfType<StageMgr>();
		// Destroy is deferred to the end of the frame, so the old stage is deactivated first,
		// which also stops it being returned by FindObjectOfType meanwhile.
		if(null!=stageMgr) {
			stageMgr.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(stageMgr.gameObject);
		}

		GameObject prefabStageMgr = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(stageProperty.prefabSpawner);
		if(null==prefabStageMgr) {
			yield return StartCoroutine(Singleton<GameMgr>.Instance.prefabLoader.LoadPrefab("resource_prefab/props.unity3d", stageProperty.prefabSpawner));
			prefabStageMgr = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(stageProperty.prefabSpawner);
		}

		GameObject goStageMgr = Instantiate(prefabStageMgr, Vector3.zero, Quaternion.identity);
		stageMgr = goStageMgr.GetComponent<StageMgr>();
		yield return StartCoroutine(stageMgr.Ready(stageProperty));

		// The success handler is attached only after the stage's Ready has finished.
		stageMgr.onStageSuccess += ScreenDirector.WhenSuccessStage;
	}

	public IEnumerator WaitForHeroLifeTime(float delayTime) {
		if(null==heroPropertyCache) {
			yield return StartCoroutine(WaitForHeroToFind());
		}

		// Measures against the hero's survivalTime rather than wall time; e.g. delayTime 3 and a
		// starting survivalTime of 10 keep waiting until survivalTime reaches 13. The do-while
		// always waits at least one frame.
		float beginTime = heroPropertyCache.beh.survivalTime;
		do {
			yield return null;
		} while(delayTime>(heroPropertyCache.beh.survivalTime-beginTime));
	}

	public IEnumerator WaitForHeroToFind() {
		while(null==heroPropertyCache) {
			yield return null;
		}
	}

	/// <summary>
	/// Freezes game time while the game is hidden and restores normal speed when it is shown again.
	/// </summary>
	void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			Time.timeScale = 0.0f;
		} else {
			Time.timeScale = 1.0f;
		}
	}

	public static void OpenRateIt() {
		Application.OpenURL("market://details?id=com.example.shooter");
	}

	public static void OnClickQuit() {
		Application.Quit();
	}

	public void ResetLocalData() {
		// The stamina charger is disabled while stored preferences are wiped and rebuilt, then
		// re-enabled at the end.
		Singleton<GameMgr>.Instance.staminaCharger.enabled = false;
		SecurityPlayerPrefs.DeleteAll();
		Singleton<GameMgr>.Instance.dataMgr.LoadLanguage();

		// Rebuilds savedData from its local JSON and writes it back.
		string cachedJson = Singleton<GameMgr>.Instance.savedData.LocalToJson();
		Singleton<GameMgr>.Instance.savedData.FromJson(cachedJson);
		Singleton<GameMgr>.Instance.savedData.SaveToLocal();

		Singleton<GameMgr>.Instance.achieveKeeper.Init();
		Singleton<GameMgr>.Instance.dataMgr.LoadLanguage();
		Singleton<GameMgr>.Instance.promotionMgr.Ready();
		Singleton<GameMgr>.Instance.staminaCharger.enabled = true;
	}

	public bool TryPlayStage(string sceneName, int consumeStamina, bool isRetryPlay = false) {
		bool isUnlimitedStamina = false;
		// When the player lacks stamina, it returns false before anything is consumed or loaded;
		// with unlimited stamina nothing is deducted.
		if(!Singleton<GameMgr>.Instance.savedData.HasStamina(consumeStamina, out isUnlimitedStamina)) {
			return false;	
		}

		if(!isUnlimitedStamina && 
			!Singleton<GameMgr>.Instance.savedData.TryConsumeStamina(consumeStamina, GHelper.GetUnixTimestampWithUtc())) {
			return false;
		}

		Singleton<GameMgr>.Instance.savedData.SavePlayedTime();

		// Retries skip the cloud sync; stamina is still charged.
		if(!isRetryPlay) {
			Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();	
		}
		
		string[] playBGMs = {
			"BGM_Play_1",
			"BGM_Play_2",
			"BGM_Play_3"
		};
		// Loads the play scene with a progress tip and one of the three play BGMs picked through
		// MT19937.
		SceneLoader loader = SceneLoader.Loader().
			SetSceneName(sceneName).SetSceneMode(SceneLoadMode.eScenePlay).
			SetViewProgressTip(true).SetBGM(playBGMs[MT19937.Range(0,playBGMs.Length)]);
		SceneLoader.AsyncLoadScene(loader);
		
		return true;
	}

	public static IEnumerator LoadSceneAsync(string sceneName, System.Action<float> onProgress) {
		AsyncOperation routine = Application.LoadLevelAsync(sceneName);
		while(!routine.isDone) {
			if(null!=onProgress) {
				onProgress(routine.progress);
			}

			yield return null;
		}

		// One extra frame after isDone before the final 1.0 progress report.
		yield return null;

		if(null!=onProgress) {
			onProgress(1.0f);
		}
	}

	public static IEnumerator LoadResourceAsync(string prefabPath, Action<GameObject> callback) {
		ResourceRequest routine = Resources.LoadAsync<GameObject>(prefabPath);
		yield return routine;

		// Keeps yielding each frame until the request's asset is non-null, then passes it to the
		// callback as a GameObject.
		while(null!=routine && null==routine.asset) {
			yield return null;
		}
		
		if(null!=callback) {
			callback(routine.asset as GameObject);
		}
	}
}
