/*
 * Static reactions to hero and stage events that pair slow motion from SceneLoader.TweenSlowMotion
 * with hero buffs and result handling. On stage success the hero turns invincible and, changeTime
 * seconds later, mission records are written and the result screen opens; on failure the result
 * screen opens at once.
 */
using UnityEngine;
using DG.Tweening;

public class ScreenDirector {
    public const float changeTime = 3.0F;

    public static void WhenHeroDie(HeroPropertyCache hpc) {
        DOVirtual.DelayedCall(0.1F, () => { });
        // Time scale eases from 0.25 back to 1 over changeTime, 3 seconds.
        SceneLoader.TweenSlowMotion(0.25F, 1.0F, ScreenDirector.changeTime);
    }
    public static void WhenHeroRevive(HeroPropertyCache hpc) {
        hpc.heroBuff.ApplyBuff(BuffFactory.Create(HeroBuffTypes.eInvincibleForRevival));
        SceneLoader.TweenSlowMotion(0.7F, 1.0F, 0.5F);
    }
    public static void WhenSuccessStage() {
        Singleton<GameMgr>.Instance.adMgr.PreLoadForInterstitial();
        SceneLoader.TweenSlowMotion(0.25F, 1.0F, ScreenDirector.changeTime);
        Singleton<GameMgr>.Instance.heroPropertyCache.heroBuff.ApplyBuff(BuffFactory.Create(HeroBuffTypes.eInvincibleForEnding));

        // DelayedCall ignores time scale by default, so this fires after 3 real seconds, when the
        // slow-motion tween ends.
        DOVirtual.DelayedCall(ScreenDirector.changeTime, () => {
            var hh = Singleton<GameMgr>.Instance.heroPropertyCache.health;
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutHeroDamage(hh.healthAmt, hh.maxHealthAmt);

            var hb = Singleton<GameMgr>.Instance.heroPropertyCache.beh;
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutStageClear(
                Singleton<GameMgr>.Instance.stageMgr.pty.stageID,
                hb.survivalTime
            );

            Singleton<GameMgr>.Instance.resultMgr.GoToResult(true, true);
        });
    }
    public static void WhenFailureStage() {
        // The hero cache may be null here; the buff is then skipped but the result still opens.
        if (null != Singleton<GameMgr>.Instance.heroPropertyCache) {
            Singleton<GameMgr>.Instance.heroPropertyCache.heroBuff.ApplyBuff(BuffFactory.Create(HeroBuffTypes.eInvincibleForEnding));
        }
        Singleton<GameMgr>.Instance.resultMgr.GoToResult(true, false);
    }
}
