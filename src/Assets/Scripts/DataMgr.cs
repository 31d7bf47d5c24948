/*
 * Loads the game's data tables from XML text assets into in-memory lookups and serves them to the
 * rest of the game. Each LoadXxxXML coroutine has the static LoadXmlToNodeList find, decode
 * through AES256.Decrypt and parse one asset, receives the selected nodes through a callback, and
 * fills one of the private packs; LoadXML runs them one after another. Several loaders only enrich
 * objects another loader created, so their order matters. Language handling picks a code from a
 * fixed list, persists it through SecurityPlayerPrefs and decides which column of the text table
 * is read. The getters return null, 0, -1 or the key itself when nothing matches, and several hand
 * out live internal collections.
 */
using System;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour because every loader calls StartCoroutine on this instance; the packs live as
/// long as the component and are written only by the Load methods and
/// LoadLanguage/ChangeNextLanguage.
/// </summary>
public class DataMgr : MonoBehaviour
{
    /// <summary>
    /// Number of level slots ReadyItemLvPack creates for each consumable and boost item, and the
    /// upper bound GetItemLvData accepts; levels are 1-based, so level n lives at index n-1.
    /// </summary>
    public const int maxItemLv = 10;
    public const int maxPartLv = 10;

    /// <summary>
    /// Keyed by the ID column of monster_base; a repeated ID makes Add throw inside the loader
    /// coroutine.
    /// </summary>
    private Dictionary<int, ZombieProperty> _monsterPack = new Dictionary<int, ZombieProperty>();
    /// <summary>
    /// Filled by LoadCharacterBaseXML without a prior Clear, so each hero ID can be added only once
    /// per instance.
    /// </summary>
    private Dictionary<int, HeroProperty> _heroPack = new Dictionary<int, HeroProperty>();
    /// <summary>
    /// Keyed by hero level as long, so GetHeroLv takes a long while the int lv from XML is widened
    /// on insert; accExpReq values here are cumulative once LoadCharacterLvXML finishes.
    /// </summary>
    private Dictionary<long, HeroLv> _heroLvPack = new Dictionary<long, HeroLv>();

    /// <summary>
    /// One entry per stage clear type; LoadStageSettingXML links each stage to its entry, so this
    /// must be filled first.
    /// </summary>
    private Dictionary<GameEnums, StageTypeProperty> _stageTypePack = new Dictionary<GameEnums, StageTypeProperty>();
    /// <summary>
    /// Stage ID to stage; the same StageProperty objects are also referenced from
    /// _stagePackByIndex.
    /// </summary>
    private Dictionary<int, StageProperty> _stagePack = new Dictionary<int, StageProperty>();

    /// <summary>
    /// Outer index is epIndex, inner index is stageIndex; each inner list holds one episode's
    /// stages sorted by stageID, and both indexes are written back into the StageProperty objects.
    /// </summary>
    private List<List<StageProperty>> _stagePackByIndex = new List<List<StageProperty>>();

    /// <summary>
    /// Weapon ID to its level rows; GetWeaponLv reads row lv-1, so each list must be sorted by lv,
    /// which CheckWeaponLv does.
    /// </summary>
    private Dictionary<int, List<WeaponLv>> _weaponLvPack = new Dictionary<int, List<WeaponLv>>();

    private Dictionary<int, SkillData> _skillPackByID = new Dictionary<int, SkillData>();//key : skill_id
    /// <summary>
    /// Holds the same SkillData objects as _skillPackByID; it is built only after all IDs are
    /// loaded, from Animator.StringToHash of the trimmed skill name.
    /// </summary>
    private Dictionary<int, SkillData> _skillPackByHashKey = new Dictionary<int, SkillData>();//key : AnimatorStateInfo.hashcode

    /// <summary>
    /// Holds each item as the subclass LoadItemBaseXML picked (WeaponRangeData, WeaponMeleeData,
    /// DropItem, PromotionPack or ItemData); GetItemDataByID&lt;T&gt; relies on that runtime type.
    /// </summary>
    private Dictionary<int, ItemData> _itemPack = new Dictionary<int, ItemData>();

    /// <summary>
    /// Per item ability type, a list of maxItemLv ItemLv subclass objects indexed by level minus
    /// one; ReadyItemLvPack replaces a type's list before the level parsers fill it.
    /// </summary>
    private Dictionary<GameEnums, List<ItemLv>> _itemLvPack = new Dictionary<GameEnums, List<ItemLv>>();

    /// <summary>
    /// PromotionPack objects accepted by LoadItemPackageXML, in load order; the loader appends to
    /// this list and does not clear it.
    /// </summary>
    private List<PromotionPack> _cachedPromoPackList = new List<PromotionPack>();

    /// <summary>
    /// Keyed by the popup ID text read from the ID element.
    /// </summary>
    private Dictionary<string, PopupTableData> _popupPack = new Dictionary<string, PopupTableData>();

    /// <summary>
    /// Text key to translated text for the current language only; LoadLangPackXML clears and
    /// rebuilds it.
    /// </summary>
    private Dictionary<string, string> _langPack = new Dictionary<string, string>();
    private List<string> _loadingTipPack = new List<string>();
    /// <summary>
    /// Returns the live list, not a read-only wrapper; entries are text keys beginning with
    /// Tip_Loading, to be resolved with GetLang.
    /// </summary>
    public IList<string> loadingTipPack
    {
        get { return this._loadingTipPack; }
    }
    private List<string> _resultTipPack = new List<string>();
    /// <summary>
    /// Returns the live list; entries are text keys beginning with Tip_Result, resolved with
    /// GetLang.
    /// </summary>
    public IList<string> resultTipPack
    {
        get { return this._resultTipPack; }
    }

    /// <summary>
    /// Mission ID to MissionData; on load the first row for an ID wins and later duplicates are
    /// dropped.
    /// </summary>
    private Dictionary<int, MissionData> _missionStagePack = new Dictionary<int, MissionData>();
    /// <summary>
    /// Public and searched linearly by GetMissionDailyData; duplicate IDs are skipped at load,
    /// first row wins.
    /// </summary>
    public List<MissionDailyData> missionDailyPack = new List<MissionDailyData>();

    /// <summary>
    /// Sorted by day ascending after each load; GetDailyAttendanceByIndex and
    /// DayToDailyAttendanceIndex work on positions in this order.
    /// </summary>
    public List<DailyAttendance> dailyAttendancePack = new List<DailyAttendance>();

    private List<ProductItem> _products = new List<ProductItem>();
    /// <summary>
    /// Returns the live list in file order, which decides which row the FindProductItem methods
    /// return first.
    /// </summary>
    public List<ProductItem> products
    {
        get { return this._products; }
    }

    //monster hp table
    // key : monster HP id, value : (key : monster_type, value : hp)
    private Dictionary<int, Dictionary<GameEnums, int>> _monsterHPTbl = new Dictionary<int, Dictionary<GameEnums, int>>();

    /// <summary>
    /// Exposes the live nested table; inner maps are keyed by monster type and hold the HP from the
    /// matching column.
    /// </summary>
    public Dictionary<int, Dictionary<GameEnums, int>> monsterHPTbl
    {
        get { return this._monsterHPTbl; }
    }

    private List<AchieverItem> _achieverTable = new List<AchieverItem>();
    /// <summary>
    /// Wraps the list in a read-only view on each call, so callers cannot add or remove entries.
    /// </summary>
    public IList<AchieverItem> achieverTable
    {
        get { return this._achieverTable.AsReadOnly(); }
    }

    private List<TutorData> _tutorTable = new List<TutorData>();
    /// <summary>
    /// Same read-only wrapping as achieverTable; the list is in file order.
    /// </summary>
    public IList<TutorData> tutorTable
    {
        get { return this._tutorTable.AsReadOnly(); }
    }

    /// <summary>
    /// Filled field by field by LoadConfXML; values stay at their defaults until that coroutine has
    /// run.
    /// </summary>
    public Conf conf = new Conf();

    /// <summary>
    /// Highest lv seen in character_lv; it starts at 0, is only ever raised, and bounds the
    /// cumulative EXP pass.
    /// </summary>
    public int maxHeroLv
    {
        get;
        private set;
    }

    /// <summary>
    /// Order is meaningful: ChangeNextLanguage steps through it cyclically and index 0 is the
    /// fallback of GetSettingLanguage.
    /// </summary>
    public List<LanguageItem> languages = new List<LanguageItem>();
    /// <summary>
    /// Set only by LoadLanguage and ChangeNextLanguage, each of which also writes it to
    /// SecurityPlayerPrefs under "Language".
    /// </summary>
    public string langCode { get; private set; }
    /// <summary>
    /// ID of the first item found with the eStaminaUL property, or -1; refreshed at the end of
    /// LoadItemBaseXML.
    /// </summary>
    public int cachedStaminaULItemID
    {
        get;
        private set;
    }

    /// <summary>
    /// Rebuilds the 15-entry language list, then settles langCode: a saved code is kept only if it
    /// is in the list, otherwise EN; with no saved code the device language picks the entry,
    /// falling back to EN. The result is always written back. This must run before
    /// ChangeNextLanguage or GetSettingLanguage, which index into the list.
    /// </summary>
    public void LoadLanguage()
    {
        this.languages.Clear();

        this.languages.Add(new LanguageItem("EN", SystemLanguage.English));
        this.languages.Add(new LanguageItem("KO", SystemLanguage.Korean));
        this.languages.Add(new LanguageItem("JA", SystemLanguage.Japanese));
        this.languages.Add(new LanguageItem("Zh-Hant", SystemLanguage.ChineseTraditional));
        this.languages.Add(new LanguageItem("DE", SystemLanguage.German));
        this.languages.Add(new LanguageItem("IT", SystemLanguage.Italian));
        this.languages.Add(new LanguageItem("ES", SystemLanguage.Spanish));
        this.languages.Add(new LanguageItem("FR", SystemLanguage.French));
        this.languages.Add(new LanguageItem("ID", SystemLanguage.Indonesian));
        this.languages.Add(new LanguageItem("PT-BR", SystemLanguage.Portuguese));
        this.languages.Add(new LanguageItem("VI", SystemLanguage.Vietnamese));
        this.languages.Add(new LanguageItem("TR", SystemLanguage.Turkish));
        this.languages.Add(new LanguageItem("TH", SystemLanguage.Thai));
        this.languages.Add(new LanguageItem("RU", SystemLanguage.Russian));
        // Mapped to SystemLanguage.Unknown, and the matcher below rejects Unknown, so this entry
        // is never picked from the device language; it is reached only through a saved code or
        // ChangeNextLanguage.
        this.languages.Add(new LanguageItem("HI", SystemLanguage.Unknown));

        this.langCode = SecurityPlayerPrefs.GetString("Language", string.Empty);

        //로컬 언어 판단
        int index = -1;
        if (string.IsNullOrEmpty(this.langCode))
        {
            index = this.languages.FindIndex(delegate(LanguageItem item)
            {
                // Without this check a device reporting Unknown would match the HI entry.
                if (Application.systemLanguage == SystemLanguage.Unknown)
                    return false;
                return item.systemLanguage == Application.systemLanguage;
            });

            // Example: a device set to Korean matches index 1 and langCode becomes KO; a device
            // language absent from the list gives -1 and EN.
            if (0 > index)
            {
                this.langCode = "EN";
            }
            else
            {
                this.langCode = this.languages[index].langCode;
            }
        }
        else
        {
            int indexEquals = this.languages.FindIndex(delegate(LanguageItem item)
            {
                return item.langCode.Equals(this.langCode);
            });

            // A saved code not found in the list falls back to EN; string Equals is ordinal and
            // case-sensitive, so "en" would also fall back.
            if (0 > indexEquals)
            {
                this.langCode = "EN";
            }
        }

        // Written back even when unchanged, so a fallback to EN replaces an unusable saved value.
        SecurityPlayerPrefs.SetString("Language", this.langCode);
    }

