using System;
using System.Collections.Generic;
using UnityEngine;

// The player's save data. Saved values are read from and written to SaveData on every access,
// so a fresh instance, or one that outlives SaveData.DeleteAll, always sees the store; the
// per-fight values live in the instance only. The team, the active lineup and the reserve are
// lists of uids; each member saves itself under its uid, and one CharacterData object stands
// for each member while this instance lives.
public class PlayerDataController {

	public enum MatchType { MainTarget, Challenge, MatchFight, DailyQuest }

	const int MAX_TEAM_MEMBERS = 18;	// the edit team screen has two rows of nine
	const int MAX_ACTIVE_MEMBERS = 3;	// the fight takes three members at most
	const int STAGE_AREA_COUNT = 8;
	const int STARTING_CASH = 5000;
	const int STARTING_GOLD = 20;
	const float EXP_PER_USER_LEVEL = 100f;
	const char LIST_SEPARATOR = '|';

	const string GANG_INDEX = "GANGINDEX";
	const string TEAM_MEMBERS = "TEAMMEMBERS";
	const string ACTIVE_TEAM_MEMBERS = "ACTIVETEAMMEMBERS";
	const string RESERVE_MEMBERS = "RESERVEMEMBERS";
	const string CASH = "CASH";
	const string GOLD = "GOLD";
	const string USER_LEVEL = "USERLEVEL";
	const string USER_EXP = "USEREXP";
	const string IS_TUTORIAL = "ISTUTORIAL";
	const string IS_STAGE0 = "ISSTAGE0";
	const string STAGE_LEVEL = "STAGELEVEL";
	const string STAGE_ARRANGEMENTS = "STAGEARRANGEMENTS";
	const string LATEST_MAP_POINT_INDEX = "LATESTMAPPOINTINDEX";
	const string IS_NEW_DISTRICT = "ISNEWDISTRICT";
	const string DAILY_MATCH_TIME = "DAILYMATCHTIME";
	const string STAT_BONUS_MULTIPLIER = "STATBONUSMULTIPLIER";
	const string GACHA_STAT_PREFIX = "GACHASTAT_";
	const string UNLOCKABLE_PREFIX = "UNLOCKABLE_";
	const string BGM_STATE = "BGMSTATE";
	const string SFX_STATE = "SFXSTATE";
	const string VIBRATION_STATE = "VIBRATIONSTATE";
	const string SENSITIVITY = "SENSITIVITY";
	const string EXERCISE_PROGRESS = "EXERCISEPROGRESS";
	const string CURRENT_EXERCISES = "CURRENTEXERCISES";
	const string EXERCISE_COOLDOWNS = "EXERCISECOOLDOWNS";
	const string UNLOCKABLES_PATH = "TextAssets/UnlockableCharactersListing";

	static PlayerDataController _instance = null;
	public static PlayerDataController instance { get { return _instance ?? (_instance = new PlayerDataController()); } set { _instance = value; } }

	SaveData saveData { get { return SaveData.instance; } }

	Dictionary<string, CharacterData> _members = new Dictionary<string, CharacterData>();
	List<string> _unlockableNames;

	public bool isGDAPMode = false;
	public MatchType matchType = MatchType.MainTarget;
	public int enemyBossIndex = -1;
	public int currentFightReward = 0;
	public int currentFightCost = 0;
	public int helperIndex = -1;
	public bool didRetryGameScene = false;
	public int continueAdViewCount = 0;
	public float adsStatBonusMultiplier = 1f;
	public bool didLevelUp = false;

	// Choosing a gang starts the team over with the gang's leader as its first, main and active
	// member, and fixes the district opponents.
	public int gangIndex {
		get { return saveData.GetInt(GANG_INDEX, -1); }
		set {
			// Choosing the same gang again keeps its team, unless there is none.
			if (value == gangIndex && (value < 0 || GetTeamMembersCount > 0)) return;
			ClearTeam();
			saveData.SetInt(GANG_INDEX, value);
			if (value < 0) return;
			AddMember(CharacterListingData.instance.CreateCharacter(value, GetRandomUID(), null));
			ArrangeStages(value);
		}
	}

