/*
 * Overlays a smoothed frame time and frame rate in red at the top left, and the overlay is kept
 * across scene loads.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	private float deltaTime = 0.0f;
	
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	
	void Update()
	{
		// Exponential moving average: each frame moves 10% of the way toward the latest delta,
		// smoothing out spikes.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	
	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
 
		GUIStyle style = new GUIStyle();
 
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        // Font size is 2% of screen height, so about 21 px at 1080.
        style.fontSize = h * 2 / 100;
		style.normal.textColor = Color.red;
 
		float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;

		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
    }
}
