using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The player's record (Instance) and friends' records (GetInstance), each kept on this machine
/// through DataSerializer. AP, CP and the processed inbox lists are kept in PlayerPrefs. The
/// statics without a record hold the battle being played.
/// </summary>
public class SavedData {
#region statics
	public static SavedData Instance = LoadFromDisk("SavedData");
	public static SavedData Opponent = new SavedData();
	// the friend record that drives the AI player; below 0 the AI uses Instance
	public static int tankIndex = -1;
	
	public static int coinsObtained;
	public static int starObtainedThisGame;
	// the winner (player index) of each spawner
	public static List<int> cups = new List<int>();
	public static bool stageIsEvent;
	public static bool eventIsRun;
	public static int eventCostumeId;
	public static bool isStageUnlocked;
	public static List<int> eventStages = new List<int>() {100};
	public static ObscuredInt[] currentStageRewardList = new ObscuredInt[0];
	public static int currentStageReward;
	// by spawner id: the AI plays to win there
	public static bool[] clipSecret = new bool[7];
	
	public static int ap;
	public static int cp;
	// until the next AP point
	public static TimeSpan timeRemainOfAp;
	
	// one AP point every 2 minutes up to 5, one CP point every 30 minutes up to 3
	const int apMax = 5;
	public const int apMinutes = 2;
	const int cpMax = 3;
	const int cpMinutes = 30;
	static bool apLoaded;
	static bool cpLoaded;
	// when the last point was counted
	static DateTime apTime;
	static DateTime cpTime;
	
	static Hashtable instances = new Hashtable();
	static List<string> processedMessages = ReadList("ProcessedMessages");
	static List<string> processedFriendRequests = ReadList("ProcessedFriendRequests");
	public static List<string> messagesToDelete = ReadList("MessagesToDelete");
#endregion

#region record
	public string name = "";
	public string facebookIcon = "";
	public string friendCode = "";
	public int currentLevel;
	public int currentExp;
	public int[] friendId = new int[0];
	public ModelFriend.FriendStatus friendStatus = ModelFriend.FriendStatus.NONE;
	public DateTime lastAssistTime = DateTime.MinValue;
	
	public int coins;
	public int iapCoins;
	
	// by suit id; suits[s] is 0 while locked, otherwise level + 1
	public int currentSuit = 1;
	public int[] suits;
	public int[] suitPieces;
	public int[] suitHpLevels;
	public int[] suitPwLevels;
	public int[] suitAmmoLevels;
	public int[] suitSkillLevels;
	public bool[] suitBroken;
	public string[] suitBrokenByIcon;
	public string[] suitBrokenByName;
	public string[] suitBrokenById;
	
	public int stageUnlocked;
	public int currentStage;
	public int[] stageScores;
	public int currentSpawner;
	public bool isRevengeStage;
	public int currentRevengeOpponent;
	public int currentMessageId;
	
	// the battle being played
	public int score;
	public int collectedItems;
	public bool doubleBonusTime;
	public bool extraTime;
	public bool doubleScoreInFever;
	public bool doubleCoinDrop;
	public bool superPowerUp;
	
	public int shield;
	public int lightning;
	public int lightningUsed;
	public float comboMax;
	
	// quests: the index of the current one in its Constant table, and its progress
	public int killQuest;
	public int[] killQuestCount;
	public int comboQuest1;
	public int[] comboQuest1Count;
	public int comboQuest2;
	public int[] comboQuest2Count;
	public int headshotComboQuest1;
	public int[] headshotComboQuest1Count;
	public int headshotComboQuest2;
	public int[] headshotComboQuest2Count;
	public int hpQuestCount;
	public int powerQuestCount;
	public int ammoQuestCount;
	public int skillQuestCount;
	public int gearQuestCount;
	public int gearMaxQuestCount;
	public int headshotQuestCount;
	public int fastGunnerQuestCount;
	
	// what the player did, by npc type; the AI player learns its timing from it
	public int[] npcAppearCounts;
	public int[][] npcHitSum;
	public List<float>[][] npcFirstShotTimeData;
	public int enemyAttackCount;
	public int iStyleKill;
	public int iHit;
	public int iTargetHitted;
	public int iBossArmorBrokenByMe;
	
	// as the AI player: 1 and 2 are melee assists; jump and slide chances by trap type
	public int assistType;
	public float[] jumpChance;
	public float[] slideChance;
	