	void ClearTeam () {
		foreach (string uid in kTeamMembers) CharacterData.Delete(uid);
		foreach (string uid in GetStringList(RESERVE_MEMBERS)) CharacterData.Delete(uid);
		_members.Clear();
		SetStringList(TEAM_MEMBERS, null);
		SetStringList(ACTIVE_TEAM_MEMBERS, null);
		SetStringList(RESERVE_MEMBERS, null);
		saveData.DeleteKey(STAGE_ARRANGEMENTS);
	}

	// One opponent gang per area 1..8, never the player's gang nor 11 and 12.
	int[] ArrangeStages (int gang) {
		List<int> order = StaticUtilities.GetRandomNonRepeatingNumbers(0, 13, 11, 12, gang);
		int[] arrangements = order.GetRange(0, Mathf.Min(STAGE_AREA_COUNT, order.Count)).ToArray();
		SetIntList(STAGE_ARRANGEMENTS, new List<int>(arrangements));
		return arrangements;
	}

	public int[] stageArrangements {
		get {
			List<int> saved = GetIntList(STAGE_ARRANGEMENTS);
			return saved.Count > 0 ? saved.ToArray() : ArrangeStages(gangIndex);
		}
	}

	// Team

	public List<string> kTeamMembers { get { return GetStringList(TEAM_MEMBERS); } }

	public List<string> kActiveTeamMembers {
		get { return GetStringList(ACTIVE_TEAM_MEMBERS); }
		set {
			List<string> team = kTeamMembers;
			List<string> active = new List<string>();
			foreach (string uid in value) {
				if (team.Contains(uid) && !active.Contains(uid)) active.Add(uid);
			}
			SetStringList(ACTIVE_TEAM_MEMBERS, active);
		}
	}

	CharacterData LoadMember (string uid) {
		CharacterData cdata;
		if (!_members.TryGetValue(uid, out cdata)) {
			cdata = CharacterData.Load(uid);
			if (cdata != null) _members[uid] = cdata;
		}
		return cdata;
	}

	public CharacterData GetMember (int index) { return LoadMember(kTeamMembers[index]); }
	public int GetTeamMembersCount { get { return kTeamMembers.Count; } }

	public CharacterData GetActiveMember (int index) { return LoadMember(kActiveTeamMembers[index]); }
	public int GetActiveMembersCount { get { return kActiveTeamMembers.Count; } }
	public bool IsActiveMember (CharacterData cdata) { return cdata != null && kActiveTeamMembers.Contains(cdata.uid); }
	public int IndexOfActiveMember (CharacterData cdata) { return cdata == null ? -1 : kActiveTeamMembers.IndexOf(cdata.uid); }

	public CharacterData GetReserveMember (int index) { return LoadMember(GetStringList(RESERVE_MEMBERS)[index]); }
	public int GetReserveMembersCount { get { return GetStringList(RESERVE_MEMBERS).Count; } }

	// The first active member leads the fight.
	public CharacterData GetMainMember {
		get {
			if (GetActiveMembersCount > 0) return GetActiveMember(0);
			return GetTeamMembersCount > 0 ? GetMember(0) : null;
		}
	}

	// The first team member is the gang leader; before any team exists, the chosen gang's
	// catalogue leader (null with no gang).
	public CharacterData GetDefaultGangLeader () {
		if (GetTeamMembersCount > 0) return GetMember(0);
		int gang = gangIndex;
		return gang < 0 ? null : CharacterListingData.instance.GetCharacterByIndex(gang);
	}

	// A new member joins the team, and the active lineup while it has room; with a full team
	// it waits in the reserve.
	public void AddMember (CharacterData cdata) {
		if (cdata == null) return;
		if (string.IsNullOrEmpty(cdata.uid)) cdata.uid = GetRandomUID();
		cdata.autoSave = true;
		cdata.Save();
		_members[cdata.uid] = cdata;

		List<string> team = kTeamMembers;
		if (team.Contains(cdata.uid)) return;
		if (team.Count >= MAX_TEAM_MEMBERS) {
			List<string> reserve = GetStringList(RESERVE_MEMBERS);
			if (!reserve.Contains(cdata.uid)) reserve.Add(cdata.uid);
			SetStringList(RESERVE_MEMBERS, reserve);
			return;
		}
		team.Add(cdata.uid);
		SetStringList(TEAM_MEMBERS, team);
		List<string> active = kActiveTeamMembers;
		if (active.Count < MAX_ACTIVE_MEMBERS) {
			active.Add(cdata.uid);
			SetStringList(ACTIVE_TEAM_MEMBERS, active);
		}
	}

