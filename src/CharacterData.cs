/*
 * Holds one fighter's identity, level, experience and two per-stat arrays: base values and bought
 * upgrade partitions. The shown stats come from these arrays, the catalogue's stat rules, the user
 * level and the gacha bonus. Upgrades are capped at partitions per level times the level. Setters
 * pass through AutoSave, which writes the whole record under a uid key only when autoSave is set,
 * and Load sets that flag.
 */
using System;
using System.Globalization;
using UnityEngine;

// One fighter. Its base stats come from the catalogue and grow with the user level and the gacha
// bonus; on top of them come the upgrades bought in partitions, at most
// upgradePartitionsPerLevel × level per stat. A member saves itself under its uid.
public class CharacterData {

	public enum StatType { Attack, Defence, Health, Stamina, Loyalty, Bravery }

	const string SAVE_KEY_PREFIX = "CHARACTERDATA_";
	const float EXP_PER_LEVEL = 10f;
	/// <summary>
	/// Sizes both stat arrays and the save layout; stats are indexed by (int)StatType, which relies
	/// on the enum's default 0-based values.
	/// </summary>
	static readonly int STAT_COUNT = Enum.GetValues(typeof(StatType)).Length;

	public string characterName;
	public string characterFirstName;
	public string alterName;
	public string userName;
	public string modelName;
	public int index;
	public string uid = string.Empty;
	public DBGender gender;

	public int prevLevel = 1;
	public bool didLevelUp = false;
	/// <summary>
	/// Off for new and copied members, so building them writes nothing until Save is called.
	/// </summary>
	public bool autoSave = false;

	int _level = 1;
	float _exp = 0f;
	float[] _baseStats = new float[STAT_COUNT];
	float[] _statUpgrades = new float[STAT_COUNT];

	public CharacterData () {}

	/// <summary>
	/// The stat arrays are cloned, so the copy never shares stats with its source, such as a
	/// catalogue row. prevLevel starts at the source level, while autoSave and didLevelUp keep
	/// their defaults.
	/// </summary>
	public CharacterData (CharacterData source) {
		characterName = source.characterName;
		characterFirstName = source.characterFirstName;
		alterName = source.alterName;
		userName = source.userName;
		modelName = source.modelName;
		index = source.index;
		uid = source.uid;
		gender = source.gender;
		_level = prevLevel = source._level;
		_exp = source._exp;
		_baseStats = (float[])source._baseStats.Clone();
		_statUpgrades = (float[])source._statUpgrades.Clone();
	}

	public int level {
		get { return _level; }
		set {
			// Levels below 1 become 1, so currentLevelRequiredExp stays positive and the AddXP
			// loop ends.
			_level = Mathf.Max(1, value);
			AutoSave();
		}
	}

	public float exp {
		get { return _exp; }
		set {
			_exp = Mathf.Max(0f, value);
			AutoSave();
		}
	}

	public float currentLevelRequiredExp { get { return EXP_PER_LEVEL * _level; } }

	// Returns whether the level rose; prevLevel and didLevelUp tell the results screens.
	public bool AddXP (float xp) {
		prevLevel = _level;
		_exp += Mathf.Max(0f, xp);
		// Surplus carries through several levels: at level 2 with 5 exp, adding 30 gives 35, pays
		// 20 to reach level 3, and stops at 15 because level 3 needs 30.
		while (_exp >= currentLevelRequiredExp) {
			_exp -= currentLevelRequiredExp;
			++_level;
		}
		didLevelUp = _level > prevLevel;
		AutoSave();
		return didLevelUp;
	}

	public float GetBaseStat (StatType type) {
		return _baseStats[(int)type];
	}

	public void SetBaseStat (StatType type, float value) {
		_baseStats[(int)type] = value;
		AutoSave();
	}

	static CharacterListingData.StatDefault GetStatDefault (StatType type) {
		return CharacterListingData.instance.statDefaultsMap[type];
	}

	public float GetComputedBaseStatFromUserLevelWithGacha (StatType type) {
		PlayerDataController pdc = PlayerDataController.instance;
		int userLevel = pdc.userLevel;
		// With upgradeStatValue 2, growth 0.5 and user level 3 the bonus is (2 + 0.5 × 2) × 3 = 9,
		// added to the base stat and the gacha stat.
		return GetBaseStat(type) + GetStatDefault(type).GetUpgradeStatValue(userLevel) * userLevel + pdc.GetGachaStat(type);
	}

	public float GetStatUpgrade (StatType type) {
		return _statUpgrades[(int)type];
	}

	public float GetStatUpgradePartition (StatType type) {
		return Mathf.Floor(GetStatUpgrade(type));
	}

	public float GetStatPerStatUpgradePartition (StatType type) {
		return GetStatDefault(type).statPerPartition;
	}

	public float GetComputedUpgradeStat (StatType type) {
		return GetStatUpgrade(type) * GetStatPerStatUpgradePartition(type);
	}

	public float GetTotalComputedStatFromUserLevelWithGacha (StatType type) {
		return GetComputedBaseStatFromUserLevelWithGacha(type) + GetComputedUpgradeStat(type);
	}

