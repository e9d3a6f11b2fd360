using System;
using System.Collections.Generic;
using UnityEngine;

// The fighter catalogue: one row per Leader, in the enum's order, and the stat rules. Every
// CharacterData it hands out is a fresh copy of a row.
public class CharacterListingData {

	const string TEXTASSET_PATH = "TextAssets/CharacterListing";
	const string STAT_DEFAULTS_PATH = "TextAssets/StatDefaultsListing";
	const string MINION_SUFFIX = "Minion";

	// The rules of one stat: the top catalogue value (for the stat bars), the per-level gain of the
	// user level, and what an upgrade partition gives and costs.
	public class StatDefault {
		public CharacterData.StatType type;
		public float maxBaseStat;
		public float upgradeStatValue;
		public float upgradeStatGrowth;
		public float statPerPartition;
		public float basePrice;
		public float pricePerPartition;

		// The gain per user level, itself growing with the level: at user level L the base stat
		// gets GetUpgradeStatValue(L) × L.
		public float GetUpgradeStatValue (int level) {
			return upgradeStatValue + upgradeStatGrowth * Mathf.Max(level - 1, 0);
		}
	}

	static CharacterListingData _instance = null;
	public static CharacterListingData instance { get { return _instance ?? (_instance = new CharacterListingData()); } set { _instance = value; } }

	List<CharacterData> _characters = new List<CharacterData>();
	Dictionary<string, CharacterData> _characterMap = new Dictionary<string, CharacterData>();
	Dictionary<CharacterData.StatType, StatDefault> _statDefaultsMap = new Dictionary<CharacterData.StatType, StatDefault>();

	int _defaultMinionCount;
	float _minionStatRatio;
	float _upgradePartitionsPerLevel;
	string _mainMenuCharacterPrefabPrefix;
	string _gameSceneCharacterPrefabPrefix;
	string _mainMenuScenePrefabPrefix;

	// Catalogue rows keyed by model name.
	public Dictionary<string, CharacterData> characterMap { get { return _characterMap; } }
	public Dictionary<CharacterData.StatType, StatDefault> statDefaultsMap { get { return _statDefaultsMap; } }
	public int defaultMinionCount { get { return _defaultMinionCount; } }
	public float upgradePartitionsPerLevel { get { return _upgradePartitionsPerLevel; } }
	public string mainMenuScenePrefabPrefix { get { return _mainMenuScenePrefabPrefix; } }

	private CharacterListingData () {
		Initialize();
	}

	// CharacterListing: row 0 names the global values of row 1, row 2 names the columns of the
	// fighter rows that follow (stat columns by StatType name). StatDefaultsListing: a header,
	// then one row per stat.
	private void Initialize () {
		string[] lines = (Resources.Load(TEXTASSET_PATH) as TextAsset).text.Split('\n');

		string[] baseValues = lines[1].Split(',');
		_defaultMinionCount = int.Parse(baseValues[0]);
		_minionStatRatio = float.Parse(baseValues[1], System.Globalization.CultureInfo.InvariantCulture);
		_upgradePartitionsPerLevel = float.Parse(baseValues[2], System.Globalization.CultureInfo.InvariantCulture);
		_mainMenuCharacterPrefabPrefix = baseValues[3];
		_gameSceneCharacterPrefabPrefix = baseValues[4];
		_mainMenuScenePrefabPrefix = baseValues[5];

		string[] columns = lines[2].Split(',');
		for (int i = 3; i < lines.Length; ++i) {
			string[] row = lines[i].Split(',');
			CharacterData cdata = new CharacterData();
			cdata.index = i - 3;
			cdata.characterName = row[0];
			cdata.characterFirstName = row[0].Split(' ')[0];
			cdata.alterName = row[1];
			cdata.modelName = row[2];
			cdata.gender = (DBGender)Enum.Parse(typeof(DBGender), row[3]);
			cdata.userName = cdata.characterName;
			for (int c = 4; c < columns.Length; ++c) {
				CharacterData.StatType type = (CharacterData.StatType)Enum.Parse(typeof(CharacterData.StatType), columns[c]);
				cdata.SetBaseStat(type, float.Parse(row[c], System.Globalization.CultureInfo.InvariantCulture));
			}
			_characters.Add(cdata);
			_characterMap.Add(cdata.modelName, cdata);
		}

		string[] statLines = (Resources.Load(STAT_DEFAULTS_PATH) as TextAsset).text.Split('\n');
		for (int i = 1; i < statLines.Length; ++i) {
			string[] row = statLines[i].Split(',');
			StatDefault statDefault = new StatDefault();
			statDefault.type = (CharacterData.StatType)Enum.Parse(typeof(CharacterData.StatType), row[0]);
			statDefault.maxBaseStat = ParseFloat(row[1]);
			statDefault.upgradeStatValue = ParseFloat(row[2]);
			statDefault.upgradeStatGrowth = ParseFloat(row[3]);
			statDefault.statPerPartition = ParseFloat(row[4]);
			statDefault.basePrice = ParseFloat(row[5]);
			statDefault.pricePerPartition = ParseFloat(row[6]);
			_statDefaultsMap.Add(statDefault.type, statDefault);
		}
	}

