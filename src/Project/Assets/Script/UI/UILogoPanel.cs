/*
 * Ready builds a DOTween sequence whose completion calls onComplete. It appends only a 0.1 s
 * delayed call, so onComplete fires shortly after Ready.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class UILogoPanel : MonoBehaviour
{
    public UISprite spriteLogo1;

    /// <summary>
    /// Starts as an empty delegate, so calling it works without subscribers.
    /// </summary>
    public Action onComplete = delegate {};
    
    private float stayDuration = 2.0f;
    
    public void Ready()
    {
        Sequence seq = DOTween.Sequence();
        seq.OnComplete(delegate {
            if ( null != onComplete ) {
                onComplete();
            }
        });
        
        seq.Append(DOVirtual.DelayedCall(0.1f, delegate {}));
    }
    
    /// <summary>
    /// Appends a 0.5 s fade-in, a hold at alpha 1 for stayDuration, and a 0.5 s fade-out. With
    /// stayDuration 2 that is 3 s per logo.
    /// </summary>
    private Sequence AddLogo(Sequence appender, UISprite logo)
    {
        appender.Append(DOTween.To((float delta)=> { logo.alpha = delta; }, 0.0f, 1.0f, 0.5f).SetEase(Ease.OutCubic));
        appender.Append(DOTween.To((float delta)=> { logo.alpha = delta; }, 1.0f, 1.0f, stayDuration));
        appender.Append(DOTween.To((float delta)=> { logo.alpha = delta; }, 1.0f, 0.0f, 0.5f).SetEase(Ease.InCubic));
        appender.SetUpdate(false);
        return appender;
    }
}
