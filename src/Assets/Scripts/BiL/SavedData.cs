/*
 * Holds the player's saved profile in memory and mirrors it into SecurityPlayerPrefs, one key per
 * field. FromJson or FromDictionary rebuilds every field from a key/value map and fills defaults
 * for a fresh profile: default stages, base weapons and zeroed achievements. LocalToDictionary and
 * LocalToJson read the stored keys back into such a map, and SaveToLocal writes the whole
 * in-memory state. Nearly every mutator updates its field and then writes that key at once,
 * usually followed by SecurityPlayerPrefs.Save, so storage tracks memory between full saves.
 * Stamina, level and currency changes are reported through the events, and caps, item data and
 * stage data come from GameMgr.Instance.dataMgr.
 */
using System;
using System.Collections.Generic;

public class SavedData
{
	#region #EventHandler
	/// <summary>
	/// Each event starts with an empty handler, so the On... methods can raise it with no
	/// subscriber. The stamina event passes the current value and the cap; the currency events pass
	/// the new total and the signed change.
	/// </summary>
	public event Action<long, long> onChangedStamina  = delegate { };
	public event Action<string> onExpirationItem = delegate { };
	public event Action<long, long> onChangedSoftCurrency = delegate { };
	public event Action<long, long> onChangedHardCurrency = delegate { };
	#endregion

	#region #Properties
	//var
	private string _cloudOwnerID = string.Empty;
	private string _userID;
	private string _sessionID;
	private long _lastSyncTime;
	private int _heroID;
	/// <summary>
	/// Level, experience, currencies and stamina sit in SecurityLong and SecurityInt wrappers and
	/// are read and written only through GetValue and SetValue.
	/// </summary>
	private SecurityLong _heroLv = new SecurityLong();
	private SecurityLong _heroEXP = new SecurityLong();
	private SecurityLong _softCurrency = new SecurityLong();
	private SecurityLong _hardCurrency = new SecurityLong();
	private SecurityInt _stamina = new SecurityInt();
	private SecurityInt _staminaEx = new SecurityInt();
	/// <summary>
	/// Stamina timestamp. TryConsumeStamina sets it when stamina drops from full, and ChargeStamina
	/// sets it when given a positive time.
	/// </summary>
	private long _staminaUpdatedTime;
	/// <summary>
	/// Promo charges left, and the time the current promo charge period is counted from. Both are
	/// kept by UpdateStaminaPromoVariation and ConsumeStaminaPromo.
	/// </summary>
	private int _staminaPromoRemainAmt;
	private long _staminaPromoUpdatedTime;
	private int _currentStageID;
	/// <summary>
	/// Value of realtimeSinceStartup at the last SavePlayedTime call. It starts at 0, so the first
	/// call counts all time since start-up.
	/// </summary>
	private long _cachedAppRunningTime;
	private long _playedTime;
	private int _rateItDeniedCount;
	/// <summary>
	/// Bit set tested by HasSavedStatus and stored under SavedFlags. defaultFlags is used when
	/// nothing is stored.
	/// </summary>
	private int _savedFlags;
	/// <summary>
	/// Bit set for TempStatus, stored under its own key outside the save map and loaded by
	/// LoadTemp.
	/// </summary>
	private int _tempStatus;
	private int defaultFlags = 7;
	private List<InvItem> _invs = new List<InvItem>();
	/// <summary>
	/// Level per ability-use item type, read and raised through GetLvAtAbilUseItem and
	/// SetLvAtAbilUseItem.
	/// </summary>
	private Dictionary<GameEnums, int> _passiveLvs = new Dictionary<GameEnums, int>();
	/// <summary>
	/// Success and failure counters per stage ID. An entry comes from the defaults or from
	/// AddStageACL, and the keys also feed cachedHighStageID.
	/// </summary>
	private Dictionary<int, StageACL> _stageACL = new Dictionary<int, StageACL>();
	/// <summary>
	/// Maps each equipment slot to the serial key of the item equipped there.
	/// </summary>
	private Dictionary<GameEnums, string> _eqs = new Dictionary<GameEnums, string>();
	private Dictionary<int, CompleteMission> _cms = new Dictionary<int, CompleteMission>();
	private Dictionary<string, AchieverData> _achievers = new Dictionary<string, AchieverData>();
	/// <summary>
	/// Maps each tutorial ID to how many times TryTutorial was called for it.
	/// </summary>
	private Dictionary<int, int> _clearTutorials = new Dictionary<int, int>();

	public string cloudOwnerID { get { return _cloudOwnerID; } }
	public string userID { get { return _userID; } }
	public string sessionID { get { return _sessionID; } }
	public long lastSyncTime { get { return _lastSyncTime; } }
	public int heroID { get { return _heroID; } }
	public long heroLv { get { return _heroLv.GetValue(); } }
	public long heroEXP { get { return _heroEXP.GetValue(); } }
	public int stamina { get { return _stamina.GetValue(); } }
	public int staminaEx { get { return _staminaEx.GetValue(); } }
	public long staminaUpdatedTime { get { return _staminaUpdatedTime; } }
	public int staminaPromoRemainAmt { get { return _staminaPromoRemainAmt; } }
	public long staminaPromoUpdatedTime { get { return _staminaPromoUpdatedTime; } }
	public int currentStageID { get { return _currentStageID; } }
	/// <summary>
	/// Highest stage key in _stageACL, or -1 when that map is empty. FromDictionary recomputes it
	/// and AddStageACL only raises it.
	/// </summary>
	public int cachedHighStageID { get; private set; }
	public long softCurrency { get { return _softCurrency.GetValue(); } }
	public long hardCurrency { get { return _hardCurrency.GetValue(); } }
	public long playedTime { get { return _playedTime; } }
	public int rateItDeniedCount { get { return _rateItDeniedCount; } }
	public long dailyMissionTimeSection { get { return _dailyMissionTimeSection; } }
	#endregion

	public IList<InvItem> invs
	{
		get
		{
			// Read-only wrapper over the live list. It shows later additions and removals but
			// cannot change the list, though the InvItem objects it yields are the stored ones.
			return _invs.AsReadOnly();
		}
	}

	public SavedResolution resolution
	{
		get
		{
			// Returns the stored object itself, so changes made by SetResolution are seen by
			// anyone holding it.
			return _savedResolution;
		}
	}

	public void OnChangedStamina()
	{
		if (null != onChangedStamina)
		{
			// The cap is the stamina of the current hero level plus the extension. For example, 30
			// plus an extension of 5 sends a cap of 35 alongside the current stamina.
			HeroLv heroLv = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(this.heroLv);
			int stamina = heroLv.stamina + staminaEx;
			onChangedStamina(this.stamina, stamina);
		}
	}

	public void OnExpirationItem(string serialKey)
	{
		if (null != onExpirationItem)
		{
			onExpirationItem(serialKey);
		}
	}

	public void OnChangedSoftCurrency(long changedValue = 0L)
	{
		if (null != onChangedSoftCurrency)
		{
			// SetSoftCurrency works out the signed change before it stores the new total.
			onChangedSoftCurrency(this.softCurrency, changedValue);
		}
	}

	public void OnChangedHardCurrency(long changedValue = 0L)
	{
		if (null != onChangedHardCurrency)
		{
			onChangedHardCurrency(this.hardCurrency, changedValue);
		}
	}

