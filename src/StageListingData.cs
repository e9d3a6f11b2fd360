/*
 * Loads the stage table from a text asset the first time the singleton is read, then serves stages
 * and the prefab names used to spawn their enemies. The second line holds shared values: prefab
 * prefixes, base strafe chance, delay, max combo, area limits and minion count. Each line from the
 * fourth on becomes one Stage, whose opponent is fixed at load time from the player's
 * stageArrangements. PlayerDataController and CharacterListingData must therefore be ready before
 * instance is first read. Each Stage derives its difficulty values from its area and areaIndex
 * against the shared limits.
 */
using UnityEngine;

public sealed class StageListingData {

	public const int FINAL_DISTRICT_INDEX = 8;
	
	const string TEXTASSET_PATH = "TextAssets/StageListing";

	static StageListingData _instance = null;
	/// <summary>
	/// The setter lets the cached table be replaced; setting null makes the next read reload the
	/// asset.
	/// </summary>
	public static StageListingData instance { get { return _instance ?? (_instance = new StageListingData()); } set { _instance = value; } }

	Stage _currentStage;
	Stage[] _stages;

	float _BaseStrafeChance = -1;
	float _BaseDelayChance = -1;
	int _BaseMaxCombo = -1;
	int _MaxArea = -1;
	int _BaseMinionCount = -1;
	int _MaxAreaIndex = -1;

	string _PrefabPrefix = string.Empty;
	string _MinionPrefabPrefix = string.Empty;
	string _LeaderPrefabPrefix = string.Empty;


	/// <summary>
	/// Starts at 1 and is pre-incremented, so the first index handed out is 2.
	/// </summary>
	private int _nextMinionIndex = 1;
	public float BaseStrafeChance { get { return _BaseStrafeChance; } }
	public float BaseDelayChance { get { return _BaseDelayChance; } }
	public int BaseMaxCombo { get { return _BaseMaxCombo; } }
	public int MaxArea { get { return _MaxArea; } }
	public int BaseMinionCount { get { return _BaseMinionCount; } }
	public int MaxAreaIndex { get { return _MaxAreaIndex; } }

	public string PrefabPrefix { get { return _PrefabPrefix; } }
	public string MinionPrefabPrefix { get { return _MinionPrefabPrefix; } }
	public string LeaderPrefabPrefix { get { return _LeaderPrefabPrefix; } }

	private StageListingData () {
		Initialize ();
	}
	
	private void Initialize () {
		// The first and third lines of the asset are not read.
		var lines = (Resources.Load (TEXTASSET_PATH) as TextAsset).text.Split ('\n');

		string[] baseValues = lines[1].Split(',');

		_PrefabPrefix = baseValues[0];

		_MinionPrefabPrefix = _PrefabPrefix + baseValues[1];
		_LeaderPrefabPrefix = _PrefabPrefix + baseValues[2];

		_BaseStrafeChance = float.Parse(baseValues[3]);
		_BaseDelayChance = float.Parse(baseValues[4]);
		_BaseMaxCombo = int.Parse(baseValues[5]);
		_MaxArea = int.Parse(baseValues[6]);
		_MaxAreaIndex = int.Parse(baseValues[7]);

		_BaseMinionCount = int.Parse(baseValues[8]);

		// Array entry i comes from line i + 3, so the array holds every line after the third.
		_stages = new Stage[ lines.Length - 3 ];

		CharacterListingData charInstance = CharacterListingData.instance;
		PlayerDataController playerDataInstance = PlayerDataController.instance;

		var stageArrangements = playerDataInstance.stageArrangements;
		for ( int i = 3 ; i < lines.Length ; ++i ) {
			var dataSplit = lines[i].Split(',');

			Stage stage = new Stage();
			stage.area = int.Parse(dataSplit[0]);

			stage.sceneName = dataSplit[1];
			stage.areaIndex = int.Parse(dataSplit[2]);
	
			CharacterData charData;
			int charIndex;

				// An area 0 stage gets a random opponent that excludes the stageArrangements
				// entries plus 11, 12 and the player's gangIndex, and is then stored as area 1.
				if ( stage.area == 0 ) {
					var toExclude = new System.Collections.Generic.List<int>(stageArrangements);
					toExclude.Add(new int[]{11,12, playerDataInstance.gangIndex});
					charIndex = StaticUtilities.GetRandomNonRepeatingNumbers(0, 13, toExclude.ToArray())[0];
					stage.area = 1;
				} else {
					// Other areas take the character index that stageArrangements lists at
					// position area − 1.
					charIndex = stageArrangements[stage.area - 1];
				}

			charData = charInstance.GetCharacterByIndex(charIndex);

			stage.name = charData.characterName;
			stage.modelName = charData.modelName;
			stage.alterName = charData.alterName;
			stage.minionPrefabPrefix = "Enemy_" + charData.modelName + "Minion";

			// isLeader reads areaIndex and sceneName, already set above, so leaderPrefab is filled
			// only for leader stages.
			if ( stage.isLeader ) {
				stage.leaderPrefab = "Enemy_" + charData.modelName;
			}

			stage.enemyCount = int.Parse(dataSplit[3]);
			stage.reward = float.Parse(dataSplit[4]);

			stage.recommendedStatType = (CharacterData.StatType) System.Enum.Parse(typeof(CharacterData.StatType), dataSplit[5]);
			stage.recommendedStatValue = float.Parse(dataSplit[6]);

			stage.sceneType = (GameAmbience.SceneType) System.Enum.Parse(typeof(GameAmbience.SceneType), dataSplit[7]);
			stage.hasCrowd = bool.Parse(dataSplit[8]);
			stage.placeType = (GameAmbience.PlaceType) System.Enum.Parse(typeof(GameAmbience.PlaceType), dataSplit[9]);

			_stages[ i - 3 ] = stage;
		}
	}

