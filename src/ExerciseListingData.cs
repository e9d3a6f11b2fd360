using System.Collections.Generic;
using UnityEngine;

// One exercise of the training dummy: its ExerciseManager.ExerciseIndex, its label and the reps
// of its first completion.
public class ExerciseData {
	public int index;
	public string substr1;
	public int baseReps;
}

// The exercise catalogue: a header, then one row per ExerciseManager.ExerciseIndex, in that order.
public class ExerciseListingData {

	const string TEXTASSET_PATH = "TextAssets/ExerciseListing";

	static ExerciseListingData _instance = null;
	public static ExerciseListingData instance { get { return _instance ?? (_instance = new ExerciseListingData()); } set { _instance = value; } }

	public List<ExerciseData> exercisePool = new List<ExerciseData>();

	private ExerciseListingData () {
		Initialize();
	}

	private void Initialize () {
		string[] lines = (Resources.Load(TEXTASSET_PATH) as TextAsset).text.Split('\n');
		for (int i = 1; i < lines.Length; ++i) {
			string[] row = lines[i].Split(',');
			ExerciseData data = new ExerciseData();
			data.index = int.Parse(row[0]);
			data.substr1 = row[1];
			data.baseReps = int.Parse(row[2]);
			exercisePool.Add(data);
		}
	}

	// The exercise of that ExerciseIndex; slot i of a new save offers exercise i.
	public ExerciseData GetExercise (int index) {
		return exercisePool.Find(e => e.index == index);
	}
}