	#region #ISaveload
	/// <summary>
	/// Builds a save map from what is in local storage, not from the in-memory fields. Each missing
	/// key gets the default a fresh profile would use, and missing UserID and SessionID get newly
	/// generated serial keys. Collections come back as their stored JSON strings, which
	/// FromDictionary parses.
	/// </summary>
	public Dictionary<string, object> LocalToDictionary()
    {
        Dictionary<string, object> dicSaveData = new Dictionary<string, object>();
		dicSaveData.Add( "GameVer", SecurityPlayerPrefs.GetString("GameVer", string.Empty) );
		dicSaveData.Add("CloudOwnerID", SecurityPlayerPrefs.GetString("CloudOwnerID", string.Empty));
		dicSaveData.Add("LastSyncTime", SecurityPlayerPrefs.GetLong("LastSyncTime", 0L));
        dicSaveData.Add("UserID", SecurityPlayerPrefs.GetString("UserID", GHelper.GetUniqueSerialKey()));
		dicSaveData.Add("SessionID", SecurityPlayerPrefs.GetString("SessionID", GHelper.GetUniqueSerialKey()));
		dicSaveData.Add("HeroID", SecurityPlayerPrefs.GetInt("HeroID", 1));
		dicSaveData.Add("HeroLV", SecurityPlayerPrefs.GetLong("HeroLV", 1L));
		dicSaveData.Add("HeroEXP", SecurityPlayerPrefs.GetLong("HeroEXP", 0L));
		dicSaveData.Add("Stamina", SecurityPlayerPrefs.GetInt("Stamina", 0));
		dicSaveData.Add("StaminaExtension", SecurityPlayerPrefs.GetInt("StaminaExtension", 0));
		dicSaveData.Add("StaminaUpdatedTime", SecurityPlayerPrefs.GetLong("StaminaUpdatedTime", 0L));
		dicSaveData.Add("StaminaPromoRemainAmt", SecurityPlayerPrefs.GetInt("StaminaPromoRemainAmt", 0));
		dicSaveData.Add("StaminaPromoUpdatedTime", SecurityPlayerPrefs.GetLong("StaminaPromoUpdatedTime", 0L));
		dicSaveData.Add("CurrentStageID", SecurityPlayerPrefs.GetInt("CurrentStageID", 0));
		dicSaveData.Add("PassiveSkillLVs", SecurityPlayerPrefs.GetString("PassiveSkillLVs", string.Empty));
		dicSaveData.Add("StageACL", SecurityPlayerPrefs.GetString("StageACL", string.Empty));
		dicSaveData.Add("SoftCurrency", SecurityPlayerPrefs.GetLong("SoftCurrency", 0L));
		dicSaveData.Add("HardCurrency", SecurityPlayerPrefs.GetLong("HardCurrency", 0L));
		dicSaveData.Add("InvenItems", SecurityPlayerPrefs.GetString("InvenItems", string.Empty));
		dicSaveData.Add("EquipmentSlot", SecurityPlayerPrefs.GetString("EquipmentSlot", string.Empty));
		dicSaveData.Add("SavedFlags", SecurityPlayerPrefs.GetInt("SavedFlags", defaultFlags));
		dicSaveData.Add("CompletionMissions", SecurityPlayerPrefs.GetString("CompletionMissions", string.Empty));
		dicSaveData.Add("Achievement", SecurityPlayerPrefs.GetString("Achievement", string.Empty));
		dicSaveData.Add("RateItDeniedCount", SecurityPlayerPrefs.GetInt("RateItDeniedCount", 0));
		dicSaveData.Add("PlayedTime", SecurityPlayerPrefs.GetLong("PlayedTime", 0L));
		dicSaveData.Add("ClearTutorials", SecurityPlayerPrefs.GetString("ClearTutorials", string.Empty));
		dicSaveData.Add("SavedDailyMissions", SecurityPlayerPrefs.GetString("SavedDailyMissions", string.Empty));
		dicSaveData.Add("DailyMissionTimeSection", SecurityPlayerPrefs.GetLong("DailyMissionTimeSection", 0L));
		dicSaveData.Add("AttendanceMission", SecurityPlayerPrefs.GetString("AttendanceMission", string.Empty));
		dicSaveData.Add("PromotionData", SecurityPlayerPrefs.GetString("PromotionData", string.Empty));
		return dicSaveData;
	}

	public string LocalToJson()
	{
		// Serializes the locally stored map; FromJson reads this format back.
		return fastJSON.JSON.ToJSON(LocalToDictionary());
	}

	/// <summary>
	/// Writes every in-memory field to its key and flushes once at the end. CloudOwnerID,
	/// LastSyncTime and GameVer are not written here; their own setters and FromDictionary store
	/// them.
	/// </summary>
	public void SaveToLocal()
	{
		SecurityPlayerPrefs.SetString("UserID", this.userID);
		SecurityPlayerPrefs.SetString("SessionID", this.sessionID);
		SecurityPlayerPrefs.SetInt("HeroID", this.heroID);
		SecurityPlayerPrefs.SetLong("HeroLV", this.heroLv);
		SecurityPlayerPrefs.SetLong("HeroEXP", this.heroEXP);
		SecurityPlayerPrefs.SetInt("Stamina", this.stamina);
		SecurityPlayerPrefs.SetInt("StaminaExtension", this.staminaEx);
		SecurityPlayerPrefs.SetLong("StaminaUpdatedTime", this.staminaUpdatedTime);
		SecurityPlayerPrefs.SetInt("StaminaPromoRemainAmt", this.staminaPromoRemainAmt);
		SecurityPlayerPrefs.SetLong("StaminaPromoUpdatedTime", this.staminaPromoUpdatedTime);
		SecurityPlayerPrefs.SetInt("CurrentStageID", this.currentStageID);

		// Collections are stored as JSON strings. An empty serialization result leaves the
		// previously stored value in place.
		string passiveSkillLVs = fastJSON.JSON.ToJSON(_passiveLvs);
		if (!string.IsNullOrEmpty(passiveSkillLVs))
		{
			SecurityPlayerPrefs.SetString("PassiveSkillLVs", passiveSkillLVs);
		}

		string stageACL = fastJSON.JSON.ToJSON(_stageACL);
		if (!string.IsNullOrEmpty(stageACL))
		{
			SecurityPlayerPrefs.SetString("StageACL", stageACL);
		}

		SecurityPlayerPrefs.SetLong("SoftCurrency", this.softCurrency);
		SecurityPlayerPrefs.SetLong("HardCurrency", this.hardCurrency);
		string invenItems = fastJSON.JSON.ToJSON(_invs);
		if (!string.IsNullOrEmpty(invenItems))
		{
			SecurityPlayerPrefs.SetString("InvenItems", invenItems);
		}

		string equipmentSlots = fastJSON.JSON.ToJSON(_eqs);
		if (!string.IsNullOrEmpty(equipmentSlots))
		{
			SecurityPlayerPrefs.SetString("EquipmentSlot", equipmentSlots);
		}

		SecurityPlayerPrefs.SetInt("SavedFlags", _savedFlags);

		string cachedCompletionMissions = fastJSON.JSON.ToJSON(_cms);
		if (!string.IsNullOrEmpty(cachedCompletionMissions))
		{
			SecurityPlayerPrefs.SetString("CompletionMissions", cachedCompletionMissions);
		}

		string savedDailyMissions = fastJSON.JSON.ToJSON(_sdmList);
		if (!string.IsNullOrEmpty(savedDailyMissions))
		{
			SecurityPlayerPrefs.SetString("SavedDailyMissions", savedDailyMissions);
		}

		SecurityPlayerPrefs.SetLong("DailyMissionTimeSection", this._dailyMissionTimeSection);

		// Attendance and promotion data are optional. When the field is null, the stored key keeps
		// whatever it held.
		if (null != this._savedAttendanceMission)
		{
			string savedAttendanceMission = fastJSON.JSON.ToJSON(_savedAttendanceMission);
			if (!string.IsNullOrEmpty(savedAttendanceMission))
			{
				SecurityPlayerPrefs.SetString("AttendanceMission", savedAttendanceMission);
			}
		}

		if (null != this._savedPromotionData)
		{
			string savedPromotionData = fastJSON.JSON.ToJSON(_savedPromotionData);
			if (!string.IsNullOrEmpty(savedPromotionData))
			{
				SecurityPlayerPrefs.SetString("PromotionData", savedPromotionData);
			}
		}
		
		string achievers = fastJSON.JSON.ToJSON(_achievers);
		if (!string.IsNullOrEmpty(achievers))
		{
			SecurityPlayerPrefs.SetString("Achievement", achievers);
		}

		string cachedClearTutorials = fastJSON.JSON.ToJSON(_clearTutorials);
		if (!string.IsNullOrEmpty(cachedClearTutorials))
		{
			SecurityPlayerPrefs.SetString("ClearTutorials", cachedClearTutorials);
		}

		SecurityPlayerPrefs.SetInt("RateItDeniedCount", this.rateItDeniedCount);
		SecurityPlayerPrefs.SetLong("PlayedTime", this.playedTime);

        SecurityPlayerPrefs.Save();
	}

