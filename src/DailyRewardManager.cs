using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tracks the five-day login reward cycle. Dates are stored as DateTime.ToBinary strings; the day
/// index is stored as an int.
/// </summary>
public class DailyRewardManager : MonoBehaviour 
{
	private const string QUIT_TIME = "QUIT_TIME_FOR_DAILY";
	private const string NEXT_LOGIN_DATE = "NEXT_LOGIN_DATE";
	private const string DAYS_LOGGED_IN = "DAYS_LOGGED_IN";
	private const string STAT_BONUS_START = "STAT_BONUS_START";
	
	[SerializeField]
	private GameObject container;
	[SerializeField]
	private GameObject popupShade;
	[SerializeField]
	private List<DailyReward> rewards = new List<DailyReward>();


	public GameObject bonusStatIndicator;

	private DateTime loadTime;
	private DateTime quitTime;
	private DateTime nextLoginDate;
	private DateTime statBonusStart;
	private DateTime nistDate;

	public int daysLoggedIn;
	public int maxDaysLoggedIn;

	private bool didClaimReward;

	public bool isShown
	{
		get
		{
			return container.activeSelf;
		}
	}

	void Start()
	{
		if(Application.loadedLevelName == "MainMenu")
			InitTimer();
		else
			statBonusStart = GetStatBonusStart();

		if(CheckIfStatBonusInEffect())
		{
			bonusStatIndicator.SetActive(true);

			InvokeRepeating("CheckStatBonusIfExpired", 3f, 3f);
		}
		else
		{
			PlayerDataController.instance.statBonusMultipler = 1f;
			HideStatUpIndicator();
		}
	}

	void OnDestroy()
	{
		SaveQuitTime();
	}

