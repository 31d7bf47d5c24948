/*
 * One row of the cheat list. Ready stores a CheatItem and shows its key with spaces in place of
 * underscores, followed by the arguments in red.
 */
using UnityEngine;

public class UICheatItem : MonoBehaviour
{
    public UILabel labelCheatKey;
    public UILabel labelContent;
    public UILabel labelChangedContent;

    public CheatItem cheatData;

    public void Ready(CheatItem thatCheatItem)
    {
        cheatData = thatCheatItem;
        
        labelCheatKey.text = GHelper.TryStringFormat("{0} [FF0000]{1}[-]", cheatData.cheatKey.Replace('_', ' '), cheatData.cheatArgs);
        labelContent.text = cheatData.cheatContent;
    }

    public void OnClick()
    {
        if (null == cheatData) return;

        var uiCheatPanel = GetComponentInParent<UICheatPanel>();
        if (null != uiCheatPanel)
        {
            // The cheat key is used as the method name on UICheatPanel, and this row is passed as
            // the argument. DontRequireReceiver silently ignores keys with no matching method.
            uiCheatPanel.SendMessage(cheatData.cheatKey, this, SendMessageOptions.DontRequireReceiver);

        }
    }

    public void OnChangedContent(string changedContent)
    {
        labelChangedContent.text = changedContent;
    }
}