	public Stage GetCurrentStage () {
		return _currentStage;
	}

	/// <summary>
	/// Returns null when no stage has this scene name; in GDAP mode the name is ignored and a fixed
	/// stage is built.
	/// </summary>
	public Stage SetCurrentStage (string sceneName) {
		if ( !PlayerDataController.instance.isGDAPMode ) {
			for ( int i = 0 ; i < _stages.Length ; ++i ) {
				if ( _stages[i].sceneName == sceneName ) {
					return _currentStage = _stages[i];
				}
			}
		} else {
			Debug.LogError ("LOL");
			return SetGDAPStage();
		}

		return null;
	}

	public Stage SetGDAPStage () {

		CharacterListingData charInstance = CharacterListingData.instance;
		PlayerDataController playerDataInstance = PlayerDataController.instance;

		var stageArrangements = playerDataInstance.stageArrangements;
	
	
		// A new Stage is built on every call, so its opponent is drawn again each time.
		_currentStage = new Stage();
		
		_currentStage.enemyCount = 1;
		_currentStage.area = 0;
		// areaIndex 5 makes this a leader stage, and area 0 sends it through the random-opponent
		// branch below.
		_currentStage.areaIndex = 5;
		_currentStage.sceneName = "Stage3";
		_currentStage.reward = 50000;
		_currentStage.recommendedStatType = CharacterData.StatType.Attack;
		_currentStage.recommendedStatValue = 100;
		
		
		_currentStage.sceneType = GameAmbience.SceneType.RoomDay;
		_currentStage.hasCrowd = false;
		_currentStage.placeType = GameAmbience.PlaceType.Underground;
			
		CharacterData charData;
		int charIndex;

			if ( _currentStage.area == 0 ) {
				var toExclude = new System.Collections.Generic.List<int>(stageArrangements);
				toExclude.Add(new int[]{11,12,playerDataInstance.gangIndex});
				charIndex = StaticUtilities.GetRandomNonRepeatingNumbers(0, 13, toExclude.ToArray())[0];
				_currentStage.area = 1;
			} else {
				charIndex = stageArrangements[_currentStage.area - 1];
			}
		
		charData = charInstance.GetCharacterByIndex(charIndex);
		

		
		_currentStage.name = charData.characterName;
		_currentStage.modelName = charData.modelName;
		_currentStage.alterName = charData.alterName;
		_currentStage.minionPrefabPrefix = "Enemy_" + charData.modelName + "Minion";
		
		if ( _currentStage.isLeader ) {
			_currentStage.leaderPrefab = "Enemy_" + charData.modelName;
		}
		

		return _currentStage;
	}
	
	public Stage SetCurrentStage (int stageNumber) {
		return _currentStage = _stages[ stageNumber ];
	}

	public int nextMinionIndex {
		get {
			// Wraps to 1 after BaseMinionCount; with a count of 3, successive reads give 2, 3, 1,
			// 2.
			if (++ _nextMinionIndex > BaseMinionCount) return _nextMinionIndex = 1;
			return _nextMinionIndex;
		}
	}

	public string GetCurrentStageNextMinionPrefab () {
		return GetCurrentStageMinionPrefab( nextMinionIndex  );
	}

	public string GetCurrentStageMinionPrefab (int mIndex) {
		if ( _currentStage == null ) return null;

		// Out-of-range indices are clamped into 1 to BaseMinionCount rather than rejected.
		mIndex = Mathf.Clamp( mIndex, 1, BaseMinionCount);

		return string.Format("{0}{1}{2}", MinionPrefabPrefix, _currentStage.minionPrefabPrefix, mIndex);
	}

	public string GetCurrentStageModelName () {
		if ( _currentStage == null ) return null;
		return string.Format("{0}", _currentStage.modelName);
	}

	public Stage GetStage ( int stageNumber ) {
		return _stages[ stageNumber ];
	}

	public string GetMinionPrefab (int stageNumber) {
		// Integer Random.Range excludes its upper bound, so this picks 1 to BaseMinionCount.
		return GetMinionPrefab(stageNumber, Random.Range(1, BaseMinionCount + 1) );
	}

