using System.Collections.Generic;
using UnityEngine;

// Gang and fighter names. Row i of the listing is gang i (the Leader order): the team name, then
// the names its fighters are drawn from.
public class NameListingData {

	const string TEXTASSET_PATH = "TextAssets/NameListing";

	static NameListingData _instance = null;
	public static NameListingData instance { get { return _instance ?? (_instance = new NameListingData()); } set { _instance = value; } }

	List<string> _teamNames = new List<string>();
	List<string[]> _names = new List<string[]>();
	List<string> _allNames = new List<string>();

	private NameListingData () {
		Initialize();
	}

	private void Initialize () {
		string[] lines = (Resources.Load(TEXTASSET_PATH) as TextAsset).text.Split('\n');
		for (int i = 0; i < lines.Length; ++i) {
			string[] row = lines[i].Split(',');
			_teamNames.Add(row[0]);
			string[] names = new string[row.Length - 1];
			System.Array.Copy(row, 1, names, 0, names.Length);
			_names.Add(names);
			_allNames.AddRange(names);
		}
	}

	public string GetTeamName (int gangIndex) {
		if (gangIndex < 0 || gangIndex >= _teamNames.Count) return string.Empty;
		return _teamNames[gangIndex];
	}

	// A gang index outside the listing (-1) draws from every gang's names.
	public string GetRandomNameFromGangIndex (int gangIndex) {
		if (gangIndex < 0 || gangIndex >= _names.Count) return _allNames[Random.Range(0, _allNames.Count)];
		string[] names = _names[gangIndex];
		return names[Random.Range(0, names.Length)];
	}
}
