/*
 * Wall panel that plays its UI tweeners when locking; unlocking has no animation.
 */
using UnityEngine;

public class UIWallPanel : UIPlayWallPanel
{
    public void LockWithAnim()
    {
        LockPanel();
        gameObject.BeginUITweener();
    }

    public void UnlockWithAnim()
    {
        UnlockPanel();
    }
}