	string dataId = "SavedData";
#endregion

	/// <summary>
	/// A new player: suit 1 owned, stage 0 open.
	/// </summary>
	public SavedData() {
		int _suits = Constant.costumeCount;
		suits = new int[_suits];
		suits[1] = 1;
		suitPieces = new int[_suits];
		suitHpLevels = new int[_suits];
		suitPwLevels = new int[_suits];
		suitAmmoLevels = new int[_suits];
		suitSkillLevels = new int[_suits];
		suitBroken = new bool[_suits];
		suitBrokenByIcon = new string[_suits];
		suitBrokenByName = new string[_suits];
		suitBrokenById = new string[_suits];
		for (int i=0; i<_suits; ++i) {
			suitBrokenByIcon[i] = string.Empty;
			suitBrokenByName[i] = string.Empty;
			suitBrokenById[i] = string.Empty;
		}
		
		stageScores = new int[Constant.stageStarScores.Length];
		
		// npc groups 0 to 7 (Constant.npcIdToGroup); types index the quest counters
		killQuestCount = new int[8];
		comboQuest1Count = new int[Constant.comboQuest1Type.Length];
		comboQuest2Count = new int[Constant.comboQuest2Type.Length];
		headshotComboQuest1Count = new int[Constant.headshotComboQuest1Type.Length];
		headshotComboQuest2Count = new int[Constant.headshotComboQuest2Type.Length];
		
		// [(int)AttackDirection][npc type]
		int _npcTypes = Constant.npcIdToGroup.Length;
		npcAppearCounts = new int[_npcTypes];
		npcHitSum = new int[(int)AttackDirection.StepUp+1][];
		npcFirstShotTimeData = new List<float>[npcHitSum.Length][];
		for (int i=0; i<npcHitSum.Length; ++i) {
			npcHitSum[i] = new int[_npcTypes];
			npcFirstShotTimeData[i] = new List<float>[_npcTypes];
			for (int j=0; j<_npcTypes; ++j) {
				npcFirstShotTimeData[i][j] = new List<float>();
			}
		}
		
		// trap types 0 to 12
		jumpChance = new float[13];
		slideChance = new float[13];
		for (int i=0; i<jumpChance.Length; ++i) {
			jumpChance[i] = 0.5f;
			slideChance[i] = 1f;
		}
	}

#region records
	/// <summary>
	/// The record of a friend (or any user id), read from disk the first time, blank if none.
	/// </summary>
	public static SavedData GetInstance(int _id) {
		SavedData _data = (SavedData)instances[_id];
		if (_data == null) {
			_data = LoadFromDisk("SavedData_" + _id);
			instances[_id] = _data;
		}
		return _data;
	}
	
	/// <summary>
	/// A friend's user id, or the revenge opponent's, makes that record the opponent and the AI
	/// player; any other number picks a sample player from UserBase, at the player's own level, and
	/// the AI uses Instance.
	/// </summary>
	public static void AssignOpponent(int _opponent) {
		if (Array.IndexOf(Instance.friendId, _opponent) >= 0 || (Instance.isRevengeStage && _opponent == Instance.currentRevengeOpponent)) {
			tankIndex = _opponent;
			Opponent = GetInstance(_opponent);
		}
		else {
			tankIndex = -1;
			int _i = Mathf.Abs(_opponent) % UserBase.names.Length;
			Opponent = new SavedData();
			Opponent.dataId = null;
			Opponent.name = UserBase.names[_i];
			Opponent.facebookIcon = UserBase.icons[_i];
			Opponent.currentLevel = Instance.currentLevel;
		}
	}
	
	public void Save() {
		SaveToDisk();
	}
	
	public void SaveToDisk() {
		// a sample opponent has no file
		if (dataId == null) {
			return;
		}
		Dictionary<string, string> _d = new Dictionary<string, string>();
		Sync(_d, true);
		DataSerializer.Serialize(dataId, _d);
	}
	
	static SavedData LoadFromDisk(string _dataId) {
		SavedData _data = new SavedData();
		_data.dataId = _dataId;
		Dictionary<string, string> _d = DataSerializer.Deserialize(_dataId);
		if (_d != null) {
			_data.Sync(_d, false);
		}
		return _data;
	}
	
