/*
 * Shows a gold-sale promotion popup and records when it was shown. While no other main-menu panel
 * or daily reward is open, pressing B builds the promotion, shows it with store, no and closed
 * callbacks, and saves the current time. Choosing the store only sets a flag; the closed callback
 * reads it and opens the store on gold. Choosing no clears the current promotion. The last
 * promotion time is saved as a binary DateTime string and read back by GetLastPromotionDate.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PromotionManager : MonoBehaviour 
{
	private const float MIN_TIME_IN_SEC = 180.0f; //3 minutes
	private const float MAX_TIME_IN_SEC = 300.0f; //5 minutes
	private const int MIN_TIME_IN_DAYS = 5; 
	private const int MAX_TIME_IN_DAYS = 8; 

	public static PromotionManager instance;
	
	private float elapsedTime = 0;
	private float triggerTime;
	private string randomKey;
	
	private bool isBucks = false;
	
	private Dictionary<string, float[]> bucksGameValue = new Dictionary<string, float[]>
	{
		{ "Bucks1", new float[2] { 100000, 0.99f}},
		{ "Bucks2", new float[2] { 600000, 4.99f}},
		{ "Bucks3", new float[2] { 1400000, 9.99f}},
		{ "Bucks4", new float[2] { 3700000, 19.99f}},
		{ "Bucks5", new float[2] { 12600000, 49.99f}},
		{ "Bucks6", new float[2] { 40400000, 99.99f}},
	};
	
	private Dictionary<string, float[]> goldGameValue = new Dictionary<string, float[]>
	{
		//first value is the ammount of gold or bucks
		//second value is the USD equivalent
		{ "Gold1", new float[2] { 20, 0.99f}},
		{ "Gold2", new float[2] { 120, 4.99f}},
		{ "Gold3", new float[2] { 290, 9.99f}},
		{ "Gold4", new float[2] { 730, 19.99f}},
		{ "Gold5", new float[2] { 2520, 49.99f}},
		{ "Gold6", new float[2] { 8080, 99.99f}},
	};
	
	private GenericPopupManager popupManager
	{ get { return GenericPopupManager.instance; } }
	
	/// <summary>
	/// Static, so it is shared by every instance; null means no offer is active, which is what
	/// CheckPromoIfAvailable reports.
	/// </summary>
	public static Promotion currentPromotion;
	
	void Start()
	{
		if (instance == null)
		{
			instance = this;
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.B) && CheckIfInMainMenu()){
			ShowPromotion();
		}
	}
	/// <summary>
	/// Random.Range with floats can return any value from 180 to 300 seconds, both ends included.
	/// </summary>
	float GetRandomTriggerTime()
	{
		return UnityEngine.Random.Range(MIN_TIME_IN_SEC, MAX_TIME_IN_SEC);
	}
	
	/// <summary>
	/// Each reset draws a new target, so consecutive countdowns can differ in length.
	/// </summary>
	public void ResetTimer()
	{
		elapsedTime = 0;
		triggerTime = GetRandomTriggerTime();
	}
	
	public bool CheckPromoIfAvailable()
	{
		return (currentPromotion != null);
	}
	
	public bool WillShowPromotionPopup()
	{
		return false;
	}
	
	bool CheckIfInMainMenu()
	{
		// Returns true only when none of the five panels is active and the daily reward is not
		// shown.
		return 	!(MainMenuManager.instance.settingsPopUp.activeSelf ||
		  MainMenuManager.instance.upgradesPanel.activeSelf ||
		  MainMenuManager.instance.editTeamPopUp.activeSelf ||
		  MainMenuManager.instance.newTroopsPopup.activeSelf ||
		  MainMenuManager.instance.storePopUp.activeSelf ||
		  MainMenuManager.instance.dailyReward.isShown);
	}
	
	void ShowPromotion()
	{
		// Each call replaces any earlier promotion; the 0.5 bonus corresponds to the 50% more that
		// the message promises.
		currentPromotion = new Promotion("GOLD SALE!", "ONE TIME OFFER\nGET 50% MORE WHEN YOU BUY GOLD", 
		                                 "Sprites/UI3.0/DailyRewardAndPromotion/goldTruckLoad",
		                                 Promotion.PromotionType.GOLD_SALE, 0.5f);
		
		GenericPopupManager.instance.ShowPromotionPopup(
			currentPromotion.msgBody, 
			OnClickStore,
			OnClickNo,
			OnPopupClosed,
			0.1f);
		
		// The date is saved as soon as the popup appears, whatever the player then chooses.
		SaveLastPromotionDate();
	}
	
	IEnumerator BuyGoldCoroutine()
	{
		// isBucks selects the table: true adds cash from bucksGameValue, false adds gold from
		// goldGameValue. randomKey must name an entry in that table or the lookup throws. The
		// float amount is cast to int, so 2520 adds 2520.
		if (isBucks){
			PlayerDataController.instance.cash += (int)bucksGameValue[randomKey][0];
		} else {
			PlayerDataController.instance.gold += (int)goldGameValue[randomKey][0];
		}
		
		yield break;
	}
	
	bool didClickStore = false;
	public void OnClickStore()
	{
		popupManager.HidePopup();
		// Only records the choice; OnPopupClosed opens the store once the popup's close callback
		// runs.
		didClickStore = true;
	}
	
	void OnClickNo()
	{
		Debug.Log("OnClickPromotionNo");
		popupManager.HidePopup();
		
		currentPromotion = null;
	}

	void OnPopupClosed()
	{
		// The flag is cleared after use, so a later close that did not come from the store button
		// leaves the store shut.
		if (didClickStore){
			MainMenuManager.instance.storePopUp.SetActive(true);
			MainMenuManager.instance.ShowGold();
			didClickStore = false;
		}
	}
	
	void OnClickPromotionYes()
	{
		Debug.Log("OnClickPromotionYes");
		StartCoroutine("BuyGoldCoroutine");
		popupManager.HidePopup();
	}
	
	public void SaveLastPromotionDate()
	{
		// ToBinary keeps the DateTime kind, so FromBinary restores the same local time.
		SaveData.instance.SetString("LASTPROMOTIONDATE", DateTime.Now.ToBinary().ToString());
	}
	
	public DateTime GetLastPromotionDate()
	{
		string time = SaveData.instance.GetString("LASTPROMOTIONDATE");
		
		// With nothing saved, the current time is returned.
		if (time == string.Empty)
		{
			return DateTime.Now;
		}
		
		return DateTime.FromBinary(Convert.ToInt64(time));
	}
}

/// <summary>
/// Read-only set of a promotion's texts, sprite path, type and bonus, fixed when it is constructed.
/// </summary>
public class Promotion
{
	private string _msgHeader;
	private string _msgBody;
	private string _spritePath;
	private PromotionType _promoType;
	private float _saleBonus;
	
	public enum PromotionType { GOLD_SALE, CASH_SALE }
	
	public Promotion(string header, string body, string spritePath, PromotionType promoType, float saleBonus)
	{
		_msgHeader = header;
		_msgBody = body;
		_spritePath = spritePath;
		_promoType = promoType;
		_saleBonus = saleBonus;
	}
	
	public string msgHeader { get { return _msgHeader; } }
	public string msgBody { get { return _msgBody; } }
	public string spritePath { get { return _spritePath; } }
	public PromotionType promoType { get { return _promoType; } }
	public float saleBonus { get { return _saleBonus; } }
	
}