    /// <summary>
    /// Looks up an entry by code with an ordinal, case-sensitive comparison and returns the first
    /// entry (EN) when nothing matches; with an empty list, as before LoadLanguage, indexing at 0
    /// throws.
    /// </summary>
    public LanguageItem GetSettingLanguage(string thatLangCode)
    {
        int index = this.languages.FindIndex(delegate(LanguageItem item)
        {
            return item.langCode.Equals(thatLangCode);
        });

        if (0 <= index)
        {
            return this.languages[index];
        }
        return this.languages[0];
    }

    /// <summary>
    /// Advances langCode to the next list entry, wrapping at the end, and persists it. Only the
    /// code changes; the text table follows only when LoadLangPackXML is run with the new code.
    /// </summary>
    public LanguageItem ChangeNextLanguage()
    {
        int index = this.languages.FindIndex(delegate(LanguageItem item)
        {
            return item.langCode.Equals(this.langCode);
        });

        if (0 > index)
        {
            this.langCode = "EN";
            SecurityPlayerPrefs.SetString("Language", this.langCode);
        }
        else
        {
            // Example: with 15 entries, index 13 (RU) moves to 14 (HI) and index 14 wraps to 0
            // (EN).
            int nextIndex = (index + 1) % this.languages.Count;
            this.langCode = this.languages[nextIndex].langCode;
            SecurityPlayerPrefs.SetString("Language", this.langCode);
        }

        // Searched again because langCode may have been reset to EN above; EN is in the list, so
        // the index is valid once LoadLanguage has run.
        index = this.languages.FindIndex(delegate(LanguageItem item)
        {
            return item.langCode.Equals(this.langCode);
        });

        return this.languages[index];
    }

    /// <summary>
    /// Copies the CONF node values into conf. Each element is read through xn[...].InnerText
    /// directly, so a missing element throws NullReferenceException; a value that fails to parse
    /// sets the field to 0 or false, since TryParse writes its default to the out argument.
    /// </summary>
    public IEnumerator LoadConfXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/config",
            "CONFIG/CONF",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        // With several CONF nodes, later ones overwrite the scalar fields and all of them append
        // to defaultStages.
        foreach (XmlNode xn in xnList)
        {
            // Floats use InvariantCulture so a decimal point parses the same on devices whose
            // locale writes decimals with a comma.
            float.TryParse(xn["KNOCKBACK_FACTOR"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.knockFactor);
            float.TryParse(xn["KNOCKBACK_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.knockBackTime);
            float.TryParse(xn["KNOCKBACK_ACCEL"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.knockBackAccel);
            float.TryParse(xn["KNOCKBACK_HOLD_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.knockBackHoldTime);
            float.TryParse(xn["GRAVITY"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.gravity);
            float.TryParse(xn["RANDOM_ITEM_PERIOD"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.randomItemPeriodTime);
            int.TryParse(xn["MAX_LEVEL"].InnerText, out this.conf.heroMaxLevel);
            float.TryParse(xn["OVERKILL_PERCENT"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.overkillPercent);
            float.TryParse(xn["CMD_BUFFER_DURATION"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.cmdBufferDuration);
            // defaultStages is appended to, not cleared; tokens that do not parse or are not
            // positive are dropped, so "3, x, 0, 5" adds 3 and 5.
            string[] strDefaultStages = xn["DEFAULT_STAGE"].InnerText.Split(GCVs.SEP_COMMA_SPACE_TAB, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strStageID in strDefaultStages)
            {
                int stageID = 0;
                int.TryParse(strStageID, out stageID);
                if (0 < stageID)
                {
                    this.conf.defaultStages.Add(stageID);
                }
            }
            int.TryParse(xn["STAMINA_EXPAND_MAX"].InnerText, out conf.staminaExpandMax);
            long.TryParse(xn["STAMINA_CHARGE_TIME"].InnerText, out conf.staminaChargeTime);            
            int.TryParse(xn["STAMINA_PROMO_MAX"].InnerText, out this.conf.staminaPromoMax);
            int.TryParse(xn["STAMINA_PROMO_TIME"].InnerText, out this.conf.staminaPromoTime);

            // bool.TryParse accepts only True or False in any letter case, with surrounding white
            // space; "1" or "yes" leaves the flag false.
            bool.TryParse(xn["DEBUG_PLAY_INFO"].InnerText, out this.conf.isDebugPlayInfo);
            bool.TryParse(xn["DEBUG_ZOMBIE_HP"].InnerText, out this.conf.isDebugZombieHP);
            bool.TryParse(xn["DEBUG_ATACK_BOX"].InnerText, out this.conf.isDebugAttackBox);

            int.TryParse(xn["BASE_WEAPON_ID"].InnerText, out this.conf.baseWeaponID);
            int.TryParse(xn["BASE_MELEE_WEAPON_ID"].InnerText, out this.conf.baseMeleeWeaponID);
            int.TryParse(xn["BASE_THROW_WEAPON_ID"].InnerText, out this.conf.baseThrowWeaponID);

            int.TryParse(xn["MONEY_DROP_RATE"].InnerText, out this.conf.moneyDropRate);
            float.TryParse(xn["MONEY_ASSIGN_RATE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.moneyAssignRate);
            float.TryParse(xn["MONEY_SUM_VARIATION"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out this.conf.moneySumVariation);

            int.TryParse(xn["STAGE_FAILURE_TIP_COUNT"].InnerText, out this.conf.stageFailureTipCount);
            int.TryParse(xn["RATEIT_FIRST_COUNT"].InnerText, out this.conf.rateItFirstCount);
            int.TryParse(xn["RATEIT_SECOND_COUNT"].InnerText, out this.conf.rateItSecondCount);
            int.TryParse(xn["ADVERTISING_INITIAL_STAGE"].InnerText, out this.conf.advertisingInitialStage);
        }
    }

    /// <summary>
    /// Rebuilds _missionStagePack from mission_stage. Rows whose ID is absent or not positive are
    /// skipped; TYPE and RECV_TYPE go through GameEnumUtil.StringToEnum, and ARGS is kept as split
    /// strings for the mission logic to interpret.
    /// </summary>
    public IEnumerator LoadMissionStageXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/mission_stage",
            "MISSION_STAGE/MISSION",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._missionStagePack.Clear();
        foreach (XmlNode xn in xnList)
        {
            int missionID = 0;
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["ID"]), out missionID);

            if (0 >= missionID)
                continue;

            MissionData missionData = new MissionData();

            missionData.missionID = missionID;
            missionData.missionType = GameEnumUtil.StringToEnum(GHelper.XmlInnerTextOrEmpty(xn["TYPE"]));
            missionData.recvType = GameEnumUtil.StringToEnum(GHelper.XmlInnerTextOrEmpty(xn["RECV_TYPE"]));
            missionData.args = GHelper.XmlInnerTextOrEmpty(xn["ARGS"]).Split(GCVs.SEP_COMMA_SPACE_TAB, StringSplitOptions.RemoveEmptyEntries);
            missionData.nameKey = GHelper.XmlInnerTextOrEmpty(xn["NAMEKEY"]);

            // At most three reward slots, REWARD1 to REWARD3, each holding an item ID and a
            // quantity. The loop stops at the first slot that is empty, has one token or has a
            // non-positive item ID, so REWARD1 "12,5", REWARD2 empty, REWARD3 "13,1" yields only
            // item 12 with quantity 5. A quantity that fails to parse is stored as 0.
            for (int rewardOrderNum = 0; rewardOrderNum < 3; ++rewardOrderNum)
            {
                string nextRewardKey = GHelper.TryStringFormat("REWARD{0}", rewardOrderNum + 1);
                string[] rewardInfo = GHelper.XmlInnerTextOrEmpty(xn[nextRewardKey]).Split(GCVs.SEP_COMMA_SPACE_TAB, StringSplitOptions.RemoveEmptyEntries);

                if (0 == rewardInfo.Length || 1 == rewardInfo.Length)
                    break;

                int itemID = -1;
                int.TryParse(rewardInfo[0], out itemID);

                int qty = 0;
                int.TryParse(rewardInfo[1], out qty);

                if (0 >= itemID)
                    break;

                ItemIDQty reward = new ItemIDQty();

                reward.itemID = itemID;

                reward.qty.SetValue(qty);

                missionData.rewards.Add(reward);
            }

            // Add throws on a repeated mission ID; the exception is caught, so the first row with
            // that ID stays and the later one is dropped.
            try
            {
                missionData.rewards.TrimExcess();
                this._missionStagePack.Add(missionID, missionData);
            }
            catch (Exception e)
            {

            }
        }
    }

    /// <summary>
    /// Rebuilds missionDailyPack. Duplicates are found with GetMissionDailyData, a linear scan of
    /// the list built so far, so the first row for an ID wins and the work grows quadratically with
    /// the row count.
    /// </summary>
    public IEnumerator LoadMissionDailyXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/mission_daily",
            "MISSION_DAILY/MISSION",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this.missionDailyPack.Clear();
        foreach (XmlNode xn in xnList)
        {
            int missionID = 0;
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["ID"]), out missionID);

            if (0 >= missionID)
                continue;
            if (GetMissionDailyData(missionID) != null)
                continue;

            MissionDailyData missionDailyData = new MissionDailyData();

            missionDailyData.missionID = missionID;
            short.TryParse(GHelper.XmlInnerTextOrEmpty(xn["GRADE"]), out missionDailyData.grade);
            missionDailyData.missionType = GameEnumUtil.StringToEnum(GHelper.XmlInnerTextOrEmpty(xn["TYPE"]));
            missionDailyData.recvType = GameEnumUtil.StringToEnum(GHelper.XmlInnerTextOrEmpty(xn["RECV_TYPE"]));
            missionDailyData.args = GHelper.XmlInnerTextOrEmpty(xn["ARGS"]).Split(GCVs.SEP_COMMA_SPACE_TAB, StringSplitOptions.RemoveEmptyEntries);
            missionDailyData.nameKey = GHelper.XmlInnerTextOrEmpty(xn["NAMEKEY"]);

            // Reward columns are numbered from REWARD1 with no upper bound; reading stops at the
            // first absent or empty column, and each reward is kept as its raw string.
            for (int rewardOrderNum = 1; ; ++rewardOrderNum)
            {
                string reward = GHelper.XmlInnerTextOrEmpty(xn["REWARD" + rewardOrderNum]);
                if (String.IsNullOrEmpty(reward))
                    break;
                missionDailyData.rewards.Add(reward);
            }
            missionDailyData.rewards.TrimExcess();
            this.missionDailyPack.Add(missionDailyData);
        }
        this.missionDailyPack.TrimExcess();
    }

    /// <summary>
    /// Rebuilds dailyAttendancePack from every ITEM node without filtering, then orders it by DAY.
    /// Numbers that fail to parse become 0, and rows with equal DAY have no guaranteed relative
    /// order, since List.Sort is not stable.
    /// </summary>
    public IEnumerator LoadMissionAttendanceXML()
    {
        XmlNodeList xnList = null;

        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/mission_attendance",
            "ATTENDANCE/ITEM",
            delegate(XmlNodeList thisXnList) { xnList = thisXnList; }
        ));

        dailyAttendancePack.Clear();
        foreach (XmlNode xn in xnList)
        {
            DailyAttendance dailyAttendance = new DailyAttendance();
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["DAY"]), out dailyAttendance.day);
            short.TryParse(GHelper.XmlInnerTextOrEmpty(xn["GRADE"]), out dailyAttendance.grade);
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["REWARD_ID"]), out dailyAttendance.rewardID);
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["REWARD_QTY"]), out dailyAttendance.rewardQty);