	/// <summary>
	/// Writes the kept fields into _d, or reads them back from it.
	/// </summary>
	void Sync(Dictionary<string, string> _d, bool _save) {
		Sync(_d, _save, "name", ref name);
		Sync(_d, _save, "facebookIcon", ref facebookIcon);
		Sync(_d, _save, "friendCode", ref friendCode);
		Sync(_d, _save, "currentLevel", ref currentLevel);
		Sync(_d, _save, "currentExp", ref currentExp);
		Sync(_d, _save, "friendId", ref friendId);
		Sync(_d, _save, "lastAssistTime", ref lastAssistTime);
		Sync(_d, _save, "coins", ref coins);
		Sync(_d, _save, "iapCoins", ref iapCoins);
		Sync(_d, _save, "currentSuit", ref currentSuit);
		Sync(_d, _save, "suits", ref suits);
		Sync(_d, _save, "suitPieces", ref suitPieces);
		Sync(_d, _save, "suitHpLevels", ref suitHpLevels);
		Sync(_d, _save, "suitPwLevels", ref suitPwLevels);
		Sync(_d, _save, "suitAmmoLevels", ref suitAmmoLevels);
		Sync(_d, _save, "suitSkillLevels", ref suitSkillLevels);
		Sync(_d, _save, "suitBroken", ref suitBroken);
		Sync(_d, _save, "suitBrokenByIcon", ref suitBrokenByIcon);
		Sync(_d, _save, "suitBrokenByName", ref suitBrokenByName);
		Sync(_d, _save, "suitBrokenById", ref suitBrokenById);
		Sync(_d, _save, "stageUnlocked", ref stageUnlocked);
		Sync(_d, _save, "currentStage", ref currentStage);
		Sync(_d, _save, "stageScores", ref stageScores);
		Sync(_d, _save, "shield", ref shield);
		Sync(_d, _save, "lightning", ref lightning);
		Sync(_d, _save, "lightningUsed", ref lightningUsed);
		Sync(_d, _save, "comboMax", ref comboMax);
		Sync(_d, _save, "killQuest", ref killQuest);
		Sync(_d, _save, "killQuestCount", ref killQuestCount);
		Sync(_d, _save, "comboQuest1", ref comboQuest1);
		Sync(_d, _save, "comboQuest1Count", ref comboQuest1Count);
		Sync(_d, _save, "comboQuest2", ref comboQuest2);
		Sync(_d, _save, "comboQuest2Count", ref comboQuest2Count);
		Sync(_d, _save, "headshotComboQuest1", ref headshotComboQuest1);
		Sync(_d, _save, "headshotComboQuest1Count", ref headshotComboQuest1Count);
		Sync(_d, _save, "headshotComboQuest2", ref headshotComboQuest2);
		Sync(_d, _save, "headshotComboQuest2Count", ref headshotComboQuest2Count);
		Sync(_d, _save, "hpQuestCount", ref hpQuestCount);
		Sync(_d, _save, "powerQuestCount", ref powerQuestCount);
		Sync(_d, _save, "ammoQuestCount", ref ammoQuestCount);
		Sync(_d, _save, "skillQuestCount", ref skillQuestCount);
		Sync(_d, _save, "gearQuestCount", ref gearQuestCount);
		Sync(_d, _save, "gearMaxQuestCount", ref gearMaxQuestCount);
		Sync(_d, _save, "headshotQuestCount", ref headshotQuestCount);
		Sync(_d, _save, "fastGunnerQuestCount", ref fastGunnerQuestCount);
		Sync(_d, _save, "npcAppearCounts", ref npcAppearCounts);
		for (int i=0; i<npcHitSum.Length; ++i) {
			Sync(_d, _save, "npcHitSum" + i, ref npcHitSum[i]);
			Sync(_d, _save, "npcFirstShotTime" + i, npcFirstShotTimeData[i]);
		}
		Sync(_d, _save, "enemyAttackCount", ref enemyAttackCount);
		Sync(_d, _save, "iStyleKill", ref iStyleKill);
		Sync(_d, _save, "iHit", ref iHit);
		Sync(_d, _save, "iTargetHitted", ref iTargetHitted);
		Sync(_d, _save, "iBossArmorBrokenByMe", ref iBossArmorBrokenByMe);
		Sync(_d, _save, "assistType", ref assistType);
		Sync(_d, _save, "jumpChance", ref jumpChance);
		Sync(_d, _save, "slideChance", ref slideChance);
	}
	
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref string _value) {
		if (_save) {
			_d[_key] = _value == null ? string.Empty : _value;
		}
		else if (_d.ContainsKey(_key)) {
			_value = _d[_key];
		}
	}
	
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref int _value) {
		string _s = _value.ToString(CultureInfo.InvariantCulture);
		Sync(_d, _save, _key, ref _s);
		_value = int.Parse(_s, CultureInfo.InvariantCulture);
	}
	
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref float _value) {
		string _s = _value.ToString("R", CultureInfo.InvariantCulture);
		Sync(_d, _save, _key, ref _s);
		_value = float.Parse(_s, CultureInfo.InvariantCulture);
	}
	
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref DateTime _value) {
		string _s = _value.Ticks.ToString(CultureInfo.InvariantCulture);
		Sync(_d, _save, _key, ref _s);
		_value = new DateTime(long.Parse(_s, CultureInfo.InvariantCulture));
	}
	
	// Arrays are kept as their elements joined by commas (strings by new lines). A longer saved
	// array grows the field; a shorter one fills its start.
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref string[] _value) {
		SyncList(_d, _save, _key, ref _value, '\n');
	}
	
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref int[] _value) {
		string[] _s = Array.ConvertAll(_value, x => x.ToString(CultureInfo.InvariantCulture));
		SyncList(_d, _save, _key, ref _s, ',');
		if (!_save) {
			_value = Array.ConvertAll(_s, x => int.Parse(x, CultureInfo.InvariantCulture));
		}
	}
	
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref float[] _value) {
		string[] _s = Array.ConvertAll(_value, x => x.ToString("R", CultureInfo.InvariantCulture));
		SyncList(_d, _save, _key, ref _s, ',');
		if (!_save) {
			_value = Array.ConvertAll(_s, x => float.Parse(x, CultureInfo.InvariantCulture));
		}
	}
	
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, ref bool[] _value) {
		string[] _s = Array.ConvertAll(_value, x => x ? "1" : "0");
		SyncList(_d, _save, _key, ref _s, ',');
		if (!_save) {
			_value = Array.ConvertAll(_s, x => x == "1");
		}
	}
	
	// the times of each npc type joined by commas, the npc types by semicolons
	static void Sync(Dictionary<string, string> _d, bool _save, string _key, List<float>[] _value) {
		if (_save) {
			string[] _types = new string[_value.Length];
			for (int i=0; i<_value.Length; ++i) {
				_types[i] = string.Join(",", Array.ConvertAll(_value[i].ToArray(), x => x.ToString("R", CultureInfo.InvariantCulture)));
			}
			_d[_key] = string.Join(";", _types);
		}
		else if (_d.ContainsKey(_key)) {
			string[] _types = _d[_key].Split(';');
			for (int i=0; i<_types.Length && i<_value.Length; ++i) {
				_value[i].Clear();
				if (_types[i] != string.Empty) {
					foreach (string _t in _types[i].Split(',')) {
						_value[i].Add(float.Parse(_t, CultureInfo.InvariantCulture));
					}
				}
			}
		}
	}
	
	static void SyncList(Dictionary<string, string> _d, bool _save, string _key, ref string[] _value, char _separator) {
		if (_save) {
			_d[_key] = string.Join(_separator.ToString(), _value);
		}
		else if (_d.ContainsKey(_key)) {
			string[] _parts = _d[_key] == string.Empty ? new string[0] : _d[_key].Split(_separator);
			if (_parts.Length > _value.Length) {
				Array.Resize(ref _value, _parts.Length);
			}
			Array.Copy(_parts, _value, _parts.Length);
		}
	}
