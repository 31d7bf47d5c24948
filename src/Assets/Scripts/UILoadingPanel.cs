/*
 * Ready hides the tip, sets the skull animation and makes the panel transparent. FadeOut raises
 * alpha to 1 and FadeIn lowers it to 0, and each then calls back. A random localized tip from the
 * data manager's pack appears only if Ready allowed it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILoadingPanel : MonoBehaviour
{
    public UIPanel panel;
    public GameObject goSkullAnim;
    public UILabel labelTip;

    bool _isViewProgressTip;

    public void Ready(bool hideSkullAnim, bool viewProgressTip)
    {
        _isViewProgressTip = viewProgressTip;
        goSkullAnim.SetActive(!hideSkullAnim);
        labelTip.gameObject.SetActive(false);
        panel.alpha = 0f;
    }

    public void FadeOut(float time, Action done)
    {
        StartCoroutine(Fade(0f, 1f, time, done));
    }

    public void FadeIn(float time, Action done)
    {
        StartCoroutine(Fade(1f, 0f, time, done));
    }

    public void ViewProgressTip()
    {
        if (!_isViewProgressTip)
        {
            return;
        }

        IList<string> tips = Singleton<GameMgr>.Instance.dataMgr.loadingTipPack;
        // An empty tip pack leaves the label hidden.
        if (0 >= tips.Count)
        {
            return;
        }

        labelTip.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(tips[MT19937.Range(0, tips.Count)]);
        labelTip.gameObject.SetActive(true);
    }

    public void HideProgressTip()
    {
        labelTip.gameObject.SetActive(false);
    }

    IEnumerator Fade(float from, float to, float time, Action done)
    {
        float elapsed = 0f;
        while (elapsed < time)
        {
            panel.alpha = Mathf.Lerp(from, to, elapsed / time);
            yield return null;
            // Unscaled time keeps fades moving while the game's time scale is 0.
            elapsed += Time.unscaledDeltaTime;
        }

        // With a time of zero or less the loop is skipped, so alpha jumps to the target and done
        // runs before StartCoroutine returns.
        panel.alpha = to;
        done();
    }
}
