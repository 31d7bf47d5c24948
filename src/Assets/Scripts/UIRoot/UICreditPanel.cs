/*
 * On each enable, lowers the bottom menu and pushes a back entry whose onCome clicks the credit
 * button again.
 */
using UnityEngine;

public class UICreditPanel : MonoBehaviour
{
    void OnEnable()
    {
        UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
        main4.uiBottomMenu.MenuDown();
        main4.navi.Push(gameObject.GetInstanceID(), null, delegate()
        {
            main4.goBtnCredit.SendMessage("OnClick");
        });
    }
}