#endregion

#region AP and CP
	public static int GetApMax() {
		return apMax;
	}
	
	public static void InitAP() {
		ap = PlayerPrefs.GetInt("AP", apMax);
		apTime = ReadTime("APTime");
		apLoaded = true;
		AddAPIfTimeUp();
	}
	
	/// <summary>
	/// Counts the points earned since the last one and sets timeRemainOfAp; true if any.
	/// </summary>
	public static bool AddAPIfTimeUp() {
		if (!apLoaded) {
			InitAP();
		}
		DateTime _now = DateTime.Now;
		// a full bar earns nothing, and the wait starts when it is spent
		if (ap >= apMax) {
			apTime = _now;
			timeRemainOfAp = TimeSpan.Zero;
			return false;
		}
		int _points = (int)((_now - apTime).TotalMinutes / apMinutes);
		if (_points > 0) {
			ap = Mathf.Min(ap + _points, apMax);
			apTime = ap >= apMax ? _now : apTime.AddMinutes(_points * apMinutes);
			SaveAP();
		}
		timeRemainOfAp = ap >= apMax ? TimeSpan.Zero : apTime.AddMinutes(apMinutes) - _now;
		return _points > 0;
	}
	
	/// <summary>
	/// Spends the stage's AP (Constant.stageAps); false, spending nothing, when AP is short.
	/// _afterRefill marks the spend that follows a bought refill; the rule is the same.
	/// </summary>
	public static bool ConsumeAP(int _stage, bool _afterRefill) {
		AddAPIfTimeUp();
		int _cost = Constant.stageAps[_stage];
		if (ap < _cost) {
			return false;
		}
		ap -= _cost;
		SaveAP();
		AddAPIfTimeUp();
		return true;
	}
	
	public static void RechargeAP() {
		AddAPIfTimeUp();
		ap = apMax;
		SaveAP();
		AddAPIfTimeUp();
	}
	
	/// <summary>
	/// One AP point sent by a friend, up to the full bar.
	/// </summary>
	public static void AddAP() {
		AddAPIfTimeUp();
		ap = Mathf.Min(ap + 1, apMax);
		SaveAP();
		AddAPIfTimeUp();
	}
	
	public static void InitCP() {
		cp = PlayerPrefs.GetInt("CP", cpMax);
		cpTime = ReadTime("CPTime");
		cpLoaded = true;
		AddCPIfTimeUp();
	}
	
	/// <summary>
	/// True on the call that adds a point.
	/// </summary>
	public static bool AddCPIfTimeUp() {
		if (!cpLoaded) {
			InitCP();
		}
		DateTime _now = DateTime.Now;
		if (cp >= cpMax) {
			cpTime = _now;
			return false;
		}
		int _points = (int)((_now - cpTime).TotalMinutes / cpMinutes);
		if (_points > 0) {
			cp = Mathf.Min(cp + _points, cpMax);
			cpTime = cp >= cpMax ? _now : cpTime.AddMinutes(_points * cpMinutes);
			SaveCP();
		}
		return _points > 0;
	}
	
	/// <summary>
	/// Spends one CP for an event stage; false, spending nothing, when there is none.
	/// </summary>
	public static bool ConsumeCP() {
		AddCPIfTimeUp();
		if (cp < 1) {
			return false;
		}
		cp--;
		SaveCP();
		return true;
	}
	
	public static void RechargeCP() {
		AddCPIfTimeUp();
		cp = cpMax;
		cpTime = DateTime.Now;
		SaveCP();
	}
	
	static void SaveAP() {
		PlayerPrefs.SetInt("AP", ap);
		PlayerPrefs.SetString("APTime", apTime.Ticks.ToString(CultureInfo.InvariantCulture));
	}
	
	static void SaveCP() {
		PlayerPrefs.SetInt("CP", cp);
		PlayerPrefs.SetString("CPTime", cpTime.Ticks.ToString(CultureInfo.InvariantCulture));
	}
	
	static DateTime ReadTime(string _key) {
		string _ticks = PlayerPrefs.GetString(_key, string.Empty);
		if (_ticks == string.Empty) {
			return DateTime.Now;
		}
		return new DateTime(long.Parse(_ticks, CultureInfo.InvariantCulture));
	}