    /// <summary>
    /// Replaces the in-memory state from a save map, using a per-key default when a key is missing.
    /// Order matters: inventory is filled before equipment because the default equipment path looks
    /// items up by ID. The AddItem calls made while loading already write InvenItems to storage.
    /// </summary>
    public void FromDictionary(Dictionary<string, object> dic)
    {
		GHelper.DicToObject<string>(dic, "CloudOwnerID", string.Empty, out _cloudOwnerID);
		GHelper.DicToObject<string>(dic, "UserID", string.Empty, out _userID);
		// A missing SessionID yields a new serial key. FromJson always supplies one, taken from
		// local storage.
		GHelper.DicToObject<string>(dic, "SessionID", GHelper.GetUniqueSerialKey(), out _sessionID);
		GHelper.DicToObject<long>(dic, "LastSyncTime", 0L, out _lastSyncTime);
		int staminaValue = 0;
		GHelper.DicToObject<int>(dic, "Stamina", 0, out staminaValue);
		_stamina.SetValue(staminaValue);
		int staminaEx = 0;
		GHelper.DicToObject<int>(dic, "StaminaExtension", 0, out staminaEx);
		_staminaEx.SetValue(staminaEx);
		GHelper.DicToObject<long>(dic, "StaminaUpdatedTime", 0L, out _staminaUpdatedTime);
		GHelper.DicToObject<int>(dic, "StaminaPromoRemainAmt", 0, out _staminaPromoRemainAmt);
		GHelper.DicToObject<long>(dic, "StaminaPromoUpdatedTime", 0L, out _staminaPromoUpdatedTime);
		GHelper.DicToObject<int>(dic, "CurrentStageID", 0, out _currentStageID);
		// Only the first entry of conf.defaultStages is taken before the loop breaks. An empty
		// list leaves the stage ID at 0.
		if (_currentStageID == 0)
		{
			// 기본 스테이지 (첫 실행 시)
			foreach (var defStageID in GameMgr.Instance.dataMgr.conf.defaultStages)
			{
				_currentStageID = defStageID;
				break;
			}
		}
		GHelper.DicToObject<int>(dic, "HeroID", 1, out _heroID);
		long heroLv = 0L;
		GHelper.DicToObject<long>(dic, "HeroLV", 1L, out heroLv);
		_heroLv.SetValue(heroLv);
		long accExp = 0L;
		GHelper.DicToObject<long>(dic, "HeroEXP", 0L, out accExp);
		_heroEXP.SetValue(accExp);
		// Each collection is cleared, then replaced by parsed JSON or left empty or filled with
		// defaults. Parsing happens only when DicToObject succeeds and the string is not empty.
		_passiveLvs.Clear();
        string passiveSkillLVs = string.Empty;
		if (GHelper.DicToObject<string>(dic, "PassiveSkillLVs", string.Empty, out passiveSkillLVs) && !string.IsNullOrEmpty(passiveSkillLVs))
		{
			_passiveLvs = fastJSON.JSON.ToObject<Dictionary<GameEnums, int>>(passiveSkillLVs);
		}
		_stageACL.Clear();
		string stageACL = string.Empty;
		if (GHelper.DicToObject<string>(dic, "StageACL", string.Empty, out stageACL) && !string.IsNullOrEmpty(stageACL))
		{
			_stageACL = fastJSON.JSON.ToObject<Dictionary<int, StageACL>>(stageACL);
		}
		else
		{
			// With no stored stage data, every default stage starts with a fresh, zeroed entry.
			foreach (var defStageID in GameMgr.Instance.dataMgr.conf.defaultStages)
			{
				StageACL acl = new StageACL();
				_stageACL.Add(defStageID, acl);
			}
		}
		// Example: keys 101, 102 and 205 leave cachedHighStageID at 205, and no keys leave it at
		// -1.
		cachedHighStageID = -1;
		foreach (var acl in _stageACL)
		{
			if (cachedHighStageID < acl.Key)
			{
				cachedHighStageID = acl.Key;
			}
		}
		long softCurrency = 0L;
		GHelper.DicToObject<long>(dic, "SoftCurrency", 0L, out softCurrency);
		_softCurrency.SetValue(softCurrency);
		long hardCurrency = 0L;
		GHelper.DicToObject<long>(dic, "HardCurrency", 0L, out hardCurrency);
		_hardCurrency.SetValue(hardCurrency);
		string itemList = string.Empty;
		_invs.Clear();
		if (GHelper.DicToObject<string>(dic, "InvenItems", string.Empty, out itemList) && !string.IsNullOrEmpty(itemList))
		{
			_invs = fastJSON.JSON.ToObject<List<InvItem>>(itemList);
		}
		else
		{
			// A profile with no stored inventory gets the three base weapons at level 1.
			AddItem(GameMgr.Instance.dataMgr.conf.baseWeaponID, 1, 1, 0L);
			AddItem(GameMgr.Instance.dataMgr.conf.baseMeleeWeaponID, 1, 1, 0L);
			AddItem(GameMgr.Instance.dataMgr.conf.baseThrowWeaponID, 1, 1, 0L);
		}
		// A stored inventory without the base throw weapon gets one added, so that weapon is
		// present after each load as long as its item data exists.
		if (null == FindInvItemByID(GameMgr.Instance.dataMgr.conf.baseThrowWeaponID))
		{
			AddItem(GameMgr.Instance.dataMgr.conf.baseThrowWeaponID, 1, 1, 0L);
		}
		_eqs.Clear();
		string equipmentSlots = string.Empty;
		if (GHelper.DicToObject<string>(dic, "EquipmentSlot", string.Empty, out equipmentSlots) && !string.IsNullOrEmpty(equipmentSlots))
		{
            _eqs = fastJSON.JSON.ToObject<Dictionary<GameEnums, string>>(equipmentSlots);
		}
		else
		{
			// Looks up the base items just added by ID and equips each one into the slot named by
			// its item data.
			var baseWeaponItem = FindInvItemByID(GameMgr.Instance.dataMgr.conf.baseWeaponID);
			EquipToSlot(baseWeaponItem.serialKey);
			var baseMeleeWeaponItem = FindInvItemByID(GameMgr.Instance.dataMgr.conf.baseMeleeWeaponID);
			EquipToSlot(baseMeleeWeaponItem.serialKey);
			var baseThrowWeaponItem = FindInvItemByID(GameMgr.Instance.dataMgr.conf.baseThrowWeaponID);
			EquipToSlot(baseThrowWeaponItem.serialKey);
		}
		GHelper.DicToObject<int>(dic, "SavedFlags", defaultFlags, out _savedFlags);
		_cms.Clear();
		string cachedCompletionMissions = string.Empty;
		if (GHelper.DicToObject<string>(dic, "CompletionMissions", string.Empty, out cachedCompletionMissions) && !string.IsNullOrEmpty(cachedCompletionMissions))
		{
			_cms = fastJSON.JSON.ToObject<Dictionary<int, CompleteMission>>(cachedCompletionMissions);
		}
		// A daily mission list that fails to parse is dropped. The exception is swallowed and the
		// list stays empty from the Clear above.
		try
		{
			_sdmList.Clear();
			string savedDailyMissions = string.Empty;
			if (GHelper.DicToObject<string>(dic, "SavedDailyMissions", string.Empty, out savedDailyMissions) && !string.IsNullOrEmpty(savedDailyMissions))
			{
				_sdmList = fastJSON.JSON.ToObject<List<SavedDailyMission>>(savedDailyMissions);
			}
		}
		catch (Exception)
		{
		}

		// A missing key yields 1 here, while LocalToDictionary reports 0 for the same missing key.
		GHelper.DicToObject<long>(dic, "DailyMissionTimeSection", 1L, out _dailyMissionTimeSection);

		// Attendance and promotion data are reset to null and recreated only from a non-empty
		// string.
		_savedAttendanceMission = null;
		string savedAttendanceMission = GHelper.DicToObject<string>(dic, "AttendanceMission", string.Empty);
		if (!string.IsNullOrEmpty(savedAttendanceMission))
		{
			this._savedAttendanceMission = fastJSON.JSON.ToObject<SavedAttendanceMission>(savedAttendanceMission);
		}

		_savedPromotionData = null;
		string savedPromotionData = GHelper.DicToObject<string>(dic, "PromotionData", string.Empty);
		if (!string.IsNullOrEmpty(savedPromotionData))
		{
			this._savedPromotionData = fastJSON.JSON.ToObject<SavedPromotionData>(savedPromotionData);
		}

		GHelper.DicToObject<int>(dic, "RateItDeniedCount", 0, out _rateItDeniedCount);
		// Without stored achievements, each row of achieverTable gets an entry with value 0 and
		// state eNone. A repeated achieverID in that table would make Add throw.
		_achievers.Clear();
		string achievement = string.Empty;
		if (GHelper.DicToObject<string>(dic, "Achievement", string.Empty, out achievement) && !string.IsNullOrEmpty(achievement))
		{
			_achievers = fastJSON.JSON.ToObject<Dictionary<string, AchieverData>>(achievement);
		}
		else
		{
			foreach (var doneItem in GameMgr.Instance.dataMgr.achieverTable)
			{
				AchieverData doneData = new AchieverData();
				doneData.achieverID = doneItem.achieverID;
				doneData.curValue = 0L;
				doneData.dataState = (int)AchieverStatus.eNone;
				_achievers.Add(doneData.achieverID, doneData);
			}
		}
		_clearTutorials.Clear();
		string clearTutorials = string.Empty;
		if (GHelper.DicToObject<string>(dic, "ClearTutorials", string.Empty, out clearTutorials) && !string.IsNullOrEmpty(clearTutorials))
		{
            // Accepts two stored formats: the map of tutorial ID to try count, or a plain list of
            // IDs where each ID becomes a count of 1. Example: [3, 7] loads as {3: 1, 7: 1}.
            try
			{
				_clearTutorials = fastJSON.JSON.ToObject<Dictionary<int, int>>(clearTutorials);
			}
			catch (Exception)
			{
				var prev_clearTutorials = fastJSON.JSON.ToObject<List<int>>(clearTutorials);
				for (int i = 0; i < prev_clearTutorials.Count; i++)
				{
					_clearTutorials.Add(prev_clearTutorials[i], 1);
				}
			}
		}
		GHelper.DicToObject<long>(dic, "PlayedTime", 0L, out _playedTime);
		// Compares the stored game version with the running one. An empty value is simply filled
		// in. A different value records the new version and sets eSavedFlagHaveToRateIt when the
		// declined count loaded above is at least 2 and not the rated marker.
		string gameVer = string.Empty;
		GHelper.DicToObject<string>(dic, "GameVer", string.Empty, out gameVer);
		if ( string.IsNullOrEmpty(gameVer) )
		{
			SecurityPlayerPrefs.SetString("GameVer", UnityEngine.Application.version);
		}
		else if ( UnityEngine.Application.version != gameVer )
		{
			SecurityPlayerPrefs.SetString("GameVer", UnityEngine.Application.version);
			if ( int.MinValue != rateItDeniedCount && 2 <= rateItDeniedCount )
			{
				IncSavedStatus( SavedFlags.eSavedFlagHaveToRateIt );
			}
		}
	}