            dailyAttendancePack.Add(dailyAttendance);
        }
        dailyAttendancePack.Sort(delegate(DailyAttendance a, DailyAttendance b)
        {
            if (a.day < b.day) return -1;
            if (a.day > b.day) return 1;
            return 0;
        });
        dailyAttendancePack.TrimExcess();
    }

    /// <summary>
    /// Returns null instead of throwing for any index outside 0 to Count-1.
    /// </summary>
    public DailyAttendance GetDailyAttendanceByIndex(int index)
    {
        if (0 <= index && index < dailyAttendancePack.Count)
        {
            return dailyAttendancePack[index];
        }
        return null;
    }
    public int GetDailyAttendanceCount()
    {
        return dailyAttendancePack.Count;
    }
    /// <summary>
    /// Maps a day count onto a cycle one shorter than the row count. Example with 8 rows: cycle is
    /// 7, day 3 gives 3, day 10 gives 3, day 0 gives 0, while day 7 or 14 leaves remainder 0 at or
    /// past the first cycle and returns 100. With exactly one row the cycle is 0 and the modulo
    /// throws DivideByZeroException.
    /// </summary>
    public int DayToDailyAttendanceIndex(int day)
    {
        int cycle = dailyAttendancePack.Count - 1;
        int ret = day % cycle;
        if (cycle <= day && ret == 0)
            ret = 100;
        return ret;
    }

    /// <summary>
    /// Linear scan in load order; null when no daily mission has this ID.
    /// </summary>
    public MissionDailyData GetMissionDailyData(int missionDailyID)
    {
        for (int i = 0; i < missionDailyPack.Count; i++)
        {
            if (missionDailyID == missionDailyPack[i].missionID)
            {
                return missionDailyPack[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Adds firing data to items LoadItemBaseXML already created as WeaponRangeData; rows whose ID
    /// is not positive, not in the item pack or stored as another type are skipped, and nothing new
    /// is created. Every column is read through InnerText directly and must exist.
    /// </summary>
    public IEnumerator LoadWeaponRangeBaseXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/weapon_range_base",
            "RANGE_WEAPONS/WEAPON",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        foreach (XmlNode xn in xnList)
        {
            int rangeWeaponID = 0;
            int.TryParse(xn["ID"].InnerText, out rangeWeaponID);

            if (0 >= rangeWeaponID)
                continue;

            WeaponRangeData weaponData = this.GetItemDataByID<WeaponRangeData>(rangeWeaponID);

            if (null == weaponData)
                continue;

            weaponData.id = rangeWeaponID;

            weaponData.prefabPathProjectile = xn["PREFAB_PATH_PROJECTILE"].InnerText;

            weaponData.prefabPathPropItem = xn["PREFAB_PATH_PROPITEM"].InnerText;

            weaponData.prefabPathModel = xn["PREFAB_PATH_MODEL"].InnerText;

            // EQUIP_TYPE replaces the eInvSlotBegin slot LoadItemBaseXML gave every item.
            weaponData.st = GameEnumUtil.StringToEnum(xn["EQUIP_TYPE"].InnerText);

            //parts Table for material index.
            //GameEnumUtil.StringToEnum() --> ordinal is not valid for material index!
            weaponData.partsIDs.Clear();
            // Split on GCVs.SEP_COMMA_SPACE_DOT; tokens that fail to parse are still added as 0,
            // so each part keeps its position in the list.
            string[] partsIDs = xn["PARTS"].InnerText.Split(GCVs.SEP_COMMA_SPACE_DOT, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < partsIDs.Length; ++i)
            {
                int partsID = 0;
                int.TryParse(partsIDs[i], out partsID);

                weaponData.partsIDs.Add(partsID);
            }

            int.TryParse(xn["PENETRATION_RATE"].InnerText, out weaponData.penRate);

            weaponData.penOpt = GameEnumUtil.StringToEnum(xn["PENETRATION_OPT"].InnerText);

            int.TryParse(xn["CRT_RATE"].InnerText, out weaponData.crtRate);

            float.TryParse(xn["CRT_DMG_RATE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.crtDmgRate);

            int.TryParse(xn["PROJECTILE_NUM"].InnerText, out weaponData.bullet);

            int.TryParse(xn["PROJECTILE_VELOCITY"].InnerText, out weaponData.bulletVelocity);

            int.TryParse(xn["ANGLE"].InnerText, out weaponData.angle);

            int.TryParse(xn["AMMO"].InnerText, out weaponData.magAmmo);

            int.TryParse(xn["AMMO_MAX"].InnerText, out weaponData.maxAmmo);

            int.TryParse(xn["BURST"].InnerText, out weaponData.burst);

            float.TryParse(xn["RANGE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.range);

            float.TryParse(xn["RANGE_AI"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.rangeAI);

            float.TryParse(xn["REPEAT"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.repeat);

            float.TryParse(xn["KNOCKBACK"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.knockBack);

            float.TryParse(xn["ATTACK_RANGE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.attackRange);

            float.TryParse(xn["RELOAD_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.reloadTime);

            float.TryParse(xn["RELOAD_ADD_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.reloadAddTime);

            float.TryParse(xn["MOUNT_DELAY"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.mountDelay);

            float.TryParse(xn["RAGDOLL_FORCE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponData.ragdollForce);

            bool.TryParse(xn["UNLIMITED"].InnerText, out weaponData.isUnlimited);

            bool.TryParse(xn["AUTOMATIC_FIRE"].InnerText, out weaponData.isAutomaticFire);

            int.TryParse(xn["REQ_STAR"].InnerText, out weaponData.reqStar);
        }
    }

    /// <summary>
    /// Rebuilds _products from item_shop, skipping rows without a positive SHOP_ID. SHOP_ID,
    /// ITEM_ID, SALE and the SKU columns are read through GHelper.XmlInnerTextOrEmpty; PLACE, QTY,
    /// PAY_TYPE and PRICE are read through InnerText directly, which throws when the element is
    /// absent.
    /// </summary>
    public IEnumerator LoadItemShopXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/item_shop",
            "SHOP/PRODUCT",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._products.Clear();
        foreach (XmlNode xn in xnList)
        {
            int shopID = 0;
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["SHOP_ID"]), out shopID);
            if (0 >= shopID)
                continue;
            ProductItem pitem = new ProductItem();

            pitem.shopID = shopID;
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["ITEM_ID"]), out pitem.itemID);

            pitem.placeType = GameEnumUtil.StringToEnum(xn["PLACE"].InnerText);

            int qty = 0;
            int.TryParse(xn["QTY"].InnerText, out qty);
            pitem.qty.SetValue(qty);
            //Hack check
            if (pitem.qty.GetValue() != qty)
            {

            }

            pitem.payType = GameEnumUtil.StringToEnum(xn["PAY_TYPE"].InnerText);
            int price = 0;
            int.TryParse(xn["PRICE"].InnerText, out price);
            pitem.price.SetValue(price);
            //Hack check
            if (pitem.price.GetValue() != price)
            {

            }
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["SALE"]), out pitem.sale);

            //sku
            string sku = GHelper.XmlInnerTextOrEmpty(xn["SKU"]);
            // skuData stays null for products without a SKU, and FindProductItemBySKU skips those;
            // the store-specific columns are copied as read.
            if (!string.IsNullOrEmpty(sku))
            {
                SKUData skuData = new SKUData();
                skuData.sku = sku;
                skuData.skuForGooglePlay = GHelper.XmlInnerTextOrEmpty(xn["STORE_SKU_GOOGLE_PLAY"]);
                skuData.skuForAppStore = GHelper.XmlInnerTextOrEmpty(xn["STORE_SKU_APP_STORE"]);
                pitem.skuData = skuData;
            }
            _products.Add(pitem);
        }
        this._products.TrimExcess();
    }

    /// <summary>
    /// Groups level rows by weapon ID in file order. _weaponLvPack is not cleared first, so a
    /// second run appends to the existing lists. The lists stay unsorted here; CheckWeaponLv sorts
    /// them, and GetWeaponLv depends on that.
    /// </summary>
    public IEnumerator LoadWeaponRangeLvXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/weapon_range_lv",
            "RANGE_WEAPONS_LV/WEAPON",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        foreach (XmlNode xn in xnList)
        {
            int weaponID = 0;
            int.TryParse(xn["ID"].InnerText, out weaponID);

            if (0 >= weaponID)
                continue;

            if (false == this._weaponLvPack.ContainsKey(weaponID))
            {
                this._weaponLvPack.Add(weaponID, new List<WeaponLv>());
            }

            List<WeaponLv> weaponLvs = this._weaponLvPack[weaponID];

            WeaponLv weaponLv = new WeaponLv();

            // LV, ATTACK, UPGRADE_PRICE and PAYMENT_TYPE are read directly; an unparseable LV
            // becomes 0, which CheckWeaponLv then reports as out of sequence.
            int.TryParse(xn["LV"].InnerText, out weaponLv.lv);

            int.TryParse(xn["ATTACK"].InnerText, out weaponLv.atk);

            int upgradePrice = 0;
            int.TryParse(xn["UPGRADE_PRICE"].InnerText, out upgradePrice);
            weaponLv.upgradePrice.SetValue(upgradePrice);
            //Hack Check
            if (weaponLv.upgradePrice.GetValue() != upgradePrice)
            {

            }

            weaponLv.paymentType = GameEnumUtil.StringToEnum(xn["PAYMENT_TYPE"].InnerText);

            weaponLvs.Add(weaponLv);
        }

        foreach (KeyValuePair<int, List<WeaponLv>> kv in this._weaponLvPack)
        {
            kv.Value.TrimExcess();
        }
    }

    /// <summary>
    /// Sorts each weapon's rows by lv and checks they run 1, 2, ... n with no gap or repeat.
    /// Example: rows 2, 1, 3 sort to 1, 2, 3 and pass; rows 1, 3 fail at index 1, which expects 2.
    /// It returns at the first failing list, so lists enumerated after it are left in file order.
    /// </summary>
    private bool CheckWeaponLv()
    {
        foreach (KeyValuePair<int, List<WeaponLv>> kv in this._weaponLvPack)
        {
            //check sorted
            List<WeaponLv> weaponLvs = kv.Value;

            // Sorting happens here, not at load, so until CheckWeaponLv runs the lists are in file
            // order.
            weaponLvs.Sort(delegate(WeaponLv a, WeaponLv b)
            {
                if (a.lv < b.lv)
                    return -1;

                if (a.lv > b.lv)
                    return 1;

                return 0;
            });

            for (int index = 0; index < weaponLvs.Count; ++index)
            {
                // Position index must hold level index + 1, which is what the lv - 1 indexing in
                // GetWeaponLv assumes.
                if (index + 1 != weaponLvs[index].lv)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Fills melee data into items created as WeaponMeleeData by LoadItemBaseXML; other rows are
    /// skipped. The slot is fixed to eSlotMeleePrimary instead of read from the file, and every
    /// column is read directly, so each must exist.
    /// </summary>
    public IEnumerator LoadWeaponMeleeXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/weapon_melee",
            "MELEE_WEAPON/WEAPON",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        foreach (XmlNode xn in xnList)
        {
            int meleeWeaponID = 0;
            int.TryParse(xn["ID"].InnerText, out meleeWeaponID);

            if (0 >= meleeWeaponID)
                continue;

            WeaponMeleeData weaponMeleeData = this.GetItemDataByID<WeaponMeleeData>(meleeWeaponID);

            if (null == weaponMeleeData)
                continue;

            weaponMeleeData.prefabPath = xn["PREFAB_PATH"].InnerText;

            weaponMeleeData.st = GameEnums.eSlotMeleePrimary;

            int.TryParse(xn["ATTACK"].InnerText, out weaponMeleeData.atk);

            int.TryParse(xn["CRITICAL_RATE"].InnerText, out weaponMeleeData.crtRate);

            float.TryParse(xn["COOL_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.coolTime);

            float.TryParse(xn["MOVE_HOLD_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.moveHoldTime);

            float.TryParse(xn["RANGE_DELAY_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.rangeDelayTime);

            float.TryParse(xn["KNOCKBACK"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.knockBack);

            float.TryParse(xn["KNOCKBACK_RANGE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.knockBackRange);

            float.TryParse(xn["LIFE_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.lifeTime);

            float.TryParse(xn["DELAY_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.delayTime);

            float.TryParse(xn["RAGDOLL_FORCE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMeleeData.ragdollForce);
        }
    }

    /// <summary>
    /// Rebuilds _monsterPack. SKILL_TREE IDs are resolved to SkillData objects at once, so
    /// LoadSkillDataXML must have run; unknown or non-positive IDs are dropped without notice.
    /// DROP_ID and DROP_RATE are optional; all other columns must exist.
    /// </summary>
    public IEnumerator LoadMonstersBaseXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/monster_base",
            "MONSTERS/MONSTER",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._monsterPack.Clear();
        foreach (XmlNode xn in xnList)
        {
            ZombieProperty zombiePty = new ZombieProperty();

            int.TryParse(xn["ID"].InnerText, out zombiePty.id);

            zombiePty.zombieType = GameEnumUtil.StringToEnum(xn["MONSTER_TYPE"].InnerText);

            zombiePty.nameKey = xn["MONSTER_NAMEKEY"].InnerText;

            zombiePty.prefabPath = xn["PREFAB"].InnerText;

            zombiePty.skillTree.Clear();

            // Regex.Split on a comma only; spaces around an ID still parse because int.TryParse
            // allows leading and trailing white space.
            string[] strSkillIDs = System.Text.RegularExpressions.Regex.Split(xn["SKILL_TREE"].InnerText, ",");
            foreach (string strSkillID in strSkillIDs)
            {
                int skillID = 0;
                int.TryParse(strSkillID, out skillID);
                if (0 >= skillID)
                    continue;

                SkillData skillData = this.GetSkillByID(skillID);
                if (null == skillData)
                    continue;

                zombiePty.skillTree.Add(skillData);
            }
            zombiePty.skillTree.TrimExcess();

            float.TryParse(xn["VELOCITY"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out zombiePty.velocity);

            float.TryParse(xn["KNOCKBACK_RANGE_RTE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out zombiePty.kbRangeRte);

            float.TryParse(xn["KNOCKBACK_MELEE_RTE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out zombiePty.kbMeleeRte);

            if (xn["DROP_ID"] != null)
                int.TryParse(xn["DROP_ID"].InnerText, out zombiePty.dropID);

            if (xn["DROP_RATE"] != null)
                int.TryParse(xn["DROP_RATE"].InnerText, out zombiePty.dropRate);

            // A repeated ID makes Add throw and ends the coroutine.
            this._monsterPack.Add(zombiePty.id, zombiePty);
        }
    }

    /// <summary>
    /// Rebuilds _monsterHPTbl, keyed by MHP_ID, with one entry per child element whose name
    /// StringToEnum maps to a monster type. Children are read in document order, so MHP_ID must
    /// come first; otherwise mid is still 0 and the lookup of key 0 throws KeyNotFoundException.
    /// INFO nodes sharing an MHP_ID merge into one inner map, and a type repeated under one ID
    /// makes Add throw.
    /// </summary>
    public IEnumerator LoadMonsterHPXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(this, "Xml/monster_hp", "MONSTER_HP/INFO",
            delegate (XmlNodeList _thisXnList)
            {
                xnList = _thisXnList;
            }
        ));

        this._monsterHPTbl.Clear();
        foreach (XmlNode xn in xnList)
        {
            int mid = 0; //monster hp id
            foreach (XmlNode xnn in xn.ChildNodes)
            {
                if ("MHP_ID" == xnn.Name)
                {
                    int.TryParse(xnn.InnerText, out mid);
                    // A non-positive MHP_ID abandons the rest of this INFO node, including its HP
                    // values.
                    if (0 >= mid)
                    {
                        break;
                    }
                    if (false == this._monsterHPTbl.ContainsKey(mid))
                    {
                        this._monsterHPTbl.Add(mid, new Dictionary<GameEnums, int>());
                    }
                }
                else
                {
                    GameEnums monsterType = GameEnumUtil.StringToEnum(xnn.Name);
                    // Child elements other than MHP_ID whose names are not monster types are
                    // ignored.
                    if (GameEnums.eUnkown == monsterType)
                        continue;

                    int monsterHP = 0;
                    int.TryParse(xnn.InnerText, out monsterHP);

                    this._monsterHPTbl[mid].Add(monsterType, monsterHP);
                }
            }
        }
    }

    /// <summary>
    /// Adds one HeroProperty per HERO node, keyed by ID; every column is read directly and must
    /// exist, and _heroPack is not cleared first.
    /// </summary>
    public IEnumerator LoadCharacterBaseXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/character_base",
            "HEROES/HERO",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        foreach (XmlNode xn in xnList)
        {
            HeroProperty heroProperty = new HeroProperty();
            int.TryParse(xn["ID"].InnerText, out heroProperty.id);
            heroProperty.heroName = xn["NAME"].InnerText;
            heroProperty.prefabHero = xn["PREFAB_HERO"].InnerText;
            int.TryParse(xn["HP"].InnerText, out heroProperty.hp);
            float.TryParse(xn["VELOCITY_RUN"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out heroProperty.velRun);
            float.TryParse(xn["VELOCITY_JUMP"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out heroProperty.velJump);
            float.TryParse(xn["JUMP1_HEIGHT"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out heroProperty.jump1Height);
            float.TryParse(xn["JUMP2_HEIGHT"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out heroProperty.jump2Height);
            int.TryParse(xn["REVIVAL_HARD_CURRENCY"].InnerText, out heroProperty.revivalHardCurrency);
            int.TryParse(xn["REVIVAL_MAX_NUM"].InnerText, out heroProperty.revivalMaxNum);
            float.TryParse(xn["REVIVAL_EXPENSE_INCREASE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out heroProperty.revivalExpenseIncrease);

            this._heroPack.Add(heroProperty.id, heroProperty);
        }
    }

    /// <summary>
    /// Rebuilds _heroLvPack, raises maxHeroLv to the highest lv seen, then turns each level's
    /// EXP_REQUIREMENT into a running total.
    /// </summary>
    public IEnumerator LoadCharacterLvXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/character_lv",
            "HERO_LV/ITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._heroLvPack.Clear();
        foreach (XmlNode xn in xnList)
        {
            HeroLv heroLv = new HeroLv();

            int.TryParse(xn["LV"].InnerText, out heroLv.lv);

            int.TryParse(xn["STAMINA"].InnerText, out heroLv.stamina);

            int.TryParse(xn["HEALTH"].InnerText, out heroLv.health);

            int.TryParse(xn["CRI"].InnerText, out heroLv.critical);
            
            float.TryParse(xn["RELOAD_RATE"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out heroLv.reloadRate);

            int.TryParse(xn["MELEE_ATK"].InnerText, out heroLv.meleeAtk);

            int.TryParse(xn["LEVELUP_REWARD_BILL"].InnerText, out heroLv.levelUpRewardBill);

            long.TryParse(xn["EXP_REQUIREMENT"].InnerText, out heroLv.accExpReq);

            this._heroLvPack.Add(heroLv.lv, heroLv);

            // maxHeroLv is only raised, never lowered, so after a reload with fewer levels it
            // keeps the earlier maximum.
            if (this.maxHeroLv < heroLv.lv)
            {
                this.maxHeroLv = heroLv.lv;
            }
        }

        // Cumulative pass from level 1 to maxHeroLv: each present level adds the already
        // accumulated value of the previous present level. Example: requirements 100, 150, 200 for
        // levels 1 to 3 become 100, 250, 450. A missing level is skipped and the next present one
        // accumulates from the last found. The objects are new on every load, so totals are never
        // added twice.
        HeroLv prevHeroLv = null;
        for (int i = 1; this.maxHeroLv >= i; ++i)
        {
            HeroLv curHeroLv = null;
            if (this._heroLvPack.TryGetValue(i, out curHeroLv))
            {
                long accExpReq = (prevHeroLv != null) ? prevHeroLv.accExpReq : 0;
                curHeroLv.accExpReq += accExpReq;
                prevHeroLv = curHeroLv;
            }
        }
    }

    /// <summary>
    /// Rebuilds both skill maps from skill_data; every column is read directly, and a repeated ID
    /// makes Add throw.
    /// </summary>
    public IEnumerator LoadSkillDataXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/skill_data",
            "SKILL_LIST/SKILL",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        //clear
        this._skillPackByID.Clear();
        this._skillPackByHashKey.Clear();

        foreach (XmlNode xn in xnList)
        {
            SkillData skillData = new SkillData();
            int.TryParse(xn["ID"].InnerText, out skillData.skillID);
            // Trimmed before hashing so white space around the name in the XML does not change the
            // Animator hash used by GetSkillByHashKey.
            skillData.skillName = xn["NAME"].InnerText.Trim();

            //skillName param save as hashkey
            skillData.hashKey = Animator.StringToHash(skillData.skillName);

            int.TryParse(xn["ATK"].InnerText, out skillData.atk);

            float.TryParse(xn["COOL_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out skillData.maxCoolTime);

            float.TryParse(xn["MOVE_HOLD_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out skillData.maxMoveHoldTime);

            float.TryParse(xn["DELAY_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out skillData.delayTime);

            float.TryParse(xn["LIFE_TIME"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out skillData.lifeTime);

            // Cool time is raised to at least DELAY_TIME + LIFE_TIME. Example: COOL_TIME 1.0 with
            // DELAY_TIME 0.3 and LIFE_TIME 0.9 gives maxCoolTime 1.2.
            float minCoolTime = skillData.delayTime + skillData.lifeTime;
            if (skillData.maxCoolTime < minCoolTime)
            {
                skillData.maxCoolTime = minCoolTime;
            }

            float.TryParse(xn["KNOCKBACK"].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out skillData.knockBack);

            this._skillPackByID.Add(skillData.skillID, skillData);
        }

        // Built after every skill is loaded; two skills whose trimmed names are equal give the
        // same hash and make Add throw, as would any hash collision.
        foreach (KeyValuePair<int, SkillData> kv in this._skillPackByID)
        {
            this._skillPackByHashKey.Add(kv.Value.hashKey, kv.Value);
        }
    }

    /// <summary>
    /// Rebuilds _stagePack, then derives _stagePackByIndex and writes epIndex and stageIndex into
    /// every stage. linkStageTyPty comes from _stageTypePack, so LoadStageTypesXML must run first.
    /// RECOMMEND_WEAPON and RECOMMEND_LV go through GHelper.XmlInnerTextOrEmpty; all other columns
    /// are read directly.
    /// </summary>
    public IEnumerator LoadStageSettingXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/stage_setting",
            "STAGE_SETTING/STAGE",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._stagePack.Clear();

        foreach (XmlNode xn in xnList)
        {
            var stageProperty = new StageProperty();

            int.TryParse(xn["STAGE_ID"].InnerText, out stageProperty.stageID);

            int.TryParse(xn["EPISODE_ID"].InnerText, out stageProperty.epID);

            stageProperty.titleKey = xn["TITLE_KEY"].InnerText;

            stageProperty.storyKey = xn["STORY_KEY"].InnerText;

            // Stage Clear Type
            stageProperty.clearType = GameEnumUtil.StringToEnum(xn["CLEAR_TYPE"].InnerText);
            
            // CLEAR_ARGS stays as strings split on GCVs.SEP_COMMA_SPACE_DOT; how they are read
            // depends on clearType.
            stageProperty.clearArgs = xn["CLEAR_ARGS"].InnerText.Split(GCVs.SEP_COMMA_SPACE_DOT, StringSplitOptions.RemoveEmptyEntries);

            // Stage Clear Money
            int clearMoney = 0;
            int.TryParse(xn["CLEAR_MONEY"].InnerText, out clearMoney);
            stageProperty.clearMoney.SetValue(clearMoney);

            int clearEXP = 0;
            int.TryParse(xn["EXP_CLEAR"].InnerText, out clearEXP);
            stageProperty.clearEXP.SetValue(clearEXP);

            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["RECOMMEND_WEAPON"]), out stageProperty.recommendWeaponID);
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["RECOMMEND_LV"]), out stageProperty.recommendLv);

            int.TryParse(xn["ROBBER_SPAWN_RATE"].InnerText, out stageProperty.robberSpawnRate);
            int.TryParse(xn["ROBBER_CURRENCY_QTY"].InnerText, out stageProperty.robberCurrencyQty);

            // Only positive mission IDs are kept, in file order.
            string[] strMissionIDs = xn["MISSION_ID"].InnerText.Split(GCVs.SEP_COMMA_SPACE_DOT, StringSplitOptions.RemoveEmptyEntries);
            for (int orderID = 0; orderID < strMissionIDs.Length; ++orderID)
            {
                int missionID = 0;
                int.TryParse(strMissionIDs[orderID], out missionID);

                if (0 < missionID)
                {
                    stageProperty.missionIDs.Add(missionID);
                }
            }
            stageProperty.missionIDs.TrimExcess();

            int.TryParse(xn["MHP_ID"].InnerText, out stageProperty.monsterHPID);
            int.TryParse(xn["STAMINA_CONSUMPTION"].InnerText, out stageProperty.stamina);
            int.TryParse(xn["STAMINA_RETRY_CONSUMPTION"].InnerText, out stageProperty.staminaRetry);

            stageProperty.sceneName = xn["SCENE_NAME"].InnerText;

            stageProperty.prefabSpawner = xn["PREFAB_SPAWNER"].InnerText;

            stageProperty.bgmID = xn["BGM_ID"].InnerText;

            // Null when the stage's clear type has no entry in _stageTypePack.
            stageProperty.linkStageTyPty = this.GetStageTypeProperty(stageProperty.clearType);

            this._stagePack.Add(stageProperty.stageID, stageProperty);
        }

        // epIndex
        Dictionary<int, List<StageProperty>> stagePackByEp = new Dictionary<int, List<StageProperty>>();
        // Groups stages by epID; group creation follows the enumeration order of _stagePack.
        foreach (KeyValuePair<int, StageProperty> kv in this._stagePack)
        {
            if (false == stagePackByEp.ContainsKey(kv.Value.epID))
            {
                stagePackByEp.Add(kv.Value.epID, new List<StageProperty>());
            }

            List<StageProperty> stageList = stagePackByEp[kv.Value.epID];
            stageList.Add(kv.Value);
        }

        //만들어진 subList를 sort
        foreach (KeyValuePair<int, List<StageProperty>> kv in stagePackByEp)
        {
            // Sorts each episode's stages by stageID. Example: an episode with stages 103, 101,
            // 102 becomes [101, 102, 103], so stage 101 gets stageIndex 0.
            kv.Value.Sort(delegate(StageProperty a, StageProperty b)
            {
                if (a.stageID < b.stageID)
                    return -1;

                if (a.stageID > b.stageID)
                    return 1;

                return 0;
            });
        }

        // Episode lists are appended in the enumeration order of stagePackByEp and are not sorted
        // by epID, so epIndex is a position in this list and need not equal epID minus one.
        this._stagePackByIndex.Clear();
        foreach (KeyValuePair<int, List<StageProperty>> kv in stagePackByEp)
        {
            this._stagePackByIndex.Add(kv.Value);
        }
        stagePackByEp.Clear();

        // Writes the positions back so GetStageByIndex(s.epIndex, s.stageIndex) returns s for
        // every stage s.
        for (int epIndex = 0; epIndex < this._stagePackByIndex.Count; ++epIndex)
        {
            List<StageProperty> stageList = this._stagePackByIndex[epIndex];

            for (int stageIndex = 0; stageIndex < stageList.Count; ++stageIndex)
            {
                StageProperty stageProperty = stageList[stageIndex];

                stageProperty.epIndex = epIndex;
                stageProperty.stageIndex = stageIndex;
            }
        }

        this._stagePackByIndex.TrimExcess();
    }

    /// <summary>
    /// Rebuilds _stageTypePack keyed by clear type; two rows with the same TYPE make Add throw, and
    /// every column is read directly.
    /// </summary>
    public IEnumerator LoadStageTypesXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/stage_types",
            "STAGE_TYPES/ITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._stageTypePack.Clear();

        foreach (XmlNode xn in xnList)
        {
            var stageTypePty = new StageTypeProperty();

            stageTypePty.clearType = GameEnumUtil.StringToEnum(xn["TYPE"].InnerText);

            stageTypePty.typeName = xn["NK"].InnerText;

            stageTypePty.iconName = xn["ICON"].InnerText;

            stageTypePty.contentFormatKey = xn["CLEAR_CONTENT_KEY"].InnerText;

            stageTypePty.progressFormatKey = xn["CLEAR_PROGRESS_KEY"].InnerText;

            this._stageTypePack.Add(stageTypePty.clearType, stageTypePty);
        }
    }

    /// <summary>
    /// Rebuilds _popupPack keyed by the ID text from GHelper.XmlInnerTextOrEmpty; a repeated ID
    /// makes Add throw.
    /// </summary>
    public IEnumerator LoadPopupTableXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/popup",
            "POPUP_TABLE/ITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._popupPack.Clear();

        foreach (XmlNode xn in xnList)
        {
            var popupTableData = new PopupTableData();

            popupTableData.popupID = GHelper.XmlInnerTextOrEmpty(xn["ID"]);
            popupTableData.titleKey = GHelper.XmlInnerTextOrEmpty(xn["TITLE"]);
            popupTableData.contentKey = GHelper.XmlInnerTextOrEmpty(xn["CONTENT"]);
            popupTableData.btnOKKey = GHelper.XmlInnerTextOrEmpty(xn["BTN_OK"]);
            popupTableData.btnCloseKey = GHelper.XmlInnerTextOrEmpty(xn["BTN_CLOSE"]);
            popupTableData.btnConfirmKey = GHelper.XmlInnerTextOrEmpty(xn["BTN_CONFIRM"]);

            this._popupPack.Add(popupTableData.popupID, popupTableData);
        }
    }

    /// <summary>
    /// Rebuilds _achieverTable in file order, skipping rows with an empty ACHIEVER_ID; ARGS is kept
    /// as one unsplit string, unlike mission ARGS.
    /// </summary>
    public IEnumerator LoadAchievementXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/achievement",
            "ACHIEVEMENT_TABLE/ITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._achieverTable.Clear();

        foreach (XmlNode xn in xnList)
        {
            string achieverID = GHelper.XmlInnerTextOrEmpty(xn["ACHIEVER_ID"]);

            if (String.IsNullOrEmpty(achieverID))
                continue;

            var achieverItem = new AchieverItem();

            achieverItem.achieverID = achieverID;

            achieverItem.achieverType = GameEnumUtil.StringToEnum(GHelper.XmlInnerTextOrEmpty(xn["ACHIEVER_TYPE"]));

            achieverItem.args = GHelper.XmlInnerTextOrEmpty(xn["ARGS"]);

            this._achieverTable.Add(achieverItem);
        }

        this._achieverTable.TrimExcess();
    }

    /// <summary>
    /// Rebuilds _tutorTable in file order, skipping rows whose ID is not positive; JSON_ARGS is
    /// stored as text without parsing.
    /// </summary>
    public IEnumerator LoadTutorialsXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/tutorials",
            "TUTOR_TABLE/TUTOR",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._tutorTable.Clear();

        foreach (XmlNode xn in xnList)
        {
            int tutorID = 0;
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["ID"]), out tutorID);

            if (0 >= tutorID)
                continue;

            var tutorData = new TutorData();

            tutorData.tutorID = tutorID;

            tutorData.tutorType = GameEnumUtil.StringToEnum(GHelper.XmlInnerTextOrEmpty(xn["TYPE"]));

            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["STAGE_ID"]), out tutorData.stageID);

            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["PLAY_COUNT"]), out tutorData.playCount);

            tutorData.jsonArgs = GHelper.XmlInnerTextOrEmpty(xn["JSON_ARGS"]);

            this._tutorTable.Add(tutorData);
        }

        this._tutorTable.TrimExcess();
    }

    /// <summary>
    /// Refills list with exactly maxItemLv entries. For a reference type default(T) is null, so
    /// each slot gets a new T; for a value type the default value itself is stored.
    /// </summary>
    private void ResetDropItemTBs<T>(List<T> list) where T : new()
    {
        list.Clear();
        for (int i = 0; i < DataMgr.maxItemLv; ++i)
        {
            list.Add((null == default(T)) ? new T() : default(T));
        }
    }

    /// <summary>
    /// Replaces the list for itemType with count newly constructed T objects, so the level parsers
    /// can cast each slot to T and fill it in place; values loaded earlier for that type are
    /// discarded.
    /// </summary>
    private void ReadyItemLvPack<T>(GameEnums itemType, int count)
        where T : ItemLv, new()
    {
        if (this._itemLvPack.ContainsKey(itemType))
        {
            this._itemLvPack.Remove(itemType);
        }
        List<ItemLv> itemLvList = new List<ItemLv>();
        for (int i = 0; i < count; ++i)
        {
            T itemLv = new T();
            itemLvList.Add(itemLv);
        }
        this._itemLvPack.Add(itemType, itemLvList);
    }

    /// <summary>
    /// Fills the consumable item level tables. Each row holds one attribute across all levels: TYPE
    /// picks a parser, and columns LV1 to LV10 go to slots 0 to 9. Example: an HP_Small row with
    /// LV3 of 40 sets small to 40 on slot 2, which
    /// GetItemLvData&lt;ItemLvHealth&gt;(eAbilUseItemHealth, 3) returns.
    /// </summary>
    public IEnumerator LoadItemDropLvXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/item_drop_lv",
            "DROPITEM_LV/DROPITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this.ReadyItemLvPack<ItemLvHealth>(GameEnums.eAbilUseItemHealth, DataMgr.maxItemLv);
        this.ReadyItemLvPack<ItemLvDamageUp>(GameEnums.eAbilUseItemDamageUp, DataMgr.maxItemLv);
        this.ReadyItemLvPack<ItemLvMagazineRate>(GameEnums.eAbilUseItemMagazineRate, DataMgr.maxItemLv);


        // Maps the TYPE text to the parser for that attribute; because every slot exists
        // beforehand, rows may appear in any order. Each parser reads LV1 to LV10 directly, so a
        // row lacking any of them throws.
        Dictionary<string, Action<XmlNode>> dropItemParser = new Dictionary<string, Action<XmlNode>>();

        dropItemParser.Add("HP_UpPrice",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemHealth];

                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    // The as-cast yields the ItemLvHealth object ReadyItemLvPack created for this
                    // type.
                    ItemLvHealth itemLvHealth = itemTbl[i] as ItemLvHealth;
                    int upgradePrice = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out upgradePrice);
                    itemLvHealth.upgradePrice.SetValue(upgradePrice);
                    //Hack Check
                    if (itemLvHealth.upgradePrice.GetValue() != upgradePrice)
                    {

                    }
                }
            }
        );

        dropItemParser.Add("HP_Small",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemHealth];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvHealth itemLvHealth = itemTbl[i] as ItemLvHealth;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out itemLvHealth.small);
                }
            }
        );

        dropItemParser.Add("HP_Big",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemHealth];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvHealth itemLvHealth = itemTbl[i] as ItemLvHealth;
                    float.TryParse(xn["LV" + (i + 1)].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out itemLvHealth.largeRate);
                }
            }
        );

        dropItemParser.Add("Skull_UpPrice",
            delegate (XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemDamageUp];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvDamageUp itemLvDmgUp = itemTbl[i] as ItemLvDamageUp;
                    int upgradePrice = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out upgradePrice);
                    itemLvDmgUp.upgradePrice.SetValue(upgradePrice);
                    //Hack Check
                    if (itemLvDmgUp.upgradePrice.GetValue() != upgradePrice)
                    {

                    }
                }
            }
        );

        dropItemParser.Add("Skull_Attack",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemDamageUp];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvDamageUp itemLvDmgUp = itemTbl[i] as ItemLvDamageUp;
                    float.TryParse(xn["LV" + (i + 1)].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out itemLvDmgUp.atkRate);
                }
            }
        );

        dropItemParser.Add("Skull_Duration",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemDamageUp];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvDamageUp itemLvDmgUp = itemTbl[i] as ItemLvDamageUp;
                    float.TryParse(xn["LV" + (i + 1)].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out itemLvDmgUp.duration);
                }
            }
        );

        dropItemParser.Add("RateMag_UpPrice",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemMagazineRate];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvMagazineRate itemLvMagRate = itemTbl[i] as ItemLvMagazineRate;
                    int upgradePrice = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out upgradePrice);
                    itemLvMagRate.upgradePrice.SetValue(upgradePrice);
                    //Hack Check
                    if (itemLvMagRate.upgradePrice.GetValue() != upgradePrice)
                    {

                    }
                }
            }
        );

        dropItemParser.Add("RateMag_Rate",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemMagazineRate];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvMagazineRate itemLvMagRate = itemTbl[i] as ItemLvMagazineRate;
                    float.TryParse(xn["LV" + (i + 1)].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out itemLvMagRate.magRate);
                }
            }
        );


        foreach (XmlNode xn in xnList)
        {
            string strDropItemType = xn["TYPE"].InnerText;

            // Rows whose TYPE has no parser are ignored; a repeated TYPE overwrites the values of
            // the earlier row.
            if (false == dropItemParser.ContainsKey(strDropItemType))
                continue;

            dropItemParser[strDropItemType].Invoke(xn);
        }

        // Trims every list in _itemLvPack, including lists filled by other loaders.
        foreach (KeyValuePair<GameEnums, List<ItemLv>> kv in this._itemLvPack)
        {
            kv.Value.TrimExcess();
        }
    }

    /// <summary>
    /// Completes PromotionPack items created by LoadItemBaseXML and caches the accepted ones. A row
    /// is rejected when its ID is not positive, is not a PromotionPack, or its EXPOSURE_STAGE is
    /// not exactly two positive stage IDs; GRADE is already written into the object before that
    /// check. _cachedPromoPackList is not cleared, so a second run appends the packs again.
    /// </summary>
    public IEnumerator LoadItemPackageXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/item_package",
            "PACKAGE_TABLE/ITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        foreach (XmlNode xn in xnList)
        {
            int packageID = 0;
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["ID"]), out packageID);

            if (0 >= packageID)
                continue;

            PromotionPack promotionPack = this.GetItemDataByID<PromotionPack>(packageID);

            if (null == promotionPack)
                continue;

            short.TryParse(GHelper.XmlInnerTextOrEmpty(xn["GRADE"]), out promotionPack.grade);

            string strExposureStage = GHelper.XmlInnerTextOrEmpty(xn["EXPOSURE_STAGE"]);
            string[] stageIDs = strExposureStage.Split(GCVs.SEP_COMMA_SPACE_TAB, StringSplitOptions.RemoveEmptyEntries);
            if (2 != stageIDs.Length)
                continue;
            // Stage IDs that fail to parse become 0 and the next check rejects the row.
            int.TryParse(stageIDs[0], out promotionPack.minStageID);
            int.TryParse(stageIDs[1], out promotionPack.maxStageID);
            if (0 >= promotionPack.minStageID || 0 >= promotionPack.maxStageID)
                continue;
            // A reversed range is swapped: "30, 10" gives minStageID 10 and maxStageID 30.
            if (promotionPack.minStageID > promotionPack.maxStageID)
            {
                int tempStageID = promotionPack.maxStageID;
                promotionPack.maxStageID = promotionPack.minStageID;
                promotionPack.minStageID = tempStageID;
            }

            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["EXPOSURE_TIME"]), out promotionPack.exposureTime);
            int.TryParse(GHelper.XmlInnerTextOrEmpty(xn["EXPOSURE_PERIOD"]), out promotionPack.exposurePeriod);

            promotionPack.packages.Clear();
            // Up to ten ITEM_IDn and ITEM_QTYn pairs; the first pair with a non-positive ID or
            // quantity ends the list, so a gap at pair 3 drops pairs 4 to 10 as well.
            for (int order = 0; order < 10; ++order)
            {
                string IDKey = GHelper.TryStringFormat("ITEM_ID{0}", order + 1);
                string QtyKey = GHelper.TryStringFormat("ITEM_QTY{0}", order + 1);

                int itemID = 0;
                int.TryParse(GHelper.XmlInnerTextOrEmpty(xn[IDKey]), out itemID);
                if (0 >= itemID)
                    break;

                int itemQty = 0;
                int.TryParse(GHelper.XmlInnerTextOrEmpty(xn[QtyKey]), out itemQty);
                if (0 >= itemQty)
                    break;

                ItemIDQty package = new ItemIDQty();
                package.itemID = itemID;
                package.qty.SetValue(itemQty);

                promotionPack.packages.Add(package);
            }
            promotionPack.packages.TrimExcess();

            this._cachedPromoPackList.Add(promotionPack);
        }

        this._cachedPromoPackList.TrimExcess();
    }

    /// <summary>
    /// Same scheme as LoadItemDropLvXML for the boost items: three level tables are reset to
    /// maxItemLv new slots, and each row's TYPE picks a parser that copies LV1 to LV10 into one
    /// attribute of those slots. Rows with an unknown TYPE are skipped.
    /// </summary>
    public IEnumerator LoadItemBoostLvXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/item_boost_lv",
            "BOOST_ITEM_LV/BOOST_ITEM",
            delegate(XmlNodeList thisXnList) { xnList = thisXnList; }
        ));

        this.ReadyItemLvPack<ItemLvExHP>(GameEnums.eAbilUseItemExHealth, DataMgr.maxItemLv);
        this.ReadyItemLvPack<ItemLvExMagazine>(GameEnums.eAbilUseItemExMagzine, DataMgr.maxItemLv);
        this.ReadyItemLvPack<ItemLvGear>(GameEnums.eAbilUseItemExGrear, DataMgr.maxItemLv);

        // Price parsers set price and UpPrice parsers set upgradePrice, both through SetValue; the
        // remaining parsers write the level's effect value directly.
        Dictionary<string, Action<XmlNode>> boostItemParser = new Dictionary<string, Action<XmlNode>>();
        boostItemParser.Add("ExHP_Price",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExHealth];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvExHP itemLvExHP = itemTbl[i] as ItemLvExHP;
                    int price = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out price);
                    itemLvExHP.price.SetValue(price);
                    //Hack Check
                    if (itemLvExHP.price.GetValue() != price)
                    {

                    }
                }
            }
        );
        boostItemParser.Add("ExHP_UpPrice",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExHealth];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvExHP itemLvExHP = itemTbl[i] as ItemLvExHP;
                    int upgradePrice = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out upgradePrice);
                    itemLvExHP.upgradePrice.SetValue(upgradePrice);
                    //Hack Check
                    if (itemLvExHP.upgradePrice.GetValue() != upgradePrice)
                    {

                    }
                }
            }
        );
        boostItemParser.Add("ExHP_HP",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExHealth];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvExHP itemLvExHP = itemTbl[i] as ItemLvExHP;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out itemLvExHP.health);
                }
            }
        );
        boostItemParser.Add("ExMag_Price",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExMagzine];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvExMagazine itemLvExMag = itemTbl[i] as ItemLvExMagazine;
                    int price = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out price);
                    itemLvExMag.price.SetValue(price);
                    //Hack Check
                    if (itemLvExMag.price.GetValue() != price)
                    {

                    }
                }
            }
        );
        boostItemParser.Add("ExMag_UpPrice",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExMagzine];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvExMagazine itemLvExMag = itemTbl[i] as ItemLvExMagazine;
                    int upgradePrice = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out upgradePrice);
                    itemLvExMag.upgradePrice.SetValue(upgradePrice);
                    //Hack Check
                    if (itemLvExMag.upgradePrice.GetValue() != upgradePrice)
                    {

                    }
                }
            }
        );
        boostItemParser.Add("ExMag_Rate",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExMagzine];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvExMagazine itemLvExMag = itemTbl[i] as ItemLvExMagazine;
                    float.TryParse(xn["LV" + (i + 1)].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out itemLvExMag.rate);
                }
            }
        );
        boostItemParser.Add("Gear_Price",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExGrear];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvGear itemLvGear = itemTbl[i] as ItemLvGear;
                    int price = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out price);
                    itemLvGear.price.SetValue(price);
                    //Hack Check
                    if (itemLvGear.price.GetValue() != price)
                    {

                    }
                }
            }
        );
        boostItemParser.Add("Gear_UpPrice",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExGrear];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvGear itemLvGear = itemTbl[i] as ItemLvGear;
                    int upgradePrice = 0;
                    int.TryParse(xn["LV" + (i + 1)].InnerText, out upgradePrice);
                    itemLvGear.upgradePrice.SetValue(upgradePrice);
                    //Hack Check
                    if (itemLvGear.upgradePrice.GetValue() != upgradePrice)
                    {

                    }
                }
            }
        );
        boostItemParser.Add("Gear_DecRate",
            delegate(XmlNode xn)
            {
                List<ItemLv> itemTbl = this._itemLvPack[GameEnums.eAbilUseItemExGrear];
                for (int i = 0; i < DataMgr.maxItemLv; ++i)
                {
                    ItemLvGear itemLvGear = itemTbl[i] as ItemLvGear;
                    float.TryParse(xn["LV" + (i + 1)].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out itemLvGear.rate);
                }
            }
        );

        foreach (XmlNode xn in xnList)
        {
            string boostItemType = xn["TYPE"].InnerText;

            if (false == boostItemParser.ContainsKey(boostItemType))
                continue;

            boostItemParser[boostItemType].Invoke(xn);
        }

        foreach (KeyValuePair<GameEnums, List<ItemLv>> kv in this._itemLvPack)
        {
            kv.Value.TrimExcess();
        }
    }

    /// <summary>
    /// Rebuilds _langPack from the column named by thatCountryCode, so the code must match an
    /// element name in the lang XML exactly. Rows without that column or without a key are skipped,
    /// and the first row for a key wins. The two characters backslash and n in the text become a
    /// real line break.
    /// </summary>
    public IEnumerator LoadLangPackXML(string thatCountryCode)
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/lang",
            "LANG/ITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._langPack.Clear();
        foreach (XmlNode xn in xnList)
        {
            if (null == xn[thatCountryCode])
                continue;

            string key = GHelper.XmlInnerTextOrEmpty(xn["KEY"]).Trim();
            if (String.IsNullOrEmpty(key) || this._langPack.ContainsKey(key))
                continue;

            string word = GHelper.XmlInnerTextOrEmpty(xn[thatCountryCode]).Trim();
            this._langPack.Add(key, word.Replace("\\n", "\n"));
        }

        this._loadingTipPack.Clear();
        this._resultTipPack.Clear();
        // Collects keys, not texts: keys beginning with Tip_Loading go to loadingTipPack, keys
        // beginning with Tip_Result go to resultTipPack, and other Tip_ keys go to neither; order
        // follows the dictionary's enumeration.
        foreach (KeyValuePair<string, string> kv in this._langPack)
        {
            int findIndex = kv.Key.IndexOf("Tip_");

            if (0 != findIndex)
                continue;

            if (0 == kv.Key.IndexOf("Tip_Loading"))
            {
                this._loadingTipPack.Add(kv.Key);
            }
            else if (0 == kv.Key.IndexOf("Tip_Result"))
            {
                this._resultTipPack.Add(kv.Key);
            }
        }
        this._loadingTipPack.TrimExcess();
        this._resultTipPack.TrimExcess();
    }

    /// <summary>
    /// Rebuilds _itemPack, the base that most other item loaders enrich. PROPERTIES is split into
    /// GameEnums with unknown names dropped, every item starts in slot eInvSlotBegin, and a
    /// repeated ID makes Add throw.
    /// </summary>
    public IEnumerator LoadItemBaseXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/item_base",
            "GAME_ITEMS/ITEM",
            delegate (XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        this._itemPack.Clear();
        foreach (XmlNode xn in xnList)
        {
            string strRawProperties = GHelper.XmlInnerTextOrEmpty(xn["PROPERTIES"]);
            string[] strProperties = strRawProperties.Split(GCVs.SEP_COMMA_SPACE_TAB, StringSplitOptions.RemoveEmptyEntries);
            List<GameEnums> properties = new List<GameEnums>();
            for (int i = 0; i < strProperties.Length; ++i)
            {
                string strProperty = strProperties[i];
                GameEnums gameProperty = GameEnumUtil.StringToEnum(strProperty);
                if (gameProperty == GameEnums.eUnkown)
                    continue;
                properties.Add(gameProperty);
            }

            // Rows carrying eDataDummy are dropped before any object is made, so later loaders
            // find no item for their IDs and skip those rows.
            if (true == properties.Contains(GameEnums.eDataDummy))
                continue;

            ItemData itemData = null;

            // The first matching property range picks the subclass, checked as gun, throw, melee,
            // drop, promotion pack, else plain ItemData; gun and throw items both become
            // WeaponRangeData. This choice decides which later loader can reach the item through
            // GetItemDataByID<T>.
            if (ItemData.GetPropertyByRange(properties, GameEnums.eGunBegin, GameEnums.eGunEnd) != GameEnums.eUnkown)
            {
                itemData = new WeaponRangeData();
            }
            else if (ItemData.GetPropertyByRange(properties, GameEnums.eThrowBegin, GameEnums.eThrowEnd) != GameEnums.eUnkown)
            {
                itemData = new WeaponRangeData();
            }
            else if (ItemData.GetPropertyByRange(properties, GameEnums.eMeleeBegin, GameEnums.eMeleeEnd) != GameEnums.eUnkown)
            {
                itemData = new WeaponMeleeData();
            }
            else if (ItemData.GetPropertyByRange(properties, GameEnums.eDropBegin, GameEnums.eDropEnd) != GameEnums.eUnkown)
            {
                itemData = new DropItem();
            }
            else if (ItemData.HasProperty(properties, GameEnums.ePromotionPack))
            {
                itemData = new PromotionPack();
            }
            else
            {
                itemData = new ItemData();
            }

            // ID is read through InnerText directly, so every item row must have it; no
            // positive-ID filter is applied here.
            int.TryParse(xn["ID"].InnerText, out itemData.id);

            itemData.properties = properties;

            itemData.st = GameEnums.eInvSlotBegin;

            itemData.nk = GHelper.XmlInnerTextOrEmpty(xn["NAME_KEY"]);

            itemData.dk = GHelper.XmlInnerTextOrEmpty(xn["DESCRIPTION_KEY"]);

            itemData.sdk = GHelper.XmlInnerTextOrEmpty(xn["SIMPLE_DESCRIPTION_KEY"]);

            itemData.img = GHelper.XmlInnerTextOrEmpty(xn["IMG"]);

            this._itemPack.Add(itemData.id, itemData);
        }

        // Computed after the pack is rebuilt, because GetItemIDByProperty scans _itemPack.
        this.cachedStaminaULItemID = this.GetItemIDByProperty(GameEnums.eStaminaUL);
    }

    /// <summary>
    /// Sets prefabPath on items created as DropItem; rows for other IDs are ignored, and PREFAB
    /// must exist on each accepted row.
    /// </summary>
    public IEnumerator LoadItemDropBaseXML()
    {
        XmlNodeList xnList = null;
        yield return StartCoroutine(LoadXmlToNodeList(
            this,
            "Xml/item_drop_base",
            "DROP_ITEMS/ITEM",
            delegate(XmlNodeList thisXnList)
            {
                xnList = thisXnList;
            }
        ));

        foreach (XmlNode xn in xnList)
        {
            int itemID = 0;
            int.TryParse(xn["ID"].InnerText, out itemID);

            if (0 >= itemID)
                continue;

            DropItem dropItem = this.GetItemDataByID<DropItem>(itemID);

            if (null == dropItem)
                continue;

            dropItem.prefabPath = xn["PREFAB"].InnerText;
        }
    }

    /// <summary>
    /// Runs every loader in sequence, each waiting for the previous one. Order matters: conf first,
    /// then LoadLanguage so langCode is set for LoadLangPackXML; item base before drop base,
    /// package and weapon data, which only update existing items; skills before monsters; weapon
    /// levels before CheckWeaponLv; stage types before stage settings.
    /// </summary>
    public IEnumerator LoadXML()
    {
        yield return StartCoroutine(this.LoadConfXML());
        this.LoadLanguage();
        yield return StartCoroutine(this.LoadLangPackXML(this.langCode));

        yield return StartCoroutine(this.LoadMissionStageXML());
        yield return StartCoroutine(this.LoadMissionDailyXML());
        yield return StartCoroutine(this.LoadMissionAttendanceXML());

        yield return StartCoroutine(this.LoadItemBaseXML());
        yield return StartCoroutine(this.LoadItemDropBaseXML());
        yield return StartCoroutine(this.LoadItemDropLvXML());
        yield return StartCoroutine(this.LoadItemBoostLvXML());
        yield return StartCoroutine(this.LoadItemPackageXML());


        yield return StartCoroutine(this.LoadSkillDataXML());

        yield return StartCoroutine(this.LoadWeaponRangeBaseXML());
        yield return StartCoroutine(this.LoadWeaponRangeLvXML());
        yield return StartCoroutine(this.LoadWeaponMeleeXML());
        
        // Called for its sorting of the level lists; the returned bool is not examined here.
        this.CheckWeaponLv();

        yield return StartCoroutine(this.LoadMonstersBaseXML());
        yield return StartCoroutine(this.LoadMonsterHPXML());
        yield return StartCoroutine(this.LoadItemShopXML());

        yield return StartCoroutine(this.LoadStageTypesXML());
        yield return StartCoroutine(this.LoadStageSettingXML());

        yield return StartCoroutine(this.LoadCharacterBaseXML());
        yield return StartCoroutine(this.LoadCharacterLvXML());

        yield return StartCoroutine(this.LoadPopupTableXML());

        yield return StartCoroutine(this.LoadAchievementXML());

        yield return StartCoroutine(this.LoadTutorialsXML());
    }

    /// <summary>
    /// Returns null for an unknown hero ID.
    /// </summary>
    public HeroProperty GetHeroByID(int id)
    {
        if (this._heroPack.ContainsKey(id))
        {
            return this._heroPack[id];
        }
        return null;
    }

    /// <summary>
    /// accExpReq of the result is the cumulative total up to and including lv; null when that level
    /// is absent.
    /// </summary>
    public HeroLv GetHeroLv(long lv)
    {
        HeroLv heroLv = null;
        this._heroLvPack.TryGetValue(lv, out heroLv);
        return heroLv;
    }

    /// <summary>
    /// Calls action for each monster in the dictionary's enumeration order; adding or removing
    /// monsters during the callback would make the enumeration throw.
    /// </summary>
    public void ForEachZombiePack(Action<ZombieProperty> action)
    {
        foreach (KeyValuePair<int, ZombieProperty> kv in this._monsterPack)
        {
            action(kv.Value);
        }
    }

    public ZombieProperty GetZombiePropByID(int id)
    {
        if(this._monsterPack.ContainsKey(id))
        {
            return this._monsterPack[id];
        }
        return null;
    }

    /// <summary>
    /// Linear scan returning the first monster with this type in enumeration order; when several
    /// share a type, the result is not tied to ID order.
    /// </summary>
    public ZombieProperty GetZombiePropByType(GameEnums zombieType)
    {
        foreach (KeyValuePair<int, ZombieProperty> kv in this._monsterPack)
        {
            if (kv.Value.zombieType == zombieType)
            {
                return kv.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// A failed TryGetValue leaves stagePty null, so an unknown ID returns null.
    /// </summary>
    public StageProperty GetStagePropertyByID(int id)
    {
        StageProperty stagePty = null;

        if (this._stagePack.TryGetValue(id, out stagePty))
        {
            return stagePty;
        }

        return stagePty;
    }

    /// <summary>
    /// Used while loading stages to link each stage to its clear type; null for a type with no
    /// entry.
    /// </summary>
    private StageTypeProperty GetStageTypeProperty(GameEnums stageClearType)
    {
        StageTypeProperty stageTyPty = null;

        if (this._stageTypePack.TryGetValue(stageClearType, out stageTyPty))
        {
            return stageTyPty;
        }

        return null;
    }

    public int CountStage()
    {
        return this._stagePack.Count;
    }

    /// <summary>
    /// Finds the episode by the epID of each list's first stage, scanning in epIndex order. Returns
    /// the internal list itself, so changes by the caller alter the index; null when no episode
    /// matches.
    /// </summary>
    public List<StageProperty> GetStagesByEpisodeID(int episodeID)
    {
        List<StageProperty> ret = null;
        for (int orderID = 0; orderID < this._stagePackByIndex.Count; ++orderID)
        {
            List<StageProperty> stageSubList = this._stagePackByIndex[orderID];
            if (0 >= stageSubList.Count)
                continue;

            if (stageSubList[0].epID != episodeID)
                continue;

            ret = stageSubList;
            break;
        }

        return ret;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy.
    /// </summary>
    public Dictionary<int, StageProperty> GetStagePack()
    {
        return this._stagePack;
    }

    /// <summary>
    /// Both indexes are bounds-checked; out-of-range values give null instead of an exception.
    /// </summary>
    public StageProperty GetStageByIndex(int epIndex, int stageIndex)
    {
        if (0 > epIndex || this._stagePackByIndex.Count <= epIndex)
            return null;

        List<StageProperty> stageList = this._stagePackByIndex[epIndex];

        if (0 > stageIndex || stageList.Count <= stageIndex)
            return null;

        return stageList[stageIndex];
    }

    /// <summary>
    /// Returns 0 for an epIndex out of range, the same as for an empty episode.
    /// </summary>
    public int GetStageCountByEpIndex(int epIndex)
    {
        if (0 > epIndex || this._stagePackByIndex.Count <= epIndex)
            return 0;

        List<StageProperty> stageList = this._stagePackByIndex[epIndex];

        return stageList.Count;
    }

    public SkillData GetSkillByID(int id)
    {
        if (this._skillPackByID.ContainsKey(id))
        {
            return this._skillPackByID[id];
        }
        return null;
    }

    /// <summary>
    /// Meant for Animator state hashes; it matches because hashKey was computed with
    /// Animator.StringToHash of the skill name.
    /// </summary>
    public SkillData GetSkillByHashKey(int hashKey)
    {
        if (this._skillPackByHashKey.ContainsKey(hashKey))
        {
            return this._skillPackByHashKey[hashKey];
        }
        return null;
    }

    //for debug item bank in PlayerData
    public void ForEachItemPack(Action<ItemData> action)
    {
        // Enumerates in dictionary order; the action must not add or remove items while this runs.
        foreach (KeyValuePair<int, ItemData> kv in this._itemPack)
        {
            action(kv.Value);
        }
    }

    /// <summary>
    /// Returns null both for an unknown ID and when the stored item is not a T, because of the
    /// as-cast. Example: GetItemDataByID&lt;WeaponMeleeData&gt; on a gun ID returns null, while
    /// GetItemDataByID&lt;ItemData&gt; returns the object.
    /// </summary>
    public T GetItemDataByID<T>(int id) where T : ItemData
    {
        ItemData itemData = null;
        if (this._itemPack.TryGetValue(id, out itemData))
        {
            return itemData as T;
        }
        return null;
    }

    /// <summary>
    /// Returns the ID of the first item with pty in enumeration order, or -1 when none has it.
    /// </summary>
    public int GetItemIDByProperty(GameEnums pty)
    {
        foreach (KeyValuePair<int, ItemData> kv in this._itemPack)
        {
            if (kv.Value.HasProperty(pty))
            {
                return kv.Key;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns a new list of every matching item ID, empty when none match.
    /// </summary>
    public List<int> GetItemDataByProperty(GameEnums pty)
    {
        var ret = new List<int>();
        foreach (KeyValuePair<int, ItemData> kv in this._itemPack)
        {
            if (false == kv.Value.HasProperty(pty))
                continue;

            ret.Add(kv.Key);
        }
        return ret;
    }

    /// <summary>
    /// Returns a new list of the item objects whose properties fall in the begin to end range, as
    /// judged by HasPropertyByRange.
    /// </summary>
    public List<ItemData> GetItemDataWithPropertyByRange(GameEnums begin, GameEnums end)
    {
        var ret = new List<ItemData>();
        foreach (KeyValuePair<int, ItemData> kv in _itemPack)
        {
            if (false == kv.Value.HasPropertyByRange(begin, end))
                continue;

            ret.Add(kv.Value);
        }
        return ret;
    }

    /// <summary>
    /// itemLv is 1-based and must be 1 to maxItemLv; level 3 reads index 2. Returns null for a
    /// level out of range, an unknown key, a table shorter than itemLv, or a slot that is not a T.
    /// </summary>
    public T GetItemLvData<T>(GameEnums key, int itemLv) where T : ItemLv
    {
        if (0 < itemLv && itemLv <= DataMgr.maxItemLv)
        {
            if (this._itemLvPack.ContainsKey(key))
            {
                List<ItemLv> itemTbl = this._itemLvPack[key];

                if (itemTbl.Count >= itemLv)
                {
                    return itemTbl[itemLv - 1] as T;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Falls back to the key itself when no text exists, so an untranslated key is shown as is
    /// instead of an empty string.
    /// </summary>
    public string GetLang(string key)
    {
        string ret = string.Empty;
        if (this._langPack.TryGetValue(key, out ret))
        {
            return ret;
        }

        return key;
    }

    /// <summary>
    /// Same lookup and fallback as GetLang.
    /// </summary>
    public string GetLangWithOutLog(string key)
    {
        string ret = string.Empty;
        if (this._langPack.TryGetValue(key, out ret))
        {
            return ret;
        }
        return key;
    }

    /// <summary>
    /// Returns null for a mission ID not loaded from mission_stage.
    /// </summary>
    public MissionData GetMissionData(int missionID)
    {
        if (this._missionStagePack.ContainsKey(missionID))
            return this._missionStagePack[missionID];


        return null;
    }

    /// <summary>
    /// Returns the row for a 1-based level: lv 5 reads index 4. Null when lv is not positive, the
    /// weapon is not in the item pack, it has no level rows, or lv exceeds the row count. The right
    /// row comes back only if CheckWeaponLv has sorted the list.
    /// </summary>
    public WeaponLv GetWeaponLv(int weaponID, int lv)
    {
        if (0 >= lv)
            return null;

        ItemData itemData = this.GetItemDataByID<ItemData>(weaponID);
        if (null == itemData)
            return null;

        //게임 룰상 이런일 없으나. 방어적 코딩.
        if (lv > this.GetWeaponMaxLv(weaponID))
            return null;

        List<WeaponLv> weaponLvList = null;

        if (false == this._weaponLvPack.TryGetValue(weaponID, out weaponLvList))
            return null;

        if (lv > weaponLvList.Count)
            return null;

        return weaponLvList[lv - 1];
    }

    /// <summary>
    /// Counts rows instead of reading the highest lv; rows 1, 2 and 4 would report 3.
    /// </summary>
    public int GetWeaponMaxLv(int weaponID)
    {
        if (this._weaponLvPack.ContainsKey(weaponID))
        {
            return this._weaponLvPack[weaponID].Count;
        }
        return 0;
    }

    /// <summary>
    /// Returns null for a popup ID not in the popup table.
    /// </summary>
    public PopupTableData GetPopupTableData(string popupID)
    {
        PopupTableData popupTableData = null;

        if (this._popupPack.TryGetValue(popupID, out popupTableData))
        {
            return popupTableData;
        }

        return null;
    }

    /// <summary>
    /// Turns a logical path into an asset path: for "Xml/config" the part after the last slash
    /// gives "config.xml", that name goes through CRC32B.ChecksumToUint32, and the number is placed
    /// under "Encrypt/". The asset is loaded asynchronously from Resources, its bytes pass through
    /// AES256.Decrypt, and the nodes matching the XPath selectNodeName are handed to call. If the
    /// asset is not found, call is never invoked and the caller's node list stays null.
    /// </summary>
    public static IEnumerator LoadXmlToNodeList(MonoBehaviour mono, string resourcePath, string selectNodeName, Action<XmlNodeList> call)
    {
        int subIndex = resourcePath.LastIndexOf("/");
        string xmlFileName = GHelper.TryStringFormat("{0}.xml", resourcePath.Substring(subIndex + 1));
        uint fileNameHash = CRC32B.ChecksumToUint32(xmlFileName);
        string newResourcePath = GHelper.TryStringFormat("Encrypt/{0}", fileNameHash);

        ResourceRequest routine = Resources.LoadAsync<TextAsset>(newResourcePath);

        yield return routine;

        if (null == routine)
            yield break;

        while (false == routine.isDone)
        {
            yield return null;
        }

        if (null == routine.asset)
            yield break;

        TextAsset textAsset = routine.asset as TextAsset;

        // Only the buffer returned by AES256.Decrypt is parsed; the raw asset bytes are not read
        // as XML.
        byte[] xmlFileBuff = AES256.Decrypt(textAsset.bytes);

        XmlDocument xml = new XmlDocument();
        // With no resolver the document does not fetch external DTDs or entities while loading.
        xml.XmlResolver = null;

        // The stream is read-only and disposed after the callback; the node list stays usable
        // because Load has already read everything into the XmlDocument.
        using (MemoryStream ms = new MemoryStream(xmlFileBuff, false))
        {
            xml.Load(ms);

            // The callback runs before this coroutine yields again, so the caller's variable is
            // set by the time its yield return resumes.
            call(xml.SelectNodes(selectNodeName));
        }
        yield return null;
    }

    /// <summary>
    /// First product in file order with this item ID; nothing stops several shop rows from selling
    /// the same item.
    /// </summary>
    public ProductItem FindProductItemByItemID(int itemID)
    {
        for (int iter = 0; iter < this._products.Count; ++iter)
        {
            if (itemID == this._products[iter].itemID)
            {
                return this._products[iter];
            }
        }
        return null;
    }

    /// <summary>
    /// String.Equals here is ordinal and case-sensitive; products without skuData or with an empty
    /// SKU never match.
    /// </summary>
    public ProductItem FindProductItemBySKU(string sku)
    {
        for (int iter = 0; iter < this._products.Count; ++iter)
        {
            ProductItem productItem = this._products[iter];
            if (null == productItem.skuData)
                continue;

            if (String.IsNullOrEmpty(productItem.skuData.sku))
                continue;

            if (false == String.Equals(productItem.skuData.sku, sku))
                continue;

            return productItem;
        }
        return null;
    }

    /// <summary>
    /// Linear scan in file order; null when no product has this shop ID.
    /// </summary>
    public ProductItem FindProductItemByShopID(int shopID)
    {
        for (int iter = 0; iter < this._products.Count; ++iter)
        {
            if (shopID == this._products[iter].shopID)
            {
                return this._products[iter];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the property found in the gun range, then the melee range, then the throw range, or
    /// eUnkown for null or when none is found. It checks melee before throw, the reverse of the
    /// order LoadItemBaseXML uses to choose the subclass.
    /// </summary>
    public GameEnums GetWeaponType(ItemData itemData)
    {
        GameEnums ret = GameEnums.eUnkown;
        if (null == itemData)
            return ret;

        //총
        ret = itemData.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd);
        if (GameEnums.eUnkown != ret)
            return ret;

        //근접 무기
        ret = itemData.GetPropertyByRange(GameEnums.eMeleeBegin, GameEnums.eMeleeEnd);
        if (GameEnums.eUnkown != ret)
            return ret;

        //투척 무기
        ret = itemData.GetPropertyByRange(GameEnums.eThrowBegin, GameEnums.eThrowEnd);
        if (GameEnums.eUnkown != ret)
            return ret;

        return ret;
    }

    /// <summary>
    /// Ignores a null callback; visits packs in the order LoadItemPackageXML cached them, including
    /// repeats if that loader ran more than once.
    /// </summary>
    public void ForeachPromotionPack(Action<PromotionPack> callback)
    {
        if (null == callback)
            return;

        for (int i = 0; i < this._cachedPromoPackList.Count; ++i)
        {
            callback(this._cachedPromoPackList[i]);
        }
    }
}