	// Removing the last active member puts the leader back in the lineup.
	public void RemoveMember (CharacterData cdata) {
		if (cdata == null) return;
		List<string> team = kTeamMembers;
		List<string> active = kActiveTeamMembers;
		team.Remove(cdata.uid);
		active.Remove(cdata.uid);
		if (active.Count == 0 && team.Count > 0) active.Add(team[0]);
		SetStringList(TEAM_MEMBERS, team);
		SetStringList(ACTIVE_TEAM_MEMBERS, active);
		ForgetMember(cdata.uid);
	}

	public void RemoveReserveMember (CharacterData cdata) {
		if (cdata == null) return;
		List<string> reserve = GetStringList(RESERVE_MEMBERS);
		reserve.Remove(cdata.uid);
		SetStringList(RESERVE_MEMBERS, reserve);
		ForgetMember(cdata.uid);
	}

	void ForgetMember (string uid) {
		CharacterData.Delete(uid);
		_members.Remove(uid);
	}

	// Sixteen hex digits, not yet used by any saved or loaded character.
	public string GetRandomUID () {
		const string digits = "0123456789abcdef";
		while (true) {
			char[] uid = new char[16];
			for (int i = 0; i < uid.Length; ++i) uid[i] = digits[UnityEngine.Random.Range(0, digits.Length)];
			string result = new string(uid);
			if (!CharacterData.IsSaved(result) && !_members.ContainsKey(result)) return result;
		}
	}

	// Money and progress

	public int cash { get { return saveData.GetInt(CASH, STARTING_CASH); } set { saveData.SetInt(CASH, value); } }
	public int gold { get { return saveData.GetInt(GOLD, STARTING_GOLD); } set { saveData.SetInt(GOLD, value); } }

	public int userLevel { get { return saveData.GetInt(USER_LEVEL, 1); } set { saveData.SetInt(USER_LEVEL, Mathf.Max(1, value)); } }
	public float userExp { get { return saveData.GetFloat(USER_EXP, 0f); } set { saveData.SetFloat(USER_EXP, Mathf.Max(0f, value)); } }
	public float currentLevelRequiredExp { get { return EXP_PER_USER_LEVEL * userLevel; } }
	public float currentExpRatio { get { return Mathf.Clamp01(userExp / currentLevelRequiredExp); } }

	// didLevelUp tells whether this gain raised the level.
	public void AddUserExp (float exp) {
		int level = userLevel;
		float total = userExp + Mathf.Max(0f, exp);
		didLevelUp = false;
		while (total >= EXP_PER_USER_LEVEL * level) {
			total -= EXP_PER_USER_LEVEL * level;
			++level;
			didLevelUp = true;
		}
		userLevel = level;
		userExp = total;
	}

	public bool isTutorial { get { return saveData.GetBool(IS_TUTORIAL, true); } set { saveData.SetBool(IS_TUTORIAL, value); } }
	public bool isStage0 { get { return saveData.GetBool(IS_STAGE0, true); } set { saveData.SetBool(IS_STAGE0, value); } }
	public int stageLevel { get { return saveData.GetInt(STAGE_LEVEL, 0); } set { saveData.SetInt(STAGE_LEVEL, value); } }
	public int latestMapPointIndex { get { return saveData.GetInt(LATEST_MAP_POINT_INDEX, -1); } set { saveData.SetInt(LATEST_MAP_POINT_INDEX, value); } }
	public bool isNewDistrict { get { return saveData.GetBool(IS_NEW_DISTRICT, false); } set { saveData.SetBool(IS_NEW_DISTRICT, value); } }
	// The stage being fought is past the cleared ones: stage number stageLevel + 1 is the next.
	public bool isLatestStage {
		get {
			Stage stage = StageListingData.instance.GetCurrentStage();
			return stage != null && stage.trueStageIndex > stageLevel;
		}
	}

	public DateTime dailyMatchTime {
		get {
			long binary;
			return long.TryParse(saveData.GetString(DAILY_MATCH_TIME), out binary) ? DateTime.FromBinary(binary) : DateTime.MinValue;
		}
		set { saveData.SetString(DAILY_MATCH_TIME, value.ToBinary().ToString()); }
	}

