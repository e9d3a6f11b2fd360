using UnityEngine;

/// <summary>
/// Pauses and resumes the battle; added to the game scene UI, whose "PauseButton" child it shows
/// and hides.
/// </summary>
public class PauseManager : MonoBehaviour
{
	public static PauseManager instance;
	public static bool isGamePaused;

	public GameObject pauseButton;

	void Awake()
	{
		instance = this;
		isGamePaused = false;
		Transform button = transform.Find("PauseButton");
		if(button != null)
			pauseButton = button.gameObject;
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
			isGamePaused = false;
		}
	}

	public void OnClickPause()
	{
		SetPaused(!isGamePaused);
	}

	public void SetPaused(bool paused)
	{
		isGamePaused = paused;
		Time.timeScale = paused ? 0f : 1f;
	}
}