	void OnApplicationQuit()
	{
		SaveQuitTime();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			SaveQuitTime();
		}
		else
		{
			if(Application.loadedLevelName == "MainMenu")
				InitTimer();
		}
	}

	void Update()
	{
#if UNITY_EDITOR
		// Editor-only test keys: open, hide and reset the login reward.
		if(Input.GetKeyDown(KeyCode.D))
		{
			if(Application.loadedLevelName == "MainMenu")
				ShowDailyReward();
		}

		if(Input.GetKeyDown(KeyCode.F))
		{
			if(Application.loadedLevelName == "MainMenu")
				HideDailyReward();
		}

		if(Input.GetKeyDown(KeyCode.R))
		{
			if(Application.loadedLevelName == "MainMenu")
				ResetDailyLoginData();
		}
#endif
	}

	/// <summary>
	/// Changed this to initialize timer instead during main menu load
	/// </summary>
	void InitTimer()
	{
		// loadTime is the clock every later check and save measures against, so it must be set
		// before the stored dates are read.
		loadTime = DateTime.Now;

		quitTime = DateTime.FromBinary(Convert.ToInt64(GetQuitTime()));
		nextLoginDate = DateTime.FromBinary(Convert.ToInt64(GetNextLoginDate()));
		// With no stored start this is DateTime.MinValue, so the bonus reads as expired.
		statBonusStart = GetStatBonusStart();

		daysLoggedIn = GetDaysLoggedIn();
	}

	void ShowDailyReward()
	{
		StartCoroutine("ShowDailyRewardCoroutine");
	}

	IEnumerator ShowDailyRewardCoroutine()
	{

		MainMenuManager.instance.canSetFocus = false;

		yield return new WaitForSeconds(0.5f);

		AudioManager.instance.play_sfx("Audio/SFX2.0/Daily reward item reveal", Vector3.zero, 1f);

		popupShade.SetActive(true);
		container.SetActive(true);
		container.transform.localScale = GenericPopupManager.POPUP_BASE_SCALE;
		iTween.ScaleTo(container, iTween.Hash("scale", Vector3.one, "time", 0.1f));

		Color32 orange = new Color32(245, 203, 8, 255);

		// Days before today are shown as collected; with daysLoggedIn at 0 none are.
		if(daysLoggedIn != 0)
		{
			for(int i = 0; i < daysLoggedIn; i++)
			{
				rewards[i].EnableReward(true);
				rewards[i].ChangeBoxColor(orange);
				rewards[i].SetCollected();
			}
		}
		
		for(int i = daysLoggedIn; i < rewards.Count; i++)
		{
			rewards[i].EnableReward(false);
			rewards[i].ChangeBoxColor(Color.white);
		}
		

		// Today's box is revealed only after this delay.
		yield return new WaitForSeconds(0.8f);

		// Requires daysLoggedIn to be below rewards.Count; OnClickClaim wraps it back to 0 at 5.
		rewards[daysLoggedIn].EnableReward(true);
		rewards[daysLoggedIn].ChangeBoxColor(orange);
		rewards[daysLoggedIn].SetClaim();

		switch(daysLoggedIn)
		{
			case 0:
				AudioManager.instance.play_sfx("Audio/SFX2.0/Cash normal", Vector3.zero, 1f);
				break;
			case 1:
				AudioManager.instance.play_sfx("Audio/SFX2.0/Stats normal", Vector3.zero, 1f);
				break;
			case 2:
				AudioManager.instance.play_sfx("Audio/SFX2.0/Cash normal", Vector3.zero, 1f);
				break;
			case 3:
				AudioManager.instance.play_sfx("Audio/SFX2.0/Cash-Gold Medium", Vector3.zero, 1f);
				break;
			case 4:
				AudioManager.instance.play_sfx("Audio/SFX2.0/Player Unlock v2", Vector3.zero, 1f);
				break;
			default:
				AudioManager.instance.play_sfx("Audio/SFX2.0/Cash normal", Vector3.zero, 1f);
				break;
		}
		
	}
	
	void HideDailyReward()
	{
		StartCoroutine("HideDailyRewardCoroutine");
	}

	IEnumerator HideDailyRewardCoroutine()
	{
		container.transform.localScale = Vector3.one;
		iTween.ScaleTo(container, iTween.Hash("scale", GenericPopupManager.POPUP_BASE_SCALE, "time", 0.1f));

		yield return new WaitForSeconds(0.2f);

		container.SetActive(false);

		popupShade.SetActive(false);

		MainMenuManager.instance.canSetFocus = true;
	}

	public void OnClickClaim()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
		
		// The reward is applied before the counter moves on, so the reward's popup reads the
		// current day as daysLoggedIn + 1.
		rewards[daysLoggedIn].ApplyReward();
		// Its claim button goes off at once, so a second tap during the hide claims nothing.
		rewards[daysLoggedIn].SetCollected();

		HideDailyReward();

		daysLoggedIn++;

		// After day five the cycle restarts at day one (index 0).
		if(daysLoggedIn >= 5)	//MAX DAYS
			daysLoggedIn = 0;
		
		SaveDaysLoggedIn();

		// The next claim opens at midnight after loadTime, not 24 hours after this claim.
		SaveNextLoginDate();
	}


	public bool WillShowDailyRewardPopup()
	{
		if(CheckIfCanShowDailyReward())
		{
			ShowDailyReward();

			return true;
		}

		return false;
	}

	bool CheckIfCanShowDailyReward()
	{
		if(PlayerDataController.instance.isStage0)
			return false;

		// The popup shows if loadTime falls on the day of nextLoginDate, on or after it.
		if(loadTime >= nextLoginDate)
		{
			if(loadTime < nextLoginDate.Date.AddDays(1))
			{
				return true;
			}
		}

		// A gap past that day resets the streak to day one but still shows the popup.
		if(loadTime >= nextLoginDate.Date.AddDays(1))
		{
			daysLoggedIn = 0; //reset to day 1
			return true;
		}

		return false;
	}

	public bool CheckIfStatBonusInEffect()
	{
		// The bonus lasts 24 hours from the last stored start.
		return DateTime.Now.Subtract(statBonusStart).TotalHours < 24;
	}

	public void CheckStatBonusIfExpired()
	{
		if(!CheckIfStatBonusInEffect())
		{
			PlayerDataController.instance.statBonusMultipler = 1f;
			HideStatUpIndicator();
			CancelInvoke("CheckStatBonusIfExpired");
		}
	}

	public void HideStatUpIndicator()
	{
		bonusStatIndicator.SetActive(false);
	}

	//--Saving data
	public void SaveQuitTime()
	{
		SaveData.instance.SetString(QUIT_TIME, DateTime.Now.ToBinary().ToString());
	}

	public string GetQuitTime()
	{
		string quitTimeRetrieved = SaveData.instance.GetString(QUIT_TIME);

		// A missing quit time falls back to loadTime.
		if(quitTimeRetrieved == string.Empty)
		{
			quitTimeRetrieved = loadTime.ToBinary().ToString();
		}

		return quitTimeRetrieved;
	}

	public void SaveNextLoginDate()
	{
		nextLoginDate = loadTime.Date.AddDays(1);

		SaveData.instance.SetString(NEXT_LOGIN_DATE, nextLoginDate.ToBinary().ToString());
	}

	public string GetNextLoginDate()
	{
		string nextLoginDateRetrieved = SaveData.instance.GetString(NEXT_LOGIN_DATE);

		//FIRST TIME PLAYER
		if(nextLoginDateRetrieved == string.Empty)
		{
			// For a first-time player nextLoginDate becomes loadTime, so the popup can show on the
			// first load.
			nextLoginDateRetrieved = loadTime.ToBinary().ToString();
		}

		return nextLoginDateRetrieved;
	}

	public int GetDaysLoggedIn()
	{
		return SaveData.instance.GetInt(DAYS_LOGGED_IN, 0);
	}

	public void SaveDaysLoggedIn()
	{
		SaveData.instance.SetInt(DAYS_LOGGED_IN, daysLoggedIn);
	}

	public void SaveStatBonusStart()
	{
		SaveData.instance.SetString(STAT_BONUS_START, DateTime.Now.ToBinary().ToString());
	}

	public DateTime GetStatBonusStart()
	{
		string statBonusStartRetrieved = SaveData.instance.GetString(STAT_BONUS_START);

		if(statBonusStartRetrieved == string.Empty)
		{
			statBonusStartRetrieved = DateTime.MinValue.ToBinary().ToString();
		}

		return DateTime.FromBinary(Convert.ToInt64(statBonusStartRetrieved));
	}


	public void ResetDailyLoginData()
	{
		// Setting the date to the day before today makes the popup due again on the next check.
		nextLoginDate = loadTime.Date.AddDays(-1);

		SaveData.instance.SetString(NEXT_LOGIN_DATE, nextLoginDate.ToBinary().ToString());
	}

}
