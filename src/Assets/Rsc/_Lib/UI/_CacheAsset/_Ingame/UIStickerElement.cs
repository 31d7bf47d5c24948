/*
 * A sticker made of a sprite and a label, stored in each weapon slot. DOTweenSticker shows the
 * sprite and runs a sequence: a delay that grows with the counter, a radial fill, a label bounce
 * and a squash. It ends in an endless scale yoyo. DOKill stops both the sequence and the yoyo.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class UIStickerElement
{
    public UISprite spriteSticker;
    public UILabel labelSticker;
    public Sequence sequence;

    public UIStickerElement()
    {
    }

    public int DOTweenSticker(int actionCount)
    {
        spriteSticker.gameObject.SetActive(true);
        labelSticker.transform.localScale = Vector3.zero;

        // Any tween already running on the sprite's transform, such as an earlier yoyo, is stopped
        // first.
        if( DOTween.IsTweening(spriteSticker.transform) ) DOTween.Kill(spriteSticker.transform, false);
        sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(
            (d) =>
            {
                spriteSticker.fillAmount = d;
            },
            0f, 0.01f, 0.4f * actionCount++).SetEase(Ease.InOutCubic));

        sequence.Append(DOTween.To(
            (d) =>
            {
                spriteSticker.fillAmount = d;
            },
            0.01f, 1.0f, 0.7f).SetEase(Ease.InOutCubic));

        sequence.Append(labelSticker.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBounce));
        sequence.Append(spriteSticker.transform.DOScale(0.96f, 1f).SetEase(Ease.OutBounce));
        sequence.OnComplete(()=>
        {
            // This yoyo runs outside the sequence and targets the transform. DOKill therefore
            // stops it through the transform, not the sequence.
            spriteSticker.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce).SetLoops(-1, LoopType.Yoyo);
        });

        return actionCount;
    }

    public void DOKill()
    {
        // The sequence is killed only if it exists and is unfinished. The transform tweens are
        // killed after that.
        if( null != sequence && false == sequence.IsComplete() ) sequence.Kill();
        if( DOTween.IsTweening(spriteSticker.transform) ) DOTween.Kill(spriteSticker.transform, false);
    }
}
