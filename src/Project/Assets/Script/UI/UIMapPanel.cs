/*
 * Runs the stage map screen. On enable it lowers the bottom menu, registers a back action that
 * clicks the map button, and one frame later clicks the episode button for the saved current
 * stage. Episode clicks refill the stage scroll view, and stage-item clicks set the current stage
 * and show its story. The select button moves on to the ready screen only when HasStageACL allows
 * the current stage.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIMapPanel : MonoBehaviour
{
    public UILabel labelStageStory;
    public UIButton[] buttonEpisodes;

    private UIStageItem1 selectedStageItem;

    void OnEnable()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.uiBottomMenu.MenuDown();
        main.navi.Push(gameObject.GetInstanceID()
                      , null
                      , delegate() { main.goBtnMap.SendMessage("OnClick"); }
                      );
        
        StartCoroutine(SelectEpisode());
    }
    
    IEnumerator SelectEpisode()
    {
        // Waiting one frame lets other objects enabled along with this panel finish their OnEnable
        // before the episode click arrives.
        yield return null;
        // 시간 흐른 뒤
        if ( null != Singleton<GameMgr>.Instance.savedData ) {
            StageProperty spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.currentStageID);
            int episodeIndex = spty.epIndex;
            // epIndex is used directly as an index, so it must lie within buttonEpisodes.
            buttonEpisodes[episodeIndex].gameObject.SendMessage("OnClick");
        }
    }
    
    public void OnBtnSelect()
    {
        if ( null == Singleton<GameMgr>.Instance.savedData ) {
            return;
        }
        if ( false == Singleton<GameMgr>.Instance.savedData.HasStageACL(Singleton<GameMgr>.Instance.savedData.currentStageID) ) {
            return;
        }
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.goBtnReady.SendMessage("OnClick");
    }
    
    public void OnClickStageItem(System.Object sender, EventArgs args)
    {
        UIStageItem1 stageItem = sender as UIStageItem1;
        if ( null == stageItem ) {
            return;
        }
        this.selectedStageItem = stageItem;
        this.OnChangedLang();
        
        if ( null != Singleton<GameMgr>.Instance.savedData ) {
            Singleton<GameMgr>.Instance.savedData.SetCurrentStageID(stageItem.spty.stageID);
        }
    }
    
    public void OnClickEpisode(GameObject sender)
    {
        UIButton btn = sender.GetComponent<UIButton>();
        int episodeIndex = 0;
        // Keeps the last matching index. A button not in the array leaves the index at 0, the
        // first episode.
        for ( int i = 0; i < buttonEpisodes.Length; ++ i ) {
            if ( btn == buttonEpisodes[i] ) {
                episodeIndex = i;
            }
        }
        UIStageScrollView stageList = GetComponentInChildren<UIStageScrollView>();
        stageList.SettingStagePanel(episodeIndex);
    }
    
    public void OnChangedLang()
    {
        if ( null != this.selectedStageItem ) {
            // Uses the no-log lookup and does nothing until some stage item has been selected.
            this.labelStageStory.text = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog(this.selectedStageItem.spty.storyKey);
        }
    }
}
