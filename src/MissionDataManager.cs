/*
 * Holds a fixed set of missions keyed by MissionType, built in code when the lazy singleton is
 * first accessed. Each of the four types maps to its own list holding one hard-coded mission, and
 * GetMission returns the entry at a stage index within that type's list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionData {
	public MissionType type;
	public string name;
	public int level;
	public int fights;
	public int enemies;
	public int reward;
	public int cost;
	
	public MissionData(MissionType _type, string _name, int _level, int _fights, int _enemies, int _reward, int _cost) {
		type = _type;
		name = _name;
		level = _level;
		fights = _fights;
		enemies = _enemies;
		reward = _reward;
		cost = _cost;
	}
}

public class MissionDataManager {
	
	private Dictionary<MissionType, List<MissionData>> missions = new Dictionary<MissionType, List<MissionData>>();
	
	private List<MissionData> nextTargetList = new List<MissionData>();
	private List<MissionData> challengeList = new List<MissionData>();
	private List<MissionData> dailyExerciseList = new List<MissionData>();
	private List<MissionData> matchFightList = new List<MissionData>();
	
	private static MissionDataManager _instance = null;
	public static MissionDataManager instance {
		get {
			if(_instance == null) {
				_instance = new MissionDataManager();
			}
			return _instance;
		}
		
	}
	
	public MissionDataManager() {
		Initialize();
	}
	
	private void Initialize() {

        // Arguments run name, level, fights, enemies, reward, cost, e.g. nt1 is level 1 with 7
        // fights, 5 enemies, reward 2500 and cost 1000.
        MissionData nt1 = new MissionData(MissionType.NEXTTARGET, "Tyler", 1, 7, 5, 2500, 1000);
        MissionData ca1 = new MissionData(MissionType.CHALLENGE, "Jollie", 2, 5, 4, 4500, 2500);
        MissionData de1 = new MissionData(MissionType.DAILYEXERCISE, "Joe", 4, 6, 5, 3500, 5500);
        MissionData mf1 = new MissionData(MissionType.MATCHFIGHT, "Oscar", 6, 4, 6, 5000, 4500);
		
		nextTargetList.Add (nt1);
		challengeList.Add (ca1);
		dailyExerciseList.Add (de1);
		matchFightList.Add (mf1);
		
		// The dictionary holds these same list objects, so anything added to a list later is
		// visible through GetMission.
		missions.Add(MissionType.NEXTTARGET, nextTargetList);
		missions.Add(MissionType.CHALLENGE, challengeList);
		missions.Add(MissionType.DAILYEXERCISE, dailyExerciseList);
		missions.Add(MissionType.MATCHFIGHT, matchFightList);
	}
	
	public MissionData GetMission(MissionType type, int stage) {
		Debug.Log("type " + type.ToString() + " stage " + stage.ToString());
		// Each list has one entry, so any stage other than 0 throws ArgumentOutOfRangeException; a
		// type with no key returns null.
		if(missions.ContainsKey(type)) { 
			return missions[type][stage];
		}
		return null;
	}
}
