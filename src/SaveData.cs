/*
 * Wraps PlayerPrefs in one lazily created instance. Every setter and delete calls Save straight
 * away, and getters only read, returning the given default when the key is missing.
 */
using UnityEngine;

// The save store: plain PlayerPrefs keys, written to disk after every change so the data
// survives a restart.
public class SaveData {

	static SaveData _instance = null;
	/// <summary>
	/// Setting instance to null makes the next read build a fresh SaveData.
	/// </summary>
	public static SaveData instance { get { return _instance ?? (_instance = new SaveData()); } set { _instance = value; } }

	private SaveData () {}

	public void DeleteAll () {
		PlayerPrefs.DeleteAll();
		Save();
	}

	public bool HasKey (string key) {
		return PlayerPrefs.HasKey(key);
	}

	public void DeleteKey (string key) {
		PlayerPrefs.DeleteKey(key);
		Save();
	}

	public string GetString (string key) {
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public void SetString (string key, string value) {
		// A null value is stored as the empty string, so it reads back exactly like an empty or
		// missing key.
		PlayerPrefs.SetString(key, value ?? string.Empty);
		Save();
	}

	public int GetInt (string key, int defaultValue = 0) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public void SetInt (string key, int value) {
		PlayerPrefs.SetInt(key, value);
		Save();
	}

	public float GetFloat (string key, float defaultValue = 0f) {
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public void SetFloat (string key, float value) {
		PlayerPrefs.SetFloat(key, value);
		Save();
	}

	// Bools are kept as ints, 1 for true.
	public bool GetBool (string key, bool defaultValue = false) {
		// Any nonzero int reads as true; a stored 2, for example, gives true.
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public void SetBool (string key, bool value) {
		SetInt(key, value ? 1 : 0);
	}

	public void Save () {
		PlayerPrefs.Save();
	}
}