	public string GetMinionPrefab (int stageNumber, int mIndex) {
		var stage = GetStage (stageNumber);

		mIndex = Mathf.Clamp( mIndex, 1, BaseMinionCount);

		return string.Format("{0}{1}{2}",  MinionPrefabPrefix, stage.minionPrefabPrefix, mIndex);
	}

	public string GetLeaderPrefab (int stageNumber) {
		var stage = _stages[ stageNumber ];
		if ( stage.isLeader == false ) return null;

		return string.Format("{0}{1}", LeaderPrefabPrefix, stage.leaderPrefab);
	}

}

[System.Serializable]
public class Stage {

	public string name;
	public string modelName;
	public string alterName;
	public int areaIndex;

	public int area;
	public string sceneName;
	public int enemyCount;
	public string minionPrefabPrefix;
	public float reward;
	public string leaderPrefab;
	
	public CharacterData.StatType recommendedStatType;
	public float recommendedStatValue;
	
	public GameAmbience.SceneType sceneType;
	public GameAmbience.PlaceType placeType;
	
	public bool hasCrowd;

	private float _strafeChance = -1;
	private float _delay = -1;
	private int _maxCombo = -1;
	private int _trueStageIndex = -1;
	
	public bool isLeader {
		get {
			return areaIndex == 5 || sceneName == "Stage0-Recruitment";	
		}
	}
	public int enemyLevel {
		get {
			// With trueStageIndex 8, integer Random.Range(6, 10) gives 6 to 9; the floor of 1
			// covers early stages.
			return Mathf.Max(Random.Range(trueStageIndex - 2, trueStageIndex + 2), 1);
		}
	}

	public int gangLevel {
		get {
			// Uses half the stage index by integer division: index 8 gives 2 to 5.
			return Mathf.Max(Random.Range(trueStageIndex/2 - 2, trueStageIndex/2 + 2), 1 );
		}
	}
	
	public float strafeChance {
		get {
			if ( PlayerDataController.instance.isGDAPMode ) return 1;
			// -1 marks the value as not yet computed; after that the cached value is returned.
			if ( _strafeChance == -1 ) {
				var baseStrafeChance = StageListingData.instance.BaseStrafeChance;
				var maxArea = StageListingData.instance.MaxArea;
				var maxAreaIndex = StageListingData.instance.MaxAreaIndex;
		
				float contant = 0.2f;
		
				// Rises from the base and reaches 1 when area and areaIndex are both at their
				// maxima; base 0.3, area 2 of 4, areaIndex 3 of 5 gives 0.3 + 0.5×0.5 + 0.2×0.6 =
				// 0.67.
				_strafeChance = baseStrafeChance + ((1 - baseStrafeChance - contant) * ((float)area/maxArea)) + (contant * areaIndex / maxAreaIndex);
			}
			return _strafeChance;
		}
	}
	
	public float delay {
		get {
			if ( PlayerDataController.instance.isGDAPMode ) return 0;
			if ( _delay == -1 ) {
				var baseDelay = StageListingData.instance.BaseDelayChance;
				var maxArea = StageListingData.instance.MaxArea;
				var maxAreaIndex = StageListingData.instance.MaxAreaIndex;
		
				float contant = 0.3f;

				// Falls from the base to 0 at maximum area and areaIndex, 70% by area and 30% by
				// areaIndex; base 2, area 2 of 4, areaIndex 3 of 5 gives 2 − 0.7 − 0.36 = 0.94.
				_delay = baseDelay - (baseDelay * (1-contant) * ((float)area/maxArea)) - (baseDelay * contant * ((float)areaIndex/maxAreaIndex));
			}
			return _delay;
		}
	}
	
	public int maxCombo {
		get {
			if ( PlayerDataController.instance.isGDAPMode ) return 7;
			if ( _maxCombo == -1 ) {
				var baseCombo = StageListingData.instance.BaseMaxCombo;
				var maxArea = StageListingData.instance.MaxArea;
				var maxAreaIndex = StageListingData.instance.MaxAreaIndex;
		
				// The last term is integer division, adding 1 only once areaIndex reaches
				// maxAreaIndex; base 4, area 2 of 4, areaIndex 3 of 5 gives 4 + 2 + 0 = 6.
				_maxCombo = baseCombo + Mathf.FloorToInt(baseCombo * ((float)area/maxArea)) + Mathf.FloorToInt(areaIndex/maxAreaIndex);
			}
			
			return _maxCombo;
		}
	}
	
	public int trueStageIndex {
		get {
				var maxAreaIndex = StageListingData.instance.MaxAreaIndex;
				// Counts stages across areas: area 2, areaIndex 3 with maxAreaIndex 5 gives 5 + 3
				// = 8; it is recomputed on every read and never goes below 0.
				_trueStageIndex = Mathf.Max(0, ((area - 1) * maxAreaIndex) + areaIndex);

			return _trueStageIndex;
		}
	}
}
