/*
 * Shows the hero's current and max health in a label when the debug-info config flag is on, and
 * otherwise hides itself.
 */
using UnityEngine;

public class UIDebugInfo : MonoBehaviour
{
    public UILabel labelInfo;

    public void BindDebugInfo(HeroPropertyCache hpc)
    {
        if (false == Singleton<GameMgr>.Instance.dataMgr.conf.isDebugPlayInfo)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        hpc.health.onChanged += OnChangedHealth;
        // Called once with 0 so the label is filled before any health change.
        OnChangedHealth(hpc.health, 0);
    }

    void OnChangedHealth(Health health, int amt)
    {
        labelInfo.text = GHelper.TryStringFormat("HP {0}/{1}", health.healthAmt, health.maxHealthAmt);
    }
}