    /// <summary>
    /// Parses a JSON save and loads it, but puts in the SessionID from local storage, or a fresh
    /// one, in place of any SessionID the JSON carries. Null or empty input leaves the state
    /// unchanged.
    /// </summary>
    public void FromJson(string json)
    {
		if (string.IsNullOrEmpty(json)) return;
        Dictionary<string, object> dicSaveData = fastJSON.JSON.ToObject<Dictionary<string, object>>(json);
		string sessionID = SecurityPlayerPrefs.GetString("SessionID", GHelper.GetUniqueSerialKey());
		if ( dicSaveData.ContainsKey("SessionID") )
		{
			dicSaveData["SessionID"] = sessionID;
		}
		else
		{
			dicSaveData.Add("SessionID", sessionID);
		}
        FromDictionary(dicSaveData);
    }
	#endregion
	
	#region #SavedData_Status
	/// <summary>
	/// Bit test. With flags 0b0110, a status of 0b0010 reports true and 0b1000 reports false.
	/// IncSavedStatus sets and RemSavedStatus clears the given bits, and each stores the result at
	/// once.
	/// </summary>
	public bool HasSavedStatus( SavedFlags thatStatus )
	{
		return (0 != (this._savedFlags & (int)thatStatus));
	}
	
	public void IncSavedStatus( SavedFlags thatStatus )
	{
		this._savedFlags |= (int)thatStatus;
		SecurityPlayerPrefs.SetInt("SavedFlags", this._savedFlags);
		SecurityPlayerPrefs.Save();
	}
	
	public void RemSavedStatus( SavedFlags thatStatus )
	{
		this._savedFlags &= ~(int)thatStatus;
		SecurityPlayerPrefs.SetInt("SavedFlags", this._savedFlags);
		SecurityPlayerPrefs.Save();
	}
	#endregion
	
	#region #TempData_Status
	/// <summary>
	/// Loads the temp status bits and the saved resolution. Resolution data that parses to null
	/// becomes 1280 by 720. A parse exception is swallowed and keeps the current resolution object.
	/// </summary>
	public void LoadTemp()
	{
		this._tempStatus = SecurityPlayerPrefs.GetInt("TempStatus", 0);

		try
		{
			string resolutionData = SecurityPlayerPrefs.GetString("ResolutionData", string.Empty);
			this._savedResolution = fastJSON.JSON.ToObject<SavedResolution>( resolutionData );
			if ( null == this._savedResolution )
			{
				this._savedResolution = new SavedResolution(1280, 720);
			}
		}
		catch ( Exception )
		{
		}
	}
	
	public bool HasTempStatus( TempStatus thatStatus )
	{
		return (0 != (this._tempStatus & (int)thatStatus));
	}
	
	/// <summary>
	/// Unlike the saved-status setters, the temp-status setters store the value without calling
	/// SecurityPlayerPrefs.Save.
	/// </summary>
	public void IncTempStatus( TempStatus thatStatus )
	{
		this._tempStatus |= (int)thatStatus;
		SecurityPlayerPrefs.SetInt("TempStatus", this._tempStatus);
	}
	
	public void RemTempStatus( TempStatus thatStatus )
	{
		this._tempStatus &= ~(int)thatStatus;
		SecurityPlayerPrefs.SetInt("TempStatus", this._tempStatus);
	}
	#endregion

    #region
	/// <summary>
	/// Example: going from 100 to 70 gives a change of -30. The event fires after the in-memory
	/// value changes but before the value is written to prefs.
	/// </summary>
	public void SetSoftCurrency(long currency)
	{
		long changedValue = currency - softCurrency;
		this._softCurrency.SetValue(currency);
		OnChangedSoftCurrency(changedValue);
		SecurityPlayerPrefs.SetLong( "SoftCurrency", softCurrency);
		SecurityPlayerPrefs.Save();
	}
	
	public void SetHardCurrency(long currency)
	{
		long changedValue = currency - hardCurrency;
		this._hardCurrency.SetValue(currency);
		OnChangedHardCurrency(changedValue);
		SecurityPlayerPrefs.SetLong("HardCurrency", hardCurrency);
		SecurityPlayerPrefs.Save();
	}

	/// <summary>
	/// Writes the empty map, so stored completions are cleared too.
	/// </summary>
	public void ClearMissions()
	{
		_cms.Clear();
		SecurityPlayerPrefs.SetString("CompletionMissions", fastJSON.JSON.ToJSON(_cms));
		SecurityPlayerPrefs.Save();
	}
	
	public int CountCompletionMission()
	{
		return _cms.Count;
	}
	
	public bool IsCompletionMission(int missionID)
	{
		return _cms.ContainsKey(missionID);
	}
	