	static float ParseFloat (string value) {
		return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	public CharacterData GetCharacterByIndex (int index) {
		return new CharacterData(_characters[index]);
	}

	// A recruit of catalogue row index; an empty name keeps the row's full name.
	public CharacterData CreateCharacter (int index, string uid, string name) {
		CharacterData cdata = GetCharacterByIndex(index);
		cdata.uid = uid;
		if (!string.IsNullOrEmpty(name)) cdata.userName = name;
		return cdata;
	}

	// The gang leader of that model at that level, its upgrades spread at random.
	public CharacterData CreateRandomEnemyCharacter (string model, int level) {
		CharacterData cdata = new CharacterData(_characterMap[model]);
		cdata.uid = PlayerDataController.instance.GetRandomUID();
		cdata.level = level;
		SetCharacterRandomBaseStatUpgrade(cdata, true);
		return cdata;
	}

	// A minion of that model's gang: model name "<model>Minion<minionIndex>", weaker base stats
	// and a name drawn from the gang's names.
	public CharacterData CreateRandomEnemyCharacter (string model, int level, int minionIndex, DBGender gender) {
		CharacterData cdata = new CharacterData(_characterMap[model]);
		cdata.modelName = model + MINION_SUFFIX + minionIndex;
		cdata.gender = gender;
		cdata.userName = NameListingData.instance.GetRandomNameFromGangIndex(cdata.index);
		foreach (CharacterData.StatType type in Enum.GetValues(typeof(CharacterData.StatType))) {
			cdata.SetBaseStat(type, cdata.GetBaseStat(type) * _minionStatRatio);
		}
		cdata.uid = PlayerDataController.instance.GetRandomUID();
		cdata.level = level;
		SetCharacterRandomBaseStatUpgrade(cdata, true);
		return cdata;
	}

	// One free upgrade partition on a random stat that has room; fromLevel instead starts over
	// and spreads one partition per level at random.
	public void SetCharacterRandomBaseStatUpgrade (CharacterData cdata, bool fromLevel = false) {
		if (!fromLevel) {
			AddRandomStatUpgrade(cdata);
			return;
		}
		cdata.ResetStatUpgrades();
		for (int i = 0; i < cdata.level; ++i) AddRandomStatUpgrade(cdata);
	}

	void AddRandomStatUpgrade (CharacterData cdata) {
		List<CharacterData.StatType> open = new List<CharacterData.StatType>();
		foreach (CharacterData.StatType type in Enum.GetValues(typeof(CharacterData.StatType))) {
			if (cdata.IsStatUpgradeAvailable(type)) open.Add(type);
		}
		if (open.Count > 0) cdata.AddStatUpgrade(open[UnityEngine.Random.Range(0, open.Count)], 1f);
	}

	// Leaders grow evenly: one partition on the least upgraded stat with room (the first in
	// StatType order on a tie); fromLevel starts over and gives one per level that way.
	public void SetCharacterBaseStatUpgrade (CharacterData cdata, bool fromLevel) {
		int count = 1;
		if (fromLevel) {
			cdata.ResetStatUpgrades();
			count = cdata.level;
		}
		for (int i = 0; i < count; ++i) {
			bool found = false;
			CharacterData.StatType least = CharacterData.StatType.Attack;
			foreach (CharacterData.StatType type in Enum.GetValues(typeof(CharacterData.StatType))) {
				if (cdata.IsStatUpgradeAvailable(type) && (!found || cdata.GetStatUpgrade(type) < cdata.GetStatUpgrade(least))) {
					least = type;
					found = true;
				}
			}
			if (!found) return;
			cdata.AddStatUpgrade(least, 1f);
		}
	}

	public string GetCharacterModelName (CharacterData cdata) {
		return GetCharacterModelName(cdata.modelName);
	}

	// The model without its variant number: "AlexMinion2" gives "AlexMinion", "Alex" stays.
	public string GetCharacterModelName (string modelName) {
		return modelName.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
	}

	// Null when the prefab does not load.
	public GameObject InstantiateMainMenuSceneCharacter (CharacterData cdata) {
		return InstantiatePrefab(_mainMenuCharacterPrefabPrefix + cdata.modelName, cdata.modelName);
	}

	// loadStats hands the data to the fighter's controllers (their LoadStats(CharacterData)).
	public GameObject InstantiateGameSceneCharacter (CharacterData cdata, bool loadStats) {
		GameObject go = InstantiatePrefab(_gameSceneCharacterPrefabPrefix + cdata.modelName, cdata.modelName);
		if (go != null && loadStats) go.SendMessage("LoadStats", cdata, SendMessageOptions.DontRequireReceiver);
		return go;
	}

	// A minion of the model's gang, from the stage catalogue's minion prefabs ("Enemy_<model>Minion<n>").
	public CAIEnemy InstantiateGameSceneEnemy (string modelName, int minionIndex) {
		return InstantiateGameSceneEnemy(StageListingData.instance.MinionPrefabPrefix + "Enemy_" + modelName + MINION_SUFFIX + minionIndex, modelName + MINION_SUFFIX + minionIndex, false);
	}

	// The model's gang leader, from the stage catalogue's leader prefabs ("Enemy_<model>").
	public CAIEnemy InstantiateGameSceneEnemy (string modelName) {
		return InstantiateGameSceneEnemy(StageListingData.instance.LeaderPrefabPrefix + "Enemy_" + modelName, modelName, true);
	}

	static CAIEnemy InstantiateGameSceneEnemy (string path, string name, bool isLeader) {
		GameObject go = InstantiatePrefab(path, name);
		CAIEnemy enemy = go != null ? go.GetComponent<CAIEnemy>() : null;
		if (enemy != null) enemy.isLeader = isLeader;
		return enemy;
	}

	static GameObject InstantiatePrefab (string path, string name) {
		UnityEngine.Object prefab = Resources.Load(path);
		if (prefab == null) return null;
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go != null) go.name = name;
		return go;
	}
}
