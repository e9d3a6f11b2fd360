// Stand-in for the DynamicText asset's DynamicText component (3D text), written for this build from its callers: no DynamicText here.
using UnityEngine;

// Keeps its text and colour; nothing is drawn.
public class DynamicText : MonoBehaviour {

	public Color color = Color.white;

	string text = "";

	public string GetText() {
		return text;
	}

	public void SetText(string value) {
		text = value ?? "";
	}
}
