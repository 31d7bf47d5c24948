/*
 * Shows boot loading progress on a bar and as a rounded percentage label; Ready resets both to
 * zero.
 */
using UnityEngine;

public class UIBoot4 : MonoBehaviour
{
    public UIProgressBar progressBar;
    public UILabel labelProgress;

    public void Ready()
    {
        OnProgress(0f);
    }

    public void OnProgress(float progress)
    {
        progressBar.value = progress;
        labelProgress.text = GHelper.TryStringFormat("{0}%", Mathf.RoundToInt(progress * 100f));
    }
}