	// The daily stat reward; its start time is kept by DailyRewardManager.
	public float statBonusMultipler { get { return saveData.GetFloat(STAT_BONUS_MULTIPLIER, 1f); } set { saveData.SetFloat(STAT_BONUS_MULTIPLIER, value); } }

	// The permanent gambling bonus of a stat, on every troop.
	public float GetGachaStat (CharacterData.StatType type) { return saveData.GetFloat(GACHA_STAT_PREFIX + type, 0f); }
	public void SetGachaStat (CharacterData.StatType type, float value) { saveData.SetFloat(GACHA_STAT_PREFIX + type, value); }

	// Main menu

	// Whether each unlockable of the listing is bought, by name.
	public Dictionary<string, bool> mainmenuUnlockableCharacterMap {
		get {
			if (_unlockableNames == null) {
				_unlockableNames = new List<string>();
				string[] lines = (Resources.Load(UNLOCKABLES_PATH) as TextAsset).text.Split('\n');
				for (int i = 1; i < lines.Length; ++i) _unlockableNames.Add(lines[i].Split(',')[0]);
			}
			Dictionary<string, bool> map = new Dictionary<string, bool>();
			foreach (string name in _unlockableNames) map[name] = saveData.GetBool(UNLOCKABLE_PREFIX + name, false);
			return map;
		}
	}

	public void SetUnlockMainMenuUnlockable (string name, bool isUnlocked) {
		saveData.SetBool(UNLOCKABLE_PREFIX + name, isUnlocked);
	}

	public string GetMainMenuScenePrefabPath (int gangIndex) {
		CharacterListingData listing = CharacterListingData.instance;
		return listing.mainMenuScenePrefabPrefix + listing.GetCharacterByIndex(gangIndex).modelName;
	}

	public string GetMainMenuScenePrefabPathDefaultGang () {
		return GetMainMenuScenePrefabPath(gangIndex);
	}

	// Settings

	public bool bgmState { get { return saveData.GetBool(BGM_STATE, true); } set { saveData.SetBool(BGM_STATE, value); } }
	public bool sfxState { get { return saveData.GetBool(SFX_STATE, true); } set { saveData.SetBool(SFX_STATE, value); } }
	public bool vibrationState { get { return saveData.GetBool(VIBRATION_STATE, true); } set { saveData.SetBool(VIBRATION_STATE, value); } }
	public int sensitivity { get { return saveData.GetInt(SENSITIVITY, 3); } set { saveData.SetInt(SENSITIVITY, Mathf.Clamp(value, 1, 5)); } }

	// Exercises: progress per exercise, the exercises on offer, and their cooldown ends.

	public List<int> exerciseProgress { get { return GetIntList(EXERCISE_PROGRESS); } set { SetIntList(EXERCISE_PROGRESS, value); } }
	public List<int> currentExercises { get { return GetIntList(CURRENT_EXERCISES); } set { SetIntList(CURRENT_EXERCISES, value); } }
	public List<string> exerciseCooldowns { get { return GetStringList(EXERCISE_COOLDOWNS); } set { SetStringList(EXERCISE_COOLDOWNS, value); } }

	// Wipes the save and starts a new session.
	public void ResetData () {
		saveData.DeleteAll();
		_members.Clear();
		isGDAPMode = false;
		matchType = MatchType.MainTarget;
		enemyBossIndex = -1;
		currentFightReward = 0;
		currentFightCost = 0;
		helperIndex = -1;
		didRetryGameScene = false;
		continueAdViewCount = 0;
		adsStatBonusMultiplier = 1f;
		didLevelUp = false;
	}

	List<string> GetStringList (string key) {
		string saved = saveData.GetString(key);
		return saved.Length == 0 ? new List<string>() : new List<string>(saved.Split(LIST_SEPARATOR));
	}

	void SetStringList (string key, List<string> list) {
		saveData.SetString(key, list == null ? string.Empty : string.Join(LIST_SEPARATOR.ToString(), list.ToArray()));
	}

	List<int> GetIntList (string key) {
		List<int> list = new List<int>();
		foreach (string item in GetStringList(key)) list.Add(int.Parse(item));
		return list;
	}

	void SetIntList (string key, List<int> list) {
		saveData.SetString(key, list == null ? string.Empty : string.Join(LIST_SEPARATOR.ToString(), list.ToArray()));
	}
}
