/*
 * Drives the hero's health bar, which has two layers: the main bar and a trailing "ing" bar behind
 * it. Ready widens the frame in proportion to the hero's max health and plays a fill-in animation.
 * On each health change, OnChangedPlayerHP sets the main bar at once. After damage, a coroutine
 * lets the trailing bar drain down to the main bar. ingHPCoroutine holds that coroutine, so at
 * most one drain runs at a time.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UIPlayerHPBar : MonoBehaviour
{

    public UIProgressBar barHP;
    public UIProgressBar barIngHP;
    public UISprite spriteBarFrame;
    public UISprite spriteBarBG;
    public UISprite spriteBarIngHP;
    public UISprite spriteBarHP;
    private Coroutine ingHPCoroutine;

    public void Ready( HeroPropertyCache hpc)
    {
        HeroLv hlvData = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.dataMgr.maxHeroLv);
        ItemLvExHP iexHPData = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvExHP>(GameEnums.eAbilUseItemExHealth, DataMgr.maxItemLv);

        // The reference maximum adds the property HP, the health granted at the top hero level and
        // the health granted at the top item level.
        int maxHP = hpc.prop.hp + hlvData.health + iexHPData.health;    // HeroLv + ItemLvExHP + HeroProp
        // Example: maxHealthAmt 150 against maxHP 300 gives 0.5, so a frame 400 wide becomes 200
        // and the inner sprites become 190.
        float gap = hpc.health.maxHealthAmt / (float)maxHP;

        spriteBarFrame.width = Mathf.CeilToInt(spriteBarFrame.width * gap);
        spriteBarBG.width = spriteBarFrame.width - 10;
        spriteBarIngHP.width = spriteBarFrame.width - 10;
        spriteBarHP.width = spriteBarFrame.width - 10;
        Sequence seq = DOTween.Sequence();

        barIngHP.value = 0;
        barHP.value = 0f;
        // The trailing bar fills first and the main bar follows, each over 0.5 s. SetUpdate(true)
        // keeps the sequence running while the time scale is 0.
        seq.Append(DOTween.To(delta => { barIngHP.value = delta; }, 0, 1f, 0.5f).SetEase(Ease.OutCirc));
        seq.Append(DOTween.To(delta => { barHP.value = delta; }, 0, 1f, 0.5f).SetEase(Ease.OutCirc));
        seq.SetUpdate(true);
    }

    IEnumerator ProgressRedHPBar()
    {
        // The short delay lets the red gap show before it drains. Each frame the gap shrinks by
        // 3.5%; for example, a gap of 0.5 drops by 0.0175.
        yield return new WaitForSeconds(0.2f);
        while (barHP.value < barIngHP.value)
        {
            yield return new WaitForEndOfFrame();

            float gap = barIngHP.value - barHP.value;
            if (0.01f > gap)
            {
                break;
            }

            barIngHP.value -= gap * 0.035f;
        }

        if (0.01f > barHP.value - barIngHP.value)
        {
            barIngHP.value = barHP.value;
        }

        // Clearing the field lets the next damage event start a fresh drain.
        ingHPCoroutine = null;
    }

    public void OnChangedPlayerHP( Health health, int amt )
    {
        barHP.value = health.healthAmt / ( float )health.maxHealthAmt;
        // On a heal the drain is cancelled and the trailing bar jumps up. On damage a drain starts
        // only if none is running. A running drain reads barHP every frame, so it also follows
        // later damage.
        if (barHP.value > barIngHP.value)
        {
            if (null != ingHPCoroutine)
            {
                StopCoroutine(ingHPCoroutine);
                ingHPCoroutine = null;
            }
            barIngHP.value = barHP.value;
        }
        else if (barHP.value < barIngHP.value )
        {
            if (null == ingHPCoroutine)
            {
                ingHPCoroutine = StartCoroutine(ProgressRedHPBar());
            }
        }
    }
}