	// Each partition bought costs more than the one before.
	public float GetStatUpgradePricePartition (StatType type) {
		CharacterListingData.StatDefault statDefault = GetStatDefault(type);
		// Stored upgrades may be fractional and only whole ones count: with basePrice 100,
		// pricePerPartition 20 and 2.5 stored, the price is 140.
		return statDefault.basePrice + statDefault.pricePerPartition * GetStatUpgradePartition(type);
	}

	public float GetMaxStatUpgradeFromCurrentLevel () {
		return CharacterListingData.instance.upgradePartitionsPerLevel * _level;
	}

	public bool IsStatUpgradeAvailable (StatType type) {
		return GetStatUpgrade(type) < GetMaxStatUpgradeFromCurrentLevel();
	}

	public void AddStatUpgrade (StatType type, float partitions) {
		// Negative partitions remove upgrades; the sum stays between 0 and the level's cap.
		_statUpgrades[(int)type] = Mathf.Clamp(GetStatUpgrade(type) + partitions, 0f, GetMaxStatUpgradeFromCurrentLevel());
		AutoSave();
	}

	public void ResetStatUpgrades () {
		Array.Clear(_statUpgrades, 0, _statUpgrades.Length);
		AutoSave();
	}

	// The stat against the most it could be at this level: the catalogue's top base stat with
	// the same user-level and gacha bonus, and every upgrade partition bought.
	public float GetCurrentLevelStatRatio (StatType type) {
		CharacterListingData.StatDefault statDefault = GetStatDefault(type);
		float bonus = GetComputedBaseStatFromUserLevelWithGacha(type) - GetBaseStat(type);
		// Example: base 40, maxBaseStat 50, bonus 10 and a cap of 6 partitions at 2 each give a
		// max of 72; with 3 partitions bought, the total is 56 and the ratio about 0.78.
		float max = Mathf.Max(statDefault.maxBaseStat, GetBaseStat(type)) + bonus + GetMaxStatUpgradeFromCurrentLevel() * statDefault.statPerPartition;
		return max > 0f ? Mathf.Clamp01(GetTotalComputedStatFromUserLevelWithGacha(type) / max) : 0f;
	}

	void AutoSave () {
		if (autoSave) Save();
	}

	public void Save () {
		if (string.IsNullOrEmpty(uid)) uid = PlayerDataController.instance.GetRandomUID();
		CultureInfo inv = CultureInfo.InvariantCulture;
		// Layout: index, five names, gender, level, exp, uid, then every base stat, then every
		// upgrade. Load reads the fields by position, so both must change together.
		string[] fields = new string[10 + STAT_COUNT * 2];
		fields[0] = index.ToString(inv);
		fields[1] = characterName;
		fields[2] = characterFirstName;
		fields[3] = alterName;
		fields[4] = userName;
		fields[5] = modelName;
		fields[6] = gender.ToString();
		fields[7] = _level.ToString(inv);
		// Round-trip format with the invariant culture keeps floats exact and the decimal
		// separator a dot.
		fields[8] = _exp.ToString("R", inv);
		fields[9] = uid;
		for (int i = 0; i < STAT_COUNT; ++i) {
			fields[10 + i] = _baseStats[i].ToString("R", inv);
			fields[10 + STAT_COUNT + i] = _statUpgrades[i].ToString("R", inv);
		}
		// Escaping turns commas inside names into %2C, so splitting on commas in Load gives back
		// the same fields; null names are saved as empty.
		for (int i = 0; i < fields.Length; ++i) fields[i] = Uri.EscapeDataString(fields[i] ?? string.Empty);
		SaveData.instance.SetString(SAVE_KEY_PREFIX + uid, string.Join(",", fields));
	}

	// Null when nothing is saved under that uid. A loaded member saves its own changes.
	public static CharacterData Load (string uid) {
		string saved = SaveData.instance.GetString(SAVE_KEY_PREFIX + uid);
		if (saved.Length == 0) return null;
		string[] fields = saved.Split(',');
		for (int i = 0; i < fields.Length; ++i) fields[i] = Uri.UnescapeDataString(fields[i]);
		CultureInfo inv = CultureInfo.InvariantCulture;
		CharacterData cdata = new CharacterData();
		// Fields are set directly, not through the setters, so loading writes nothing back;
		// autoSave is switched on only after every field is read.
		cdata.index = int.Parse(fields[0], inv);
		cdata.characterName = fields[1];
		cdata.characterFirstName = fields[2];
		cdata.alterName = fields[3];
		cdata.userName = fields[4];
		cdata.modelName = fields[5];
		cdata.gender = (DBGender)Enum.Parse(typeof(DBGender), fields[6]);
		cdata._level = cdata.prevLevel = int.Parse(fields[7], inv);
		cdata._exp = float.Parse(fields[8], inv);
		cdata.uid = fields[9];
		for (int i = 0; i < STAT_COUNT; ++i) {
			cdata._baseStats[i] = float.Parse(fields[10 + i], inv);
			cdata._statUpgrades[i] = float.Parse(fields[10 + STAT_COUNT + i], inv);
		}
		cdata.autoSave = true;
		return cdata;
	}

	public static bool IsSaved (string uid) {
		return SaveData.instance.HasKey(SAVE_KEY_PREFIX + uid);
	}

	public static void Delete (string uid) {
		SaveData.instance.DeleteKey(SAVE_KEY_PREFIX + uid);
	}
}