	/// <summary>
	/// Missions already recorded are skipped rather than replaced. Storage is written only when at
	/// least one mission was added.
	/// </summary>
	public void AddCompletionMissions(List<CompleteMission> completionMissions)
	{
		bool hasChanged = false;
	
		foreach (var cm in completionMissions)
		{
			if (_cms.ContainsKey(cm.missionID)) continue;
			_cms.Add(cm.missionID, cm);
			hasChanged = true;
		}
	
		if (hasChanged)
		{
			SecurityPlayerPrefs.SetString("CompletionMissions", fastJSON.JSON.ToJSON(_cms));
			SecurityPlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Remove ignores unknown mission IDs, and storage is rewritten even when nothing was removed.
	/// </summary>
	public void RemoveCompletionMissions(List<CompleteMission> completionMissions)
	{
		foreach (var cm in completionMissions)
		{
			_cms.Remove(cm.missionID);
		}
	
		SecurityPlayerPrefs.SetString("CompletionMissions", fastJSON.JSON.ToJSON(_cms));
		SecurityPlayerPrefs.Save();
	}
	
	/// <summary>
	/// Linear search that returns the first entry with this item ID, or null.
	/// </summary>
	private InvItem FindItemByID(int itemID)
	{
		for (int i = 0; i < _invs.Count; i++)
		{
			if (_invs[i].id == itemID) return _invs[i];
		}
	
		return null;
	}
	
	/// <summary>
	/// Lookups hand entries out as IReadOnlyInvItem, and changes go through the mutators in this
	/// class.
	/// </summary>
	public IReadOnlyInvItem FindInvItemByID(int itemID)
	{
		return FindItemByID(itemID);
	}
	
	/// <summary>
	/// A null or empty serial key matches nothing.
	/// </summary>
	private InvItem FindItemBySK(string sk)
	{
		if (string.IsNullOrEmpty(sk)) return null;
	
		foreach (var item in _invs)
		{
			if (item.sk == sk) return item;
		}
	
		return null;
	}
	
	public IReadOnlyInvItem FindInvItemBySK(string sk)
	{
		return FindItemBySK(sk);
	}
	
	/// <summary>
	/// Creates an entry under a new unique serial key, appends it and saves the inventory. The
	/// parameter order is level before count.
	/// </summary>
	public InvItem NewInvItem(int id, int lv, int num, long expiration)
	{
		InvItem invItem = new InvItem();
		invItem.id = id;
		invItem.sk = GHelper.GetUniqueSerialKey();
		invItem.num = num;
		invItem.lv = lv;
		invItem.euts = expiration;
		_invs.Add(invItem);
		SaveInvItems();

		return invItem;
	}
	
	/// <summary>
	/// These private mutators expect sk to name an existing item. AddItem and SubItem look the item
	/// up before calling them.
	/// </summary>
	private void AddInvItem(string sk, int num)
	{
		InvItem item = FindItemBySK(sk);
		item.num += num;
		SaveInvItems();
	}
	
	public void SubInvItem(string sk, int num)
	{
		InvItem item = FindItemBySK(sk);
		item.num -= num;
		// An entry whose count reaches zero or below is removed; for example, 3 minus 3 leaves no
		// entry.
		if (0 >= item.num) _invs.Remove(item);
		SaveInvItems();
	}
	
	public void SetInvItemLv(string sk, int lv)
	{
		InvItem item = FindItemBySK(sk);
		item.lv = lv;
		SaveInvItems();
	}
	
	/// <summary>
	/// Called after each inventory change to rewrite InvenItems and flush.
	/// </summary>
	private void SaveInvItems()
	{
		string invenItems = fastJSON.JSON.ToJSON(_invs);
		if (!string.IsNullOrEmpty(invenItems))
		{
			SecurityPlayerPrefs.SetString("InvenItems", invenItems);
			SecurityPlayerPrefs.Save();
		}
	}
	
	public string GetEquipmentSlot(GameEnums eInvSlot)
	{
		string sk = string.Empty;
		// An empty slot returns null, because TryGetValue resets the out value to its default.
		_eqs.TryGetValue(eInvSlot, out sk);
		return sk;
	}

	/// <summary>
	/// Scans every slot for this serial key.
	/// </summary>
	public bool IsEquiped(string sk)
	{
		foreach (var eqs in _eqs)
		{
			if (eqs.Value == sk) return true;
		}

		return false;
	}
	
	/// <summary>
	/// Equips by serial key. The item must be in the inventory, have item data, and have a slot
	/// type from eSlotPrimaryWeapon to eSlotThrowWeapon inclusive. Whatever was in that slot is
	/// replaced, and the equipment map is saved.
	/// </summary>
	public bool EquipToSlot(string sk)
	{
		if (string.IsNullOrEmpty(sk))
		{
			return false;
		}
		IReadOnlyInvItem invItem = FindInvItemBySK(sk);
		if (null == invItem)
		{
			return false;
		}
		ItemData itemData = GameMgr.Instance.dataMgr.GetItemDataByID<ItemData>(invItem.itemID);
		if (null == itemData)
		{
			return false;
		}
		if (GameEnums.eSlotPrimaryWeapon > itemData.st || GameEnums.eSlotThrowWeapon < itemData.st)
		{
			return false;
		}
		_eqs[itemData.st] = invItem.serialKey;
		
		SecurityPlayerPrefs.SetString("EquipmentSlot", fastJSON.JSON.ToJSON(_eqs));
		SecurityPlayerPrefs.Save();

		return true;
	}

	public void SetUserID(string myUserID)
	{
		_userID = myUserID;
		SecurityPlayerPrefs.SetString("UserID", myUserID);
		SecurityPlayerPrefs.Save();
	}

	/// <summary>
	/// Resets to level 1 with no experience, then grants the cumulative experience required at
	/// level lv - 1 so that SaveExp climbs to lv. Example: lv 3 adds the requirement of level 2;
	/// with rising requirements, SaveExp passes levels 1 and 2 and stops at 3. Values below 1, or
	/// values whose lv - 1 reaches heroMaxLevel, are ignored.
	/// </summary>
	public void SetCharacterLevel(int lv)
	{
		int xpLevel = lv - 1;
		if (0 > xpLevel)
		{
			return;
		}
		
		if (GameMgr.Instance.dataMgr.conf.heroMaxLevel <= xpLevel)
		{
			return;
		}

		_heroLv.SetValue(1L);
		_heroEXP.SetValue(0L);

		if (0 < xpLevel)
		{
			HeroLv heroLv = GameMgr.Instance.dataMgr.GetHeroLv(xpLevel);
			if (null != heroLv)
			{
				SaveExp(heroLv.accExpReq);
			}
		}
	}

	/// <summary>
	/// A positive increase refills stamina: ChargeStamina adds the new full cap and then clamps to
	/// it. For example, 12 plus a cap of 35 becomes 35, and the current time is recorded.
	/// </summary>
	public void IncreaseCharacterLevel(int incAmt)
	{
		_heroLv.SetValue(heroLv + incAmt);
		
		if (0 < incAmt)
		{
			HeroLv heroLv = GameMgr.Instance.dataMgr.GetHeroLv(this.heroLv);
			int stamina = heroLv.stamina + staminaEx;
			ChargeStamina(stamina, GHelper.GetUnixTimestampWithUtc());
		}

		SecurityPlayerPrefs.SetLong("HeroLV", heroLv);
		SecurityPlayerPrefs.Save();
	}

	/// <summary>
	/// Adds experience, then levels up while heroMaxLevel is not reached and the cumulative
	/// requirement of the current level is met. Each level-up goes through IncreaseCharacterLevel
	/// and so refills stamina. Experience stays cumulative and is not reduced on level-up, and the
	/// return value is the number of levels gained.
	/// </summary>
	public int SaveExp(long expAmt)
	{
		_heroEXP.SetValue(heroEXP + expAmt);
		int lvUp = 0;
		while (this.heroLv < GameMgr.Instance.dataMgr.conf.heroMaxLevel)
		{
			var heroLv = GameMgr.Instance.dataMgr.GetHeroLv(this.heroLv);
			if (heroLv.accExpReq > this.heroEXP)
			{
				break;
			}
			IncreaseCharacterLevel(1);
			lvUp++;
		}

		SecurityPlayerPrefs.SetLong("HeroEXP", heroEXP);
		SecurityPlayerPrefs.Save();
		
		return lvUp;
	}

	/// <summary>
	/// Fails for a non-positive amount or for more than the current stamina. When the pool was at
	/// or above its cap, the timestamp restarts at consumedTime, marking when stamina left full;
	/// below the cap it is left alone. Example with cap 35: spending 5 from 35 sets the time, and
	/// spending 5 from 30 does not.
	/// </summary>
	public bool TryConsumeStamina(int staminaAmt, long consumedTime)
	{
		if (0 < staminaAmt && staminaAmt <= this.stamina)
		{
			HeroLv heroLv = GameMgr.Instance.dataMgr.GetHeroLv(this.heroLv);
			if (heroLv.stamina + staminaEx <= this.stamina)
			{
				_staminaUpdatedTime = consumedTime;
				SecurityPlayerPrefs.SetLong("StaminaUpdatedTime", this._staminaUpdatedTime);
			}
			_stamina.SetValue(this.stamina - staminaAmt);
			SecurityPlayerPrefs.SetInt("Stamina", this.stamina);
			SecurityPlayerPrefs.Save();

			this.OnChangedStamina();
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// An owned unlimited-stamina item whose expiration is still ahead returns true and sets
	/// hasInfinity, whatever staminaAmt is. Nothing is consumed here.
	/// </summary>
	public bool HasStamina(int staminaAmt, out bool hasInfinity)
	{
		var invItem = FindInvItemByID(GameMgr.Instance.dataMgr.cachedStaminaULItemID);
		if (null != invItem && invItem.expiration > GHelper.GetUnixTimestampWithUtc())
		{
			hasInfinity = true;
			return true;
		}
		hasInfinity = false;

		if (staminaAmt <= this.stamina) return true;
		return false;
	}

	/// <summary>
	/// Adds one promo charge per staminaPromoTime elapsed since staminaPromoUpdatedTime, up to
	/// staminaPromoMax. The timestamp moves forward by whole periods only, so the leftover time
	/// counts toward the next charge. Example: period 600, last update 1000 and now 2500 give 2
	/// charges and a new timestamp of 2200. staminaPromoTime must be positive, and nothing changes
	/// while the count is at the maximum.
	/// </summary>
	public void UpdateStaminaPromoVariation()
	{
		long elapsedTime = GameMgr.Instance.dataMgr.conf.staminaPromoTime;
		int staminaPromoMax = GameMgr.Instance.dataMgr.conf.staminaPromoMax;
		long current = GHelper.GetUnixTimestampWithUtc();
		if (staminaPromoMax > this.staminaPromoRemainAmt)
		{
			long diff = current - this.staminaPromoUpdatedTime;
			long charge = diff / elapsedTime;
			if (0L < charge)
			{
				this._staminaPromoRemainAmt += (int)charge;
				if (staminaPromoMax < this.staminaPromoRemainAmt)
				{
					this._staminaPromoRemainAmt = staminaPromoMax;
				}
				this._staminaPromoUpdatedTime = current - (diff % elapsedTime);
				SecurityPlayerPrefs.SetInt( "StaminaPromoRemainAmt", this.staminaPromoRemainAmt );
				SecurityPlayerPrefs.SetLong( "StaminaPromoUpdatedTime", this.staminaPromoUpdatedTime );
				SecurityPlayerPrefs.Save();
			}
		}
	}
	
	/// <summary>
	/// Spends one promo charge. When this spend takes the count from the maximum to one below it,
	/// the timestamp restarts now, because the timestamp is not moved forward while the count sits
	/// at the maximum.
	/// </summary>
	public bool ConsumeStaminaPromo()
	{
		int staminaPromoMax = GameMgr.Instance.dataMgr.conf.staminaPromoMax;
		long current = GHelper.GetUnixTimestampWithUtc();
		if (0 >= this.staminaPromoRemainAmt)
		{
			return false;
		}
		this._staminaPromoRemainAmt--;
		if ( 0 < staminaPromoMax && (staminaPromoMax - 1) == this.staminaPromoRemainAmt )
		{
			this._staminaPromoUpdatedTime = current;
		}
		SecurityPlayerPrefs.SetInt( "StaminaPromoRemainAmt", this.staminaPromoRemainAmt );
		SecurityPlayerPrefs.SetLong( "StaminaPromoUpdatedTime", this.staminaPromoUpdatedTime );
		SecurityPlayerPrefs.Save();
		return true;
	}
	
	/// <summary>
	/// Adds to the stamina extension, clamped at staminaExpandMax; for example, extension 8 plus 5
	/// with a maximum of 10 gives 10. Current stamina is unchanged and no stamina event is raised.
	/// </summary>
	public bool ExpandStamina(int amt)
	{
		if (0 < amt)
		{
			int expandValue = this.staminaEx + amt;
			if (GameMgr.Instance.dataMgr.conf.staminaExpandMax < expandValue)
			{
				expandValue = GameMgr.Instance.dataMgr.conf.staminaExpandMax;
			}
			_staminaEx.SetValue(expandValue);
			SecurityPlayerPrefs.SetInt("StaminaExtension", this.staminaEx);
			SecurityPlayerPrefs.Save();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Adds amt, clamps the result to the cap from the current hero level plus the extension, and
	/// raises the stamina event. A positive updatedTime also becomes the stamina timestamp; zero or
	/// less leaves the timestamp as is.
	/// </summary>
	public bool ChargeStamina(int amt, long updatedTime)
	{
		if (0 >= amt) return false;
		
		_stamina.SetValue(this.stamina + amt);
		HeroLv heroLv = GameMgr.Instance.dataMgr.GetHeroLv(this.heroLv);
		int stamina = heroLv.stamina + staminaEx;
		if (stamina < this.stamina)
		{
			_stamina.SetValue(stamina);
		}

		SecurityPlayerPrefs.SetInt("Stamina", this.stamina);
		this.OnChangedStamina();

		if ( 0L < updatedTime )
		{
			this._staminaUpdatedTime = updatedTime;
			SecurityPlayerPrefs.SetLong("StaminaUpdatedTime", this._staminaUpdatedTime);
		}

		SecurityPlayerPrefs.Save();

		return true;
	}
	
	/// <summary>
	/// Returns -1 for types outside the open range between eAbilUseItemBegin and eAbilUseItemEnd. A
	/// type with no level yet is added at level 1 in memory only, and it reaches storage with the
	/// next save of the map.
	/// </summary>
	public int GetLvAtAbilUseItem(GameEnums eAbilUseItemType)
	{
		if (GameEnums.eAbilUseItemBegin >= eAbilUseItemType || GameEnums.eAbilUseItemEnd <= eAbilUseItemType)
		{
			return -1;
		}
		
		int tier = 1;
		if (_passiveLvs.TryGetValue(eAbilUseItemType, out tier))
		{
			return tier;
		}
		
		_passiveLvs.Add(eAbilUseItemType, 1);
		return _passiveLvs[eAbilUseItemType];
	}
	
	/// <summary>
	/// Finds the item's ability type, takes the level-up price in soft currency through
	/// GameMgr.Instance.savedData, then raises that type's level by one. cause becomes
	/// eSoftCurrency when the payment fails, and stays eUnkown for missing data or a non-positive
	/// price.
	/// </summary>
	public bool LevelUpAtAbilUseItem(int itemID, out GameEnums cause)
	{
		cause = GameEnums.eUnkown;
		ItemData item = GameMgr.Instance.dataMgr.GetItemDataByID<ItemData>(itemID);
		if (null == item)
		{
			return false;
		}
		
		GameEnums eAbilUseItemType = item.GetPropertyByRange(GameEnums.eAbilUseItemBegin, GameEnums.eAbilUseItemEnd);
		int price = GHelper.GetLvUpPriceByAbilUseItem(item.id);
		if (0 >= price)
		{
			return false;
		}
		if (false == GameMgr.Instance.savedData.SubSoftCurrency(price))
		{
			cause = GameEnums.eSoftCurrency;
			return false;
		}
		int curLv = GetLvAtAbilUseItem(eAbilUseItemType);
		SetLvAtAbilUseItem(eAbilUseItemType, curLv + 1);
		return true;
	}
	
	public void SetLvAtAbilUseItem(GameEnums eAbilUseItemType, int lv)
	{
		_passiveLvs[eAbilUseItemType] = lv;
		
		string passiveSkillLVs = fastJSON.JSON.ToJSON(_passiveLvs);
		if (!string.IsNullOrEmpty(passiveSkillLVs))
		{
			SecurityPlayerPrefs.SetString("PassiveSkillLVs", passiveSkillLVs);
			SecurityPlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Returns null for a stage with no entry; HasStageACL relies on this.
	/// </summary>
	public StageACL GetStageACL(int stageID)
	{
		StageACL acl = null;
		_stageACL.TryGetValue(stageID, out acl);
		return acl;
	}
	
	public bool HasStageACL(int stageID)
	{
		return (null != GetStageACL(stageID));
	}

	/// <summary>
	/// Sums the success counts over all stage entries.
	/// </summary>
	public int CountStageClear()
	{
		int count = 0;
		foreach(var entry in _stageACL)
		{
			count += entry.Value.successCount;
		}
		return count;
	}
	
	/// <summary>
	/// Adds the given counts to an existing entry only. An unknown stage is ignored and nothing is
	/// saved.
	/// </summary>
	public void UpdateStageACL(int stageID, int successCount, int failureCount)
	{
		StageACL acl = GetStageACL(stageID);
		if (null == acl) return;
		
		acl.successCount += successCount;
		acl.failureCount += failureCount;
		
		string stageACL = fastJSON.JSON.ToJSON(_stageACL);
		if (!string.IsNullOrEmpty(stageACL))
		{
			SecurityPlayerPrefs.SetString("StageACL", stageACL);
			SecurityPlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Ignores stage IDs unknown to the data tables. A new entry starts at zero counts and is
	/// saved. cachedHighStageID is raised even when the entry already existed.
	/// </summary>
	public void AddStageACL(int thatStageID)
	{
		if (null == GameMgr.Instance.dataMgr.GetStagePropertyByID(thatStageID)) return;
		
		bool hasChanged = false;
		StageACL acl = null;
		if (!_stageACL.TryGetValue(thatStageID, out acl))
		{
			acl = new StageACL();
			acl.successCount = 0;
			acl.failureCount = 0;
			_stageACL.Add(thatStageID, acl);
			
			hasChanged = true;
		}
		if (cachedHighStageID < thatStageID)
		{
			cachedHighStageID = thatStageID;
		}

		if (hasChanged)
		{
			string stageACL = fastJSON.JSON.ToJSON(_stageACL);
			if (!string.IsNullOrEmpty(stageACL))
			{
				SecurityPlayerPrefs.SetString("StageACL", stageACL);
				SecurityPlayerPrefs.Save();
			}
		}
	}
	
	public void SetCurrentStageID(int thatStageID)
	{
		this._currentStageID = thatStageID;
		SecurityPlayerPrefs.SetInt("CurrentStageID", this._currentStageID);
		SecurityPlayerPrefs.Save();
	}

	/// <summary>
	/// The callback decides whether the item is used, and one unit is removed only when it returns
	/// true.
	/// </summary>
	public bool ConsumeItem(IReadOnlyInvItem invItem, Func<IReadOnlyInvItem, bool> toConsume)
	{
		if (null == invItem || 0 >= invItem.number) return false;

		bool bConsume = toConsume(invItem);
		if (false == bConsume) return false;

		SubItem(invItem.serialKey, 1);
		return true;
	}
	
	/// <summary>
	/// Fails for an unknown serial key or when num is more than the count. Otherwise SubInvItem
	/// takes away num and drops an emptied entry.
	/// </summary>
	public bool SubItem(string sk, int num)
	{
		IReadOnlyInvItem invItem = FindInvItemBySK(sk);
		if (null == invItem) return false;

		if (0 < num && num > invItem.number) return false;
		SubInvItem(sk, num);
		return true;
	}

	/// <summary>
	/// Extends the expiration by addExpiration, in the same units as the stored euts value.
	/// </summary>
	public bool AddExpirationTime(string sk, long addExpiration)
	{
		InvItem item = FindItemBySK(sk);
		if (null == item) return false;

		item.euts += addExpiration;
		SaveInvItems();
		return true;
	}

	/// <summary>
	/// Either creates an entry that expires expiration seconds from now, at level 0 and count 1
	/// whatever lv and num say, or adds expiration to the time of the live entry.
	/// </summary>
	private IReadOnlyInvItem AddItemExpiration(IReadOnlyInvItem invItem, int id, int lv, int num, long expiration)
	{
		// 기간제가 지났다면 지워줘야함
		if(null != invItem && invItem.expiration <= GHelper.GetUnixTimestampWithUtc())
		{
			SubItem(invItem.serialKey, 1);
			invItem = null;
		}

		if (null == invItem)
		{
			DateTime dt = DateTime.UtcNow.AddSeconds(expiration);
			invItem = NewInvItem(id, 0, 1, GHelper.ToUnixTimeByDateTimeUtc(dt));
		}
		else
		{
			AddExpirationTime(invItem.serialKey, expiration);
		}

		return invItem;
	}

	/// <summary>
	/// Returns null when the item ID has no data. Weapons are kept once per ID, so an owned weapon
	/// comes back unchanged; boost items stack num onto a single entry. Expiring items go through
	/// AddItemExpiration, and anything else gets a new entry on each call.
	/// </summary>
	public IReadOnlyInvItem AddItem(int id, int lv, int num, long expiration = 0L)
	{
		ItemData itemData = GameMgr.Instance.dataMgr.GetItemDataByID<ItemData>(id);
		if (null == itemData) return null;
		
		IReadOnlyInvItem invItem = FindInvItemByID(id);

		if (GameEnums.eUnkown != GameMgr.Instance.dataMgr.GetWeaponType(itemData))
		{
			if (null == invItem)
			{
				invItem = NewInvItem(id, lv, 1, 0L);
			}
		}
		else if (itemData.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd))
		{				
			if (null == invItem)
			{
				invItem = NewInvItem(id, 0, num, 0L);
			}
			else
			{
				AddInvItem(invItem.serialKey, num);
			}
		}
		else if (itemData.HasProperty(GameEnums.eItemExpiration))
		{
			invItem = AddItemExpiration(invItem, id, lv, num, expiration);
		}
		else
		{
			invItem = NewInvItem(id, 0, num, 0L);
		}

		return invItem;
	}

    /// <summary>
    /// Zero or negative amounts are rejected. The subtract methods also fail when the balance is
    /// short, so balances do not go below zero through these methods.
    /// </summary>
    public bool AddSoftCurrency(long amt)
	{
		if (0L >= amt) return false;
		SetSoftCurrency(this.softCurrency + amt);
		return true;
	}
	
	public bool AddHardCurrency(int amt)
	{
		if (0 >= amt) return false;
		SetHardCurrency(this.hardCurrency + amt);
		return true;
	}

    public bool SubSoftCurrency(long amt)
	{
		if (0L >= amt) return false;
		if (amt > this.softCurrency) return false;
		SetSoftCurrency(this.softCurrency - amt);
		return true;
	}

    public bool SubHardCurrency(int amt)
    {
		if (0 >= amt) return false;
		if (amt > this.hardCurrency) return false;
        SetHardCurrency(this.hardCurrency - amt);
		return true;
    }

	/// <summary>
	/// Charges the upgrade price of the weapon's current level in the currency named by its
	/// paymentType, and raises the level by one only when payment succeeds. Any other payment type,
	/// missing data or an unowned weapon returns false.
	/// </summary>
	public bool UpgradeWeapon(int weaponID)
	{
		WeaponRangeData weaponData = GameMgr.Instance.dataMgr.GetItemDataByID<WeaponRangeData>(weaponID);
		if (null == weaponData) return false;
		IReadOnlyInvItem weaponInvItem = FindInvItemByID(weaponID);
		if (null == weaponInvItem) return false;

		WeaponLv weaponLv = GameMgr.Instance.dataMgr.GetWeaponLv(weaponInvItem.itemID, weaponInvItem.level);
		if (null == weaponLv) return false;

		if (weaponLv.paymentType == GameEnums.eSoftCurrency)
		{
			if (SubSoftCurrency(weaponLv.upgradePrice.GetValue()))
			{
				SetInvItemLv(weaponInvItem.serialKey, weaponInvItem.level + 1);
				return true;
			}
		}
		else if (weaponLv.paymentType == GameEnums.eHardCurrency)
		{
			if (SubHardCurrency(weaponLv.upgradePrice.GetValue()))
			{
				SetInvItemLv(weaponInvItem.serialKey, weaponInvItem.level + 1);
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Collects the expired serial keys first and removes them afterwards, since SubInvItem changes
	/// _invs. Items with an expiration of 0 or less are skipped. Each expired entry raises
	/// onExpirationItem before one unit is removed, which empties the count-1 entries made by
	/// AddItemExpiration.
	/// </summary>
	public void TryRemoveExpirationItems()
	{
		List<string> removeList = null;
		for (int i = 0; i < _invs.Count; i++)
		{
			InvItem invItem = _invs[i];
			if (0L >= invItem.expiration) continue;
			if (invItem.expiration > GHelper.GetUnixTimestampWithUtc()) continue;
			if (null == removeList)
				removeList = new List<string>();
			removeList.Add(invItem.serialKey);
		}
		
		if (null != removeList)
		{
			for (int i = 0; i < removeList.Count; i++)
			{
				OnExpirationItem(removeList[i]);
				SubInvItem(removeList[i], 1);
			}
		}
	}

	/// <summary>
	/// int.MinValue marks a player who has rated. The version check in FromDictionary needs a count
	/// of at least 2, which this marker does not meet.
	/// </summary>
	public void HaveRatedThisGame()
	{
		this._rateItDeniedCount = int.MinValue;
		SecurityPlayerPrefs.SetInt("RateItDeniedCount", this._rateItDeniedCount);
		SecurityPlayerPrefs.Save();
	}
	
	/// <summary>
	/// Adds to the count of declined rating prompts and stores it.
	/// </summary>
	public void DeniedRateThisGame(int deniedAmt)
	{
		this._rateItDeniedCount += deniedAmt;
		SecurityPlayerPrefs.SetInt("RateItDeniedCount", this._rateItDeniedCount);
		SecurityPlayerPrefs.Save();
	}

	public AchieverData GetAchieverData(string achieverID)
	{
		AchieverData aData = null;
		_achievers.TryGetValue(achieverID, out aData);
		return aData;
	}

	/// <summary>
	/// Creates a missing entry in state eNone before setting its value, then saves all
	/// achievements.
	/// </summary>
	public AchieverData SetAchieverData(string achieverID, long currentValue)
	{
		AchieverData doneData = GetAchieverData(achieverID);
		if (null == doneData)
		{
			doneData = new AchieverData();
			doneData.achieverID = achieverID;
			doneData.dataState = (int)AchieverStatus.eNone;
			_achievers.Add(achieverID, doneData);
		}
		
		doneData.curValue = currentValue;
		SaveAchievement();
		return doneData;
	}
	
	private void SaveAchievement()
	{
		string achievement = fastJSON.JSON.ToJSON(_achievers);
		if (!string.IsNullOrEmpty(achievement))
		{
			SecurityPlayerPrefs.SetString("Achievement", achievement);
			SecurityPlayerPrefs.Save();
		}
	}

	/// <summary>
	/// An unknown ID is ignored and returns null; unlike SetAchieverData, no entry is created.
	/// </summary>
	public AchieverData IncrementAchievement(string achieverID, long incrementAmt)
	{
		AchieverData doneData = GetAchieverData(achieverID);
		if (null != doneData)
		{
			doneData.curValue += incrementAmt;
			SaveAchievement();
		}
		
		return doneData;
	}
	
	/// <summary>
	/// State is a bit set, and completing and finishing each OR in their own flag, keeping bits
	/// already set.
	/// </summary>
	public void CompleteAchievement( string achieverID )
	{
		AchieverData doneData = GetAchieverData(achieverID);
		if (null != doneData)
		{
			doneData.dataState |= (int)AchieverStatus.eCompleted;
			SaveAchievement();
		}
	}
	
	public void FinishAchievement( string achieverID )
	{
		AchieverData doneData = GetAchieverData(achieverID);
		if (null != doneData)
		{
			doneData.dataState |= (int)AchieverStatus.eFinished;
			SaveAchievement();
		}
	}
	
	/// <summary>
	/// Adds the seconds since the previous call, using realtimeSinceStartup converted to a whole
	/// number. Example: a cached 120 and a current 185 add 65.
	/// </summary>
	public void SavePlayedTime()
	{
		long time = Convert.ToInt64(UnityEngine.Time.realtimeSinceStartup);
		long diff = time - this._cachedAppRunningTime;
		this._cachedAppRunningTime = time;
		this._playedTime += diff;
		// 플레이어블 타임
		SecurityPlayerPrefs.SetLong("PlayedTime", this._playedTime);
		SecurityPlayerPrefs.Save();
	}

	public void SetLastSyncTime(long thatLastSyncTime)
	{
		_lastSyncTime = thatLastSyncTime;
		SecurityPlayerPrefs.SetLong("LastSyncTime", _lastSyncTime);
		SecurityPlayerPrefs.Save();
	}
	
	public void SetCloudOwnerID(string thatCloudOwnerID)
	{
		_cloudOwnerID = thatCloudOwnerID;
		SecurityPlayerPrefs.SetString("CloudOwnerID", _cloudOwnerID);
		SecurityPlayerPrefs.Save();
	}

	/// <summary>
	/// Returns the 12 characters after the last hyphen of the user ID, in upper case; with no
	/// hyphen it starts at index 0. The ID needs at least 12 characters from that point.
	/// </summary>
	public string GetShortUserID()
	{
		return userID.Substring(userID.LastIndexOf('-') + 1, 12).ToUpper();
	}

	/// <summary>
	/// Counts tries per tutorial. The first call stores 1, each later call adds one, and the map is
	/// saved every time.
	/// </summary>
	public void TryTutorial(int tutorialID)
	{
		int times = 0;
		if (!_clearTutorials.TryGetValue(tutorialID, out times))
		{
			_clearTutorials.Add(tutorialID, 0);
		}
		_clearTutorials[tutorialID]++;

		string cachedClearTutorials = fastJSON.JSON.ToJSON(_clearTutorials);
		if (!string.IsNullOrEmpty(cachedClearTutorials))
		{
			SecurityPlayerPrefs.SetString("ClearTutorials", cachedClearTutorials);
			SecurityPlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Returns -1 for a tutorial never tried, otherwise its try count.
	/// </summary>
	public int CountTutorial(int tutorialID)
	{
		int times = -1;
		if (false == _clearTutorials.TryGetValue(tutorialID, out times))
		{
			return -1;
		}
		return times;
	}

	#endregion

	
#region #Daily
	/// <summary>
	/// Daily mission snapshots, replaced as a whole by SaveSavedDailyMission.
	/// </summary>
	private List<SavedDailyMission> _sdmList = new List<SavedDailyMission>();
	private long _dailyMissionTimeSection;

	public int CountSavedDailyMission()
	{
		return this._sdmList.Count;
	}

	public void ForeachSavedDailyMission(Action<SavedDailyMission> callback)
	{
		for( int i = 0; i < this._sdmList.Count; ++i )
		{
			callback( this._sdmList[i] );
		}
	}

	/// <summary>
	/// Replaces the list with each mission's cachedSDM, in order, and stores it.
	/// ChangedSavedDailyMission only writes the current list.
	/// </summary>
	public void SaveSavedDailyMission(List<DailyMission> dailyMissions)
	{
		this._sdmList.Clear();
		for (int i = 0; i < dailyMissions.Count; ++i)
		{
			this._sdmList.Add(dailyMissions[i].cachedSDM);
		}
		this.ChangedSavedDailyMission();
	}
	
	public void ChangedSavedDailyMission()
	{
		string _savedDailyMissionJson = fastJSON.JSON.ToJSON(this._sdmList);
		if (!string.IsNullOrEmpty( _savedDailyMissionJson ))
		{
			SecurityPlayerPrefs.SetString( "SavedDailyMissions", _savedDailyMissionJson );
			SecurityPlayerPrefs.Save();
		}
	}
	
	public void SetDailyMissionTimeSection( long timeSection )
	{
		this._dailyMissionTimeSection = timeSection;
		SecurityPlayerPrefs.SetLong( "DailyMissionTimeSection", this._dailyMissionTimeSection );
		SecurityPlayerPrefs.Save();
	}
	
#endregion
	
	
#region #Attendance
	private SavedAttendanceMission _savedAttendanceMission = null;
	
	public SavedAttendanceMission GetSavedAttendanceMission()
	{
		return this._savedAttendanceMission;
	}
	
	/// <summary>
	/// Keeps the given object, which GetSavedAttendanceMission then returns, and writes its JSON.
	/// </summary>
	public void SetSavedAttendanceMission(SavedAttendanceMission thatSavedAttendanceMission)
	{
		this._savedAttendanceMission = thatSavedAttendanceMission;
		string attendanceMission = fastJSON.JSON.ToJSON(_savedAttendanceMission);
		if (!string.IsNullOrEmpty(attendanceMission))
		{
			SecurityPlayerPrefs.SetString("AttendanceMission", attendanceMission);
			SecurityPlayerPrefs.Save();
		}
	}
#endregion
	
#region #Promotion
	private SavedPromotionData _savedPromotionData = null;
	
	public SavedPromotionData GetSavedPromotionData()
	{
		return this._savedPromotionData;
	}
	
	/// <summary>
	/// Keeps the given object, which GetSavedPromotionData then returns, and writes its JSON.
	/// </summary>
	public void SetSavedPromotionData(SavedPromotionData thatSavedPromotionData)
	{
		this._savedPromotionData = thatSavedPromotionData;
		string savedPromotionData = fastJSON.JSON.ToJSON(_savedPromotionData);
		if (!string.IsNullOrEmpty(savedPromotionData))
		{
			SecurityPlayerPrefs.SetString("PromotionData", savedPromotionData);
			SecurityPlayerPrefs.Save();
		}
	}
#endregion
	
	/// <summary>
	/// Default resolution of 1280 by 720, which LoadTemp replaces with stored data.
	/// </summary>
	private SavedResolution _savedResolution = new SavedResolution( 1280, 720 );
	
	/// <summary>
	/// Changes the shared resolution object in place and stores it under ResolutionData, the key
	/// LoadTemp reads.
	/// </summary>
	public void SetResolution( int width, int height )
	{
		this._savedResolution.width = width;
		this._savedResolution.height = height;
		string resolutionData = fastJSON.JSON.ToJSON(_savedResolution);
		if (!string.IsNullOrEmpty(resolutionData))
		{
			SecurityPlayerPrefs.SetString("ResolutionData", resolutionData);
			SecurityPlayerPrefs.Save();
		}
	}
}
