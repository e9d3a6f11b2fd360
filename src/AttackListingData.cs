/*
 * Loads a comma-separated attack table from a Resources text asset into AttackData records keyed
 * by animation name, then groups them into one AttackDataHandler per attack type and per attack
 * nature named in the table's header rows. The singleton builds all of this on first read of
 * instance. Every handler starts fully unlocked until UpdateValues narrows each one to attacks
 * unlocked at or below a level. Lookups by animation name fall back to neutral values. Handlers
 * deal attacks from a shuffled queue of their unlocked set, optionally filtered to chosen types or
 * natures. AttackData also derives display strings by spacing CamelCase names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackListingData {
	/// <summary>
	/// Path relative to a Resources folder, given without file extension as Resources.Load expects.
	/// </summary>
	private const string TEXTASSET_PATH = "TextAssets/AttackListing";

	public enum AttackType
	{
		Jab, IdleJab, Final, IdleFinal, Ground
	};

	public enum AttackNature
	{
		Normal, Ground
	};

	private AttackListingData() {Initialize ();}

	private static AttackListingData _instance = null;

	public static AttackListingData instance
	{
		// Constructs lazily, which runs Initialize and loads the asset; assigning null makes the
		// next read rebuild everything from the asset.
		get{ return _instance ?? (_instance = new AttackListingData () ); }
		set{ _instance = value; }
	}

	private SaveData _saveData;
	protected SaveData saveData
	{
		get{ return _saveData ?? (_saveData = SaveData.instance); }
	}

	private Dictionary<string, AttackData> _attackDataMap; // Key animation name: value attackData
	private Dictionary<string, AttackDataHandler> _attackTypeMap; // Key attack Type: value AttackData list
	private Dictionary<string, AttackDataHandler> _attackNatureMap; // Key attack nature: value AttackData list
	public Dictionary<string, AttackDataHandler> attackTypeMap
	{
		get {return _attackTypeMap; }
	}

	public Dictionary<string, AttackDataHandler> attackNatureMap
	{
		get {return _attackNatureMap; }
	}

	private PlayerDataController _playerdataController;
	protected PlayerDataController playerdataController
	{
		get { return _playerdataController ?? (_playerdataController = PlayerDataController.instance);  }
	}

	private void Initialize()
	{
		
		// Rows are split on '\n' only. Counting from zero, row 1 lists the attack type names, row
		// 3 the nature names, and data rows start at row 5, so rows 0, 2 and 4 are not read.
		string[] attackListing = (Resources.Load(TEXTASSET_PATH) as TextAsset).text.Split('\n');

		int attackTypeKey = 1;
		int attackNatureKey = 3;
		int dataStartIndex = 5;

		_attackTypeMap = new Dictionary<string, AttackDataHandler> ();
		_attackNatureMap = new Dictionary<string, AttackDataHandler> ();
		_attackDataMap = new Dictionary<string, AttackData> ();
		int result;

		// Every row from 5 on needs at least 11 comma-separated fields in AttackData constructor
		// order, and fields 2 and 3 must parse as floats. Field 1, the animation name, is the key,
		// so a repeated animation name makes Add throw. Index and unlock level become -1 when they
		// don't parse as integers, and -1 counts as unlocked at any level.
		for (int i = dataStartIndex; i < attackListing.Length; i++) {
			string[] attackParameters = attackListing [i].Split (',');
			_attackDataMap.Add (attackParameters [1], new AttackData(attackParameters[0], attackParameters[1], float.Parse (attackParameters[2]), float.Parse (attackParameters[3]), attackParameters[4], attackParameters[5], attackParameters[6], int.TryParse( attackParameters[7], out result ) ? result : -1, int.TryParse(attackParameters[8],out result ) ? result : -1, attackParameters[9], attackParameters[10]));
		}

		string[] listOfAttackTypes = attackListing [attackTypeKey].Split (',');

		// Only the first five names on the type row get handlers, one per AttackType member. An
		// attack joins a group when its type string equals the header name exactly, and a name
		// with no matching attacks still gets a handler with an empty list.
		for (int i = 0; i < 5; i++) {
			List<AttackData> attackdataList = new List<AttackData> ();

			foreach (AttackData data in _attackDataMap.Values) {
				if (data.attackType == listOfAttackTypes [i]) {
					attackdataList.Add (data);
				}
			}

			var tempAttackDataStruct = new AttackDataHandler (listOfAttackTypes [i], attackdataList);
			// Starts with every attack in the group unlocked until UpdateValues filters by level.
			tempAttackDataStruct.UnlockAll();
			_attackTypeMap.Add (listOfAttackTypes [i], tempAttackDataStruct);
		}

		string[] listOfAttackNature = attackListing [attackNatureKey].Split (',');
		// Same grouping for the first two nature names, one per AttackNature member.
		for (int i = 0; i < 2; i++) {
			List<AttackData> attackdataList = new List<AttackData> ();
			foreach (AttackData data in _attackDataMap.Values) {
				if (data.attackNature == listOfAttackNature [i]) {
					attackdataList.Add (data);
				}
			}

			var tempAttackDataStruct = new AttackDataHandler (listOfAttackNature [i], attackdataList);
			tempAttackDataStruct.UnlockAll ();
			_attackNatureMap.Add (listOfAttackNature [i], tempAttackDataStruct);

		}



	}

	/// <summary>
	/// Returns the stored handler for an exact header name. For an unknown name it returns a
	/// default handler whose lists and queue are null. Being a struct, the returned handler is a
	/// copy that shares the stored lists and queue.
	/// </summary>
	public AttackDataHandler GetAttackHandlerByType(string key)
	{
        Debug.LogWarning("GetAttackType: " + key);
        if (_attackTypeMap.ContainsKey(key))
        {
            return _attackTypeMap[key];
        }
        return new AttackDataHandler ();
	}

	/// <summary>
	/// Relies on the AttackType member names matching the header names in the asset.
	/// </summary>
	public AttackDataHandler GetAttackHandlerByType(AttackType type)
	{
		return GetAttackHandlerByType (type.ToString());
	}

	public AttackDataHandler GetAttackHandlerByNature(string key)
	{
        Debug.LogWarning("GetAttackNature: " + key);
        if (_attackNatureMap.ContainsKey(key))
        {
            return _attackNatureMap[key];
        }
        return new AttackDataHandler ();
    }

	public AttackDataHandler GetAttackHandlerByNature(AttackNature nature)
	{
		return GetAttackHandlerByNature (nature.ToString());
	}

	public string currentAnimation;
	/// <summary>
	/// currentAnimation must be set first, since a null key makes ContainsKey throw.
	/// </summary>
	public float GetStaminaValue()
	{
		return GetStaminaValue (currentAnimation);
	}

	public float GetStaminaValue(string animationName)
	{
		// Unknown animation names cost 0 stamina.
		if (_attackDataMap.ContainsKey (animationName)) {
			return _attackDataMap [animationName].staminaVal;
		} else
			return 0;
	}

	public float GetStaminaValueAlternativeName(string alternativeName)
	{
		return GetAttackDataAlternativeName(alternativeName).staminaVal;
	}
	public float GetAttackMultiplierAlternativeName(string alternativeName)
	{
		return GetAttackDataAlternativeName(alternativeName).attackMultiplier;
	}
	/// <summary>
	/// Scans all attacks and returns the first with a matching alternativeName, or null after
	/// logging a miss; it logs the name on every call.
	/// </summary>
	public AttackData GetAttackDataAlternativeName(string alternativeName)
	{
		Debug.LogWarning (alternativeName);
		foreach (AttackData data in _attackDataMap.Values) {
			if (data.alternativeName == alternativeName)
				return data;
		}
		Debug.LogWarning (alternativeName+" fail");
		return null;
	}

	public float GetStaminaValueAnimationName(string animationName)
	{
		return GetAttackDataAnimationName(animationName).staminaVal;
	}

	public float GetAttackMultiplierAnimationName(string animationName)
	{
		return GetAttackDataAnimationName(animationName).attackMultiplier;
	}
	/// <summary>
	/// Matches the animationName field, which holds the same value as the dictionary key, but
	/// returns null instead of a default.
	/// </summary>
	public AttackData GetAttackDataAnimationName(string animationName)
	{
		foreach (AttackData data in _attackDataMap.Values) {
			if (data.animationName == animationName)
				return data;
		}
		Debug.LogWarning (animationName+" fail");
		return null;
	}

	public float GetAttackMultiplier()
	{
		return GetAttackMultiplier (currentAnimation);
	}

	public float GetAttackMultiplier(string animationName)
	{
		// Unknown names give the neutral multiplier 1.
		if (_attackDataMap.ContainsKey (animationName)) {
			return _attackDataMap [animationName].attackMultiplier;
		} else
			return 1f;
	}

	public void UpdateValues()
	{
		// Uses the level of active member 0 from PlayerDataController.
		UpdateValues(playerdataController.GetActiveMember(0).level);
	}

	public void UpdateValues(int level)
	{
		// Handlers refill their unlocked list and queue in place, so the entries stored in the
		// maps see the new sets. For level 3, attacks with levelUnlocked from -1 up to 3 stay
		// unlocked.
		foreach (AttackDataHandler handler in _attackNatureMap.Values)
			handler.Update(level);
		foreach (AttackDataHandler handler in _attackTypeMap.Values)
			handler.Update(level);
	}

	public AttackData CheckUnlockedAttackData()
	{
		return CheckUnlockedAttackData(playerdataController.GetActiveMember(0).level);
	}

	public AttackData CheckUnlockedAttackData(int level)
	{
		// Returns the first attack whose unlock level equals level exactly, or null when none
		// does.
		foreach (AttackData data in _attackDataMap.Values)
		{
			if (data.levelUnlocked == level)
				return data;
		}

		return null;
	}
}

/// <summary>
/// Holds one named group of attacks, the subset unlocked at the current level, and a queue that
/// deals unlocked attacks in the order StaticUtilities supplies. Copies of this struct share the
/// list and queue objects but keep their own name, level and filter arrays. UnlockAll swaps in a
/// new list object that other copies don't see.
/// </summary>
public struct AttackDataHandler
{
	public AttackDataHandler(AttackDataHandler that)
	{
		_name = that._name;
		// Copies the collections into new ones so the copy no longer shares them; the AttackData
		// items themselves stay shared.
		_attackDatas = new List<AttackData> ( that._attackDatas );
		_unlockedDatas = new List<AttackData> ( that._unlockedDatas );
		_queuedAttackData = new Queue<AttackData> ( that._queuedAttackData );
		_queueAttackTypes = that._queueAttackTypes;
		_queueAttackNatures = that._queueAttackNatures;
		_level = that.level;
	}

	public AttackDataHandler(string _name,List<AttackData> _attackDatas)
	{
		this._name = _name;
		this._attackDatas = _attackDatas;
		this._unlockedDatas = new List<AttackData> ();
		this._queuedAttackData = new Queue<AttackData> ();
		this._queueAttackTypes = null;
		this._queueAttackNatures = null;
		// Level stays 1000 until Update records one.
		this._level = 1000;
	}

	private string _name;
	public string name
	{
		get{return _name; }
	}

	private List<AttackData> _attackDatas;
	public List<AttackData> attackDatas
	{
		get{return _attackDatas; }
	}

	private List<AttackData> _unlockedDatas;
	public List<AttackData> unlockedDatas
	{
		get{return _unlockedDatas; }
	}

	// queue attack data
	private Queue<AttackData> _queuedAttackData;
	public Queue<AttackData> queuedAttackData
	{
		get{return _queuedAttackData; }
	}

	private AttackListingData.AttackType[] _queueAttackTypes;
	public AttackListingData.AttackType[] queueAttackTypes
	{
		get{return _queueAttackTypes; }
	}
	private AttackListingData.AttackNature[] _queueAttackNatures;
	public AttackListingData.AttackNature[] queueAttackNatures
	{
		get{return _queueAttackNatures; }
	}
	private int _level;
	public int level
	{
		get{return _level; }
	}

	public AttackData GetRandomAttack()
	{
		// An empty queue is refilled by the unfiltered ResetQueue, so a type or nature filter
		// lasts only until the filtered queue is drained.
		if (_queuedAttackData.Count <= 0)
		{
			ResetQueue ();
		}
		return _queuedAttackData.Dequeue();
	}

	public void Update(int level)
	{
		this._level = level;

		// Rebuilds the unlocked list in place, and the following ResetQueue also drops any filter.
		_unlockedDatas.Clear ();
		for (int i=0;i<_attackDatas.Count;i++)
		{
			if (_attackDatas [i].levelUnlocked <= level)
				_unlockedDatas.Add (_attackDatas [i]);
		}
		ResetQueue ();
	}

	public void UnlockAll()
	{
		// Replaces the list object rather than refilling it.
		_unlockedDatas = new List<AttackData> (_attackDatas);
		ResetQueue ();
	}

	public void ResetQueue()
	{
		_queueAttackTypes = null;
		_queueAttackNatures = null;
		_queuedAttackData.Clear();
		// Asks for indices from 0 to Count-1 with none excluded, and enqueues the unlocked attack
		// at each index in the order returned.
		List<int> randomNumbers = StaticUtilities.GetRandomNonRepeatingNumbers (0, _unlockedDatas.Count - 1, new int[]{ });
		for (int i = 0; i < randomNumbers.Count; i++) {
			_queuedAttackData.Enqueue (_unlockedDatas [randomNumbers [i]]);
		}
	}

	// returns false if unsuccesful
	public bool ResetQueue(params AttackListingData.AttackType[] attackTypes)
	{
		// Keeps the random order but enqueues only attacks whose attackType string names a
		// requested type. Requested values outside the enum are ignored, and Enum.Parse throws if
		// a checked attack's type string is not an AttackType name. For {Jab} over unlocked Jab,
		// Final, Jab, the queue gets the two Jabs.
		_queuedAttackData.Clear();
		List<int> randomNumbers = StaticUtilities.GetRandomNonRepeatingNumbers (0, _unlockedDatas.Count - 1, new int[]{ });
		for (int i = 0; i < randomNumbers.Count; i++) {
			bool enqueue = false;
			AttackData toEnqueue = _unlockedDatas [randomNumbers [i]];
			for(int j=0;j<attackTypes.Length;j++)
			{
				if (System.Enum.IsDefined(typeof(AttackListingData.AttackType), attackTypes[j])&&attackTypes [j] == (AttackListingData.AttackType)System.Enum.Parse(typeof(AttackListingData.AttackType),toEnqueue.attackType)) {
					enqueue = true;
					break;
				}
			}
			if (enqueue)
				_queuedAttackData.Enqueue (toEnqueue);
		}
		// With no match, falls back to the unfiltered queue, which clears both filters, and
		// returns false; on success only the type filter is kept.
		bool success = _queuedAttackData.Count != 0;
		if (!success)
			ResetQueue ();
		else {
			_queueAttackNatures = null;
			_queueAttackTypes = attackTypes;
		}
		return success;
	}

	// returns false if unsuccesful
	public bool ResetQueue(params AttackListingData.AttackNature[] attackNatures)
	{
		// Mirrors the type overload, matching attackNature against AttackNature names and keeping
		// only the nature filter on success.
		_queuedAttackData.Clear();
		List<int> randomNumbers = StaticUtilities.GetRandomNonRepeatingNumbers (0, _unlockedDatas.Count - 1, new int[]{ });
		for (int i = 0; i < randomNumbers.Count; i++) {
			bool enqueue = false;
			AttackData toEnqueue = _unlockedDatas [randomNumbers [i]];
			for(int j=0;j<attackNatures.Length;j++)
			{
				if (System.Enum.IsDefined(typeof(AttackListingData.AttackNature), attackNatures[j])&&attackNatures [j] == (AttackListingData.AttackNature)System.Enum.Parse(typeof(AttackListingData.AttackNature),toEnqueue.attackNature)) {
					enqueue = true;
					break;
				}
			}
			if (enqueue)
				_queuedAttackData.Enqueue (toEnqueue);
		}
		bool success = _queuedAttackData.Count != 0;
		if (!success)
			ResetQueue ();
		else {
			_queueAttackTypes = null;
			_queueAttackNatures = attackNatures;
		}
		return success;
	}

}

/// <summary>
/// One row of the attack table, with public mutable fields set from its columns.
/// </summary>
public class AttackData
{
	public string name;
	public string animationName;
	public float attackMultiplier;
	public float staminaVal;
	public string alternativeName;
	public string attackType;
	public string attackNature;
	public int index;
	public int levelUnlocked;
	public string colliderKey;
	public string description;

	public AttackData(
		string name,
		string animationName,
		float attackMultiplier,
		float staminaVal,
		string alternativeName,
		string attackType,
		string attackNature,
		int index,
		int levelUnlocked,
		string colliderKey,
		string description)
	{
		this.name = name;
		this.animationName = animationName;
		this.attackMultiplier = attackMultiplier;
		this.staminaVal = staminaVal;
		this.alternativeName = alternativeName;
		this.attackType = attackType;
		this.attackNature = attackNature;
		this.index = index;
		this.levelUnlocked = levelUnlocked;
		this.colliderKey = colliderKey;
		this.description = description;
	}
	private string _attackTypeWithSpace = string.Empty;
	public string attackTypeWithSpace
	{
		get {
			// Built once on first read by putting a space before each uppercase letter after the
			// first, so "IdleJab" becomes "Idle Jab". Later changes to attackType don't show, and
			// an empty attackType is rebuilt, still empty, on every read.
			if(_attackTypeWithSpace == string.Empty)
				for(int i = 0;i<attackType.Length;i++)
					_attackTypeWithSpace += (char.IsUpper(attackType[i])&&i>0?" ":string.Empty)+attackType[i];
			return _attackTypeWithSpace; 
		}
	}

	private string _attackNatureWithSpace = string.Empty;
	public string attackNatureWithSpace
	{
		get {
			// Same spacing and caching for attackNature.
			if(_attackNatureWithSpace == string.Empty)
				for(int i = 0;i<attackNature.Length;i++)
					_attackNatureWithSpace += (char.IsUpper(attackNature[i])&&i>0?" ":string.Empty)+attackNature[i];
			return _attackNatureWithSpace; 
		}
	}
}
