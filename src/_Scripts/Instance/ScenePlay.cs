/*
 * Play-scene setup coroutine, run as a chain of yields. It creates general and play managers,
 * resolves the current stage, starts result recording, prunes expired items and registers
 * still-valid buff-reward items. It then readies the stage, its missions and the hero, chooses a
 * camera focus prefab by the stage's clear type, builds the play UI and tutorial manager, swaps
 * banner ads, logs a stage-open event and ends the loader. Later steps read objects made by
 * earlier ones, so the order of the yields matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenePlay : MonoBehaviour {

    public IEnumerator Ready(int thatTestStageID)
    {
        yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeMgrs());
        yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeMgrsForPlay());

        // Test.
        if (!SceneLoader.isLoading)
        {
            // Only when SceneLoader is not mid-load is the passed test ID written as the current
            // stage; during a normal load the saved stage is kept.
            Singleton<GameMgr>.Instance.savedData.SetCurrentStageID(thatTestStageID);
        }

        var nowStageID = Singleton<GameMgr>.Instance.savedData.currentStageID;
        var stageProperty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(nowStageID);
        // An unknown stage ID ends setup here, before the loader is told that loading has
        // finished.
        if (null == stageProperty)
            yield break;

        Singleton<GameMgr>.Instance.resultMgr.BeginToCollectRecord(stageProperty);


        // 만료된 아아템을 백팩에서 제거는 Play 씬에서, GA 이벤트에 데이터를 보시 전에 한다.
        Singleton<GameMgr>.Instance.savedData.TryRemoveExpirationItems();

        // Each expirable item the player still holds is checked. It is added to the result
        // manager's buff rewards when its expiration is at or after now and it has a property in
        // the buff-reward range. For example, an item expiring at 1000 counts when checked at 999
        // and is skipped at 1001.
        var expirationItemIDs = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByProperty(GameEnums.eItemExpiration);
        foreach(var itemID in expirationItemIDs)
        {
            var invItem = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(itemID);
            if(null == invItem)
                continue;

            // 갓 만료된 아이템은 제거 코드에 의해 설겆이 되었을 것이다.
            // 그래도 제거 시간과 크리시간의 오차에 의해 만료된 슬롯이 존재할 수 있다.
            if (invItem.expiration < GHelper.GetUnixTimestampWithUtc())
                continue;

            var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(itemID);
            if (null == itemData)
                continue;

            if (itemData.HasPropertyByRange(GameEnums.eBuffRewardBegin, GameEnums.eBuffRewardEnd))
                Singleton<GameMgr>.Instance.resultMgr.AddBuffRewardItem(itemData);
        }

        // The stage manager must be ready before the switch below reads stageMgr.pty and
        // stageMgr.transformHero, and the hero must exist because most cases follow
        // heroPropertyCache.
        yield return StartCoroutine(Singleton<GameMgr>.Instance.ReadyStageMgr(nowStageID));
		Singleton<GameMgr>.Instance.missionMgr.ReadyStageMissions(stageProperty.missionIDs);

        yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeHero(Singleton<GameMgr>.Instance.savedData.heroID));

        string cameraFocusPath = null;
        Transform cameraFollowTarget = null;
        // Defence stages follow the stage manager's hero transform; every other clear type follows
        // the spawned hero, and unlisted types reuse the Break focus prefab.
        switch (Singleton<GameMgr>.Instance.stageMgr.pty.clearType)
        {
            case GameEnums.eClearBreak:
            {
                cameraFocusPath = "Prefabs/Environment/CameraFocusBreak";
                cameraFollowTarget = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
                break;
            }
            case GameEnums.eClearChase:
            {
                cameraFocusPath = "Prefabs/Environment/CameraFocusChase";
                cameraFollowTarget = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
                break;
            }
            case GameEnums.eClearDefence:
            {
                cameraFocusPath = "Prefabs/Environment/CameraFocusDefence";
                cameraFollowTarget = Singleton<GameMgr>.Instance.stageMgr.transformHero;
                break;
            }
            case GameEnums.eClearHunt:
            {
                cameraFocusPath = "Prefabs/Environment/CameraFocusHunt";
                cameraFollowTarget = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
                break;
            }
            case GameEnums.eClearSurvive:
            {
                cameraFocusPath = "Prefabs/Environment/CameraFocusSurvive";
                cameraFollowTarget = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
                break;
            }
            default:
            {
                cameraFocusPath = "Prefabs/Environment/CameraFocusBreak";
                cameraFollowTarget = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
                break;
            }
        }

        GameObject prefabCameraFocus = null;
        yield return StartCoroutine(GameMgr.LoadResourceAsync(cameraFocusPath, (GameObject go) =>
        {
            prefabCameraFocus = go;
        }));

        Singleton<GameMgr>.Instance.cameraMgr.Focus(prefabCameraFocus, cameraFollowTarget);
        // After the camera has been given its target, the stage manager's own hero object, when
        // present, is deactivated.
        if (null != Singleton<GameMgr>.Instance.stageMgr.transformHero)
            Singleton<GameMgr>.Instance.stageMgr.transformHero.gameObject.SetActive(false);

        // The console inputer is readied only when the helper returned a component.
        ConsoleInputerPlay consolePlay = GHelper.MakeComponentForUnitEditor<ConsoleInputerPlay>();
        if (null != consolePlay)
            consolePlay.Ready();


        GameObject goUIRootPlay = null;
        yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeUI("Prefabs/UI/UIRootPlay5", (GameObject thatGoUI) => {
            goUIRootPlay = thatGoUI;
        }));

        // The tutor kit comes from this readied play UI, so the tutorial manager is created after
        // it.
        var uiPlay5 = goUIRootPlay.GetComponent<UIRootPlay5>();
        uiPlay5.Ready();

        // Tutor manager.
        Singleton<GameMgr>.Instance.MakeTutorMgr(uiPlay5.tutorKit, Singleton<GameMgr>.Instance.savedData.currentStageID);


        // 광고 시청후 부상 P.A.R.T 종료.
        Singleton<GameMgr>.Instance.adMgr.RequestBottomBanner();
        // The main scene requested both banners; play keeps the bottom banner and destroys the
        // medium one.
        Singleton<GameMgr>.Instance.adMgr.DestroyMediumBanner();

        // Logs the stage ID as text, with the hero level as the event value.
        Singleton<GameMgr>.Instance.gaMgr.LogEvent("StageStats", "StageOpen", nowStageID.ToString(), Singleton<GameMgr>.Instance.savedData.heroLv);
        // Waits 0.2 seconds of scaled game time before ending the load.
        yield return new WaitForSeconds(0.2f);
        SceneLoader.AsyncLoadSceneEnd();
    }

}