#endregion

#region quests
	public int CurrentSkillLevel() {
		return suitSkillLevels[currentSuit];
	}
	
	/// <summary>
	/// Moves each quest line past a finished quest, paying Constant.questRewardCoins. A kill quest
	/// needs its count of kills in its npc group, a combo quest its combo once, a headshot combo
	/// quest its combo the set number of times.
	/// </summary>
	public void CheckQuestCompleted() {
		if (killQuest < Constant.killQuests.Length) {
			int _group = Constant.killQuestNpcGroup[killQuest];
			if (killQuestCount[_group] >= Constant.killQuests[killQuest]) {
				killQuestCount[_group] = 0;
				killQuest++;
				coins += Constant.questRewardCoins;
			}
		}
		if (comboQuest1 < Constant.comboQuest1Min.Length && comboQuest1Count[Constant.comboQuest1Type[comboQuest1]] > 0) {
			comboQuest1++;
			coins += Constant.questRewardCoins;
		}
		if (comboQuest2 < Constant.comboQuest2Min.Length && comboQuest2Count[Constant.comboQuest2Type[comboQuest2]] > 0) {
			comboQuest2++;
			coins += Constant.questRewardCoins;
		}
		if (headshotComboQuest1 < Constant.headshotComboQuest1.Length
			&& headshotComboQuest1Count[Constant.headshotComboQuest1Type[headshotComboQuest1]] >= Constant.headshotComboQuest1[headshotComboQuest1]) {
			headshotComboQuest1++;
			coins += Constant.questRewardCoins;
		}
		if (headshotComboQuest2 < Constant.headshotComboQuest2.Length
			&& headshotComboQuest2Count[Constant.headshotComboQuest2Type[headshotComboQuest2]] >= Constant.headshotComboQuest2[headshotComboQuest2]) {
			headshotComboQuest2++;
			coins += Constant.questRewardCoins;
		}
	}
