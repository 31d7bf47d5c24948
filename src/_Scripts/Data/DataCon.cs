/*
 * Serializable record types for game tables and saved progress: zombies, heroes, hero levels,
 * stages and their clear types, per-stage win and loss counts, zones, global configuration,
 * tutorials, promotions, and an item hierarchy whose range weapons, melee weapons, drops and
 * promotion packs all derive from ItemData. Only ItemData carries logic. Its property list can be
 * searched for an exact value or for the first value inside an open enum interval. Achievement and
 * play-scene code use these checks to sort items by category.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ZombieProperty
{
    public int id;
    public GameEnums zombieType;
    public string nameKey;
    public string prefabPath;
    public float velocity;
    public float kbRangeRte;
    public float kbMeleeRte;
    public int dropID;
    public int dropRate;
    /// <summary>
    /// Starts as an empty list, so a freshly built zombie row never has a null skill list.
    /// </summary>
    public List<SkillData> skillTree = new List<SkillData>();
}


[Serializable]
public class HeroProperty
{
    public int id;
    public string heroName;
    public string prefabHero;
    public int hp;
    public float velRun;
    public float velJump;
    public float jump1Height;
    public float jump2Height;
    public int revivalHardCurrency;
    public int revivalMaxNum;
    public float revivalExpenseIncrease;
}

[Serializable]
public class HeroLv
{
    public int lv;
    public int health;
    public int critical;
    public float velRun;
    public int stamina;
    public float reloadRate;
    public int meleeAtk;
    public long accExpReq;
    public int levelUpRewardBill;
}

[Serializable]
public class StageProperty
{
    public int stageID;
    public int epID;
	public int epIndex;
    public int stageIndex;
    public string titleKey;
    public string storyKey;
    public GameEnums clearType;
    public string[] clearArgs;
    public StageTypeProperty linkStageTyPty;
    /// <summary>
    /// Handed to the mission manager when the play scene readies this stage.
    /// </summary>
    public List<int> missionIDs = new List<int>();
    /// <summary>
    /// Money and experience rewards start as fresh SecurityInt objects rather than null.
    /// </summary>
    public SecurityInt clearMoney = new SecurityInt();
    public SecurityInt clearEXP = new SecurityInt();
    public int recommendWeaponID;
	public int recommendLv;
    public int robberSpawnRate;
    public int robberCurrencyQty;
    public int monsterHPID;
    public int stamina;
    public int staminaRetry;
    public string sceneName;
    public string prefabSpawner;
    public string bgmID;
}

[Serializable]
public class StageTypeProperty
{
    public GameEnums clearType;
    public string typeName;
    public string iconName;
    public string contentFormatKey;
    public string progressFormatKey;
}

[Serializable]
public class StageACL
{
    public int failureCount;
    /// <summary>
    /// Achievement checks count a stage as cleared only when this is above zero; a stage with no
    /// record counts as uncleared.
    /// </summary>
    public int successCount;
}

[Serializable]
public class ZoneProperty
{
    public string zoneName;
    public string prefabPath;
    public List<HashSet<string>> spawnList;
}


[Serializable]
public class Conf
{
    // Battle
    public float knockFactor;
    public float knockBackTime;
    public float knockBackAccel;
    public float knockBackHoldTime;
    public float gravity;
    public float randomItemPeriodTime;
    public float overkillPercent;
    public float cmdBufferDuration;

    // Hero
    public int heroMaxLevel;
    public int staminaExpandMax;
    public long staminaChargeTime;
    public int staminaPromoMax;
    public int staminaPromoTime;
    public bool isDebugPlayInfo;
    public bool isDebugZombieHP;
    public bool isDebugAttackBox;
    /// <summary>
    /// When the saved current stage is zero or less, the main scene sets the first ID this set
    /// enumerates as the current stage and stops; an empty set changes nothing.
    /// </summary>
    public HashSet<int> defaultStages = new HashSet<int>();
    public int baseWeaponID;
    public int baseMeleeWeaponID;
	public int baseThrowWeaponID;
	public int moneyDropRate;
    public float moneyAssignRate;
    public float moneySumVariation;
    public int stageFailureTipCount;
    public int rateItFirstCount;
    public int rateItSecondCount;
    public int advertisingInitialStage;
}

[Serializable]
public class ItemData
{
    public ItemData()
    {  
    }

    public int id;
    /// <summary>
    /// Has no initializer, so it may be null; the instance helpers below treat null as an empty
    /// property list.
    /// </summary>
    public List<GameEnums> properties;
    public GameEnums st;

    /// <summary>
    /// Text and image keys start as empty strings rather than null.
    /// </summary>
    public string nk = string.Empty;
    public string dk = string.Empty;
    public string sdk = string.Empty;
    public string img = string.Empty;

    /// <summary>
    /// Linear scan for an exact match. The list must be non-null; the instance overload checks that
    /// before calling.
    /// </summary>
    public static bool HasProperty(List<GameEnums> properties, GameEnums p)
    {
        for (int i = 0; i < properties.Count; ++i)
        {
            if (p == properties[i])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first entry, in list order, that lies strictly between a and b; returns eUnkown
    /// when none does.
    /// </summary>
    public static GameEnums GetPropertyByRange(List<GameEnums> properties, GameEnums a, GameEnums b)
    {
        for (int i = 0; i < properties.Count; ++i)
        {
            var searchKey = properties[i];
            // Strict comparison excludes the markers: with bounds eGunBegin and eGunEnd, a list
            // holding eGunBegin followed by a value between the two returns that second value.
            if (a < searchKey && searchKey < b)
            {
                return searchKey;
            }
        }
        return GameEnums.eUnkown;
    }

    public bool HasProperty(GameEnums thatProperty)
    {
        if (null == this.properties)
            return false;

        return HasProperty(this.properties, thatProperty);
    }

    public GameEnums GetPropertyByRange(GameEnums begin, GameEnums end)
    {
        if(null == this.properties)
            return GameEnums.eUnkown;

        return GetPropertyByRange(this.properties, begin, end);
    }

    public bool HasPropertyByRange(GameEnums begin, GameEnums end)
    {
        var prop = this.GetPropertyByRange(begin, end);
        // True whenever the range search returned anything other than its eUnkown not-found
        // result.
        return (GameEnums.eUnkown == prop) ? false : true;
    }
}

[Serializable]
public class WeaponRangeData : ItemData
{
    public string prefabPathProjectile;
    public string prefabPathPropItem;
    public string prefabPathModel;

    public int penRate;
    public GameEnums penOpt;
    public int crtRate;
    // 치명타일 경우 대미지 증가 비율, 스킬 header에 derived로 있음.
    public float crtDmgRate;
    public int bulletVelocity;
    public float range;
    public float rangeAI;
    public int angle;
    public float attackRange;
    public float repeat;
    public float knockBack;
    public int bullet;
    public int magAmmo;
    public int maxAmmo;
    public int burst;
    public bool isUnlimited;
    public bool isAutomaticFire;
    public float reloadTime;
    public float reloadAddTime;
    public float ragdollForce;
    public float mountDelay;
    public int reqStar;
    /// <summary>
    /// Starts as an empty set on construction.
    /// </summary>
    public HashSet<int> partsIDs = new HashSet<int>();
}

[Serializable]
public class WeaponMeleeData : ItemData
{
    public string prefabPath;
    public int atk;
    public int crtRate;
    public float coolTime;
    public float moveHoldTime;
    public float rangeDelayTime;
    public float knockBack;
    public float knockBackRange;
    public float lifeTime;
    public float delayTime;
    public float ragdollForce;
    public int reqStar;
}


[Serializable]
public class DropItem : ItemData
{
    public string prefabPath = string.Empty;
}


[Serializable]
public class TutorData
{
    public int tutorID;
    public GameEnums tutorType;
    public string jsonArgs;
    public int stageID;
    public int playCount;
}

[Serializable]
public class PromotionPack : ItemData
{
    public short grade;
    /// <summary>
    /// Starts as an empty list; each entry pairs an item ID with a quantity.
    /// </summary>
    public List<ItemIDQty> packages = new List<ItemIDQty>();
    public int minStageID;
    public int maxStageID;
	public int exposureTime;
    public int exposurePeriod;
}

[Serializable]
public class SavedPromotionData
{
    public int exposureItemID;
    public long exposureTime;
    /// <summary>
    /// Starts as an empty list on construction.
    /// </summary>
    public List<int> purcharseList = new List<int>();
}