#endregion

#region AI player timing
	/// <summary>
	/// Seconds between shots: the more hits this record landed per npc seen, the shorter.
	/// </summary>
	public float GetTimeBetweenShot() {
		int _seen = 0;
		int _hits = 0;
		for (int i=0; i<npcAppearCounts.Length; ++i) {
			_seen += npcAppearCounts[i];
			for (int j=0; j<npcHitSum.Length; ++j) {
				_hits += npcHitSum[j][i];
			}
		}
		if (_hits == 0) {
			return 1f;
		}
		return Mathf.Clamp((float)_seen / _hits, 0.3f, 1f);
	}
	
	/// <summary>
	/// Distance before a trap at which the AI player jumps or slides.
	/// </summary>
	public float GetActionDistanceFromTrap(int _trapType) {
		return 3f;
	}
	
	/// <summary>
	/// Average seconds from an npc's appearance to this record's first hit on that npc type and
	/// direction; 1 with nothing learned.
	/// </summary>
	public float GetShootTimeRelativeToNpcAppear(Npc _npc) {
		List<float> _times = npcFirstShotTimeData[(int)_npc.attackDirection][_npc.npcType];
		if (_times.Count == 0) {
			return 1f;
		}
		float _sum = 0;
		foreach (float _t in _times) {
			_sum += _t;
		}
		return _sum / _times.Count;
	}
	
	/// <summary>
	/// The quickest of those first hits; 1 with nothing learned.
	/// </summary>
	public float GetNpcFirstShotTime(Npc _npc) {
		List<float> _times = npcFirstShotTimeData[(int)_npc.attackDirection][_npc.npcType];
		if (_times.Count == 0) {
			return 1f;
		}
		float _min = _times[0];
		foreach (float _t in _times) {
			_min = Mathf.Min(_min, _t);
		}
		return _min;
	}
#endregion

#region inbox
	public static void AddProcessedMessage(string _messageId) {
		if (!processedMessages.Contains(_messageId)) {
			processedMessages.Add(_messageId);
		}
	}
	
	public static void AddProcessedFriendRequest(string _fid) {
		if (!processedFriendRequests.Contains(_fid)) {
			processedFriendRequests.Add(_fid);
		}
		SaveProcessedMessages();
	}
	
	/// <summary>
	/// A message deleted here whose deletion the server has not confirmed yet.
	/// </summary>
	public static void StoreMessageToDelete(int _messageId) {
		string _id = _messageId.ToString();
		if (!messagesToDelete.Contains(_id)) {
			messagesToDelete.Add(_id);
		}
	}
	
	public static void RemoveMessageToDelete(int _messageId) {
		messagesToDelete.Remove(_messageId.ToString());
	}
	
	public static void SaveProcessedMessages() {
		PlayerPrefs.SetString("ProcessedMessages", string.Join(",", processedMessages.ToArray()));
		PlayerPrefs.SetString("ProcessedFriendRequests", string.Join(",", processedFriendRequests.ToArray()));
		PlayerPrefs.SetString("MessagesToDelete", string.Join(",", messagesToDelete.ToArray()));
	}
	
	static List<string> ReadList(string _key) {
		string _s = PlayerPrefs.GetString(_key, string.Empty);
		if (_s == string.Empty) {
			return new List<string>();
		}
		return new List<string>(_s.Split(','));
	}
#endregion
}
