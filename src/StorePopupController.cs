/*
 * Drives a store popup that sells gold through in-app purchase, exchanges gold for cash, and
 * grants cash for watching ads. A gold purchase runs in steps: BuyGold stores the chosen item and
 * asks for confirmation, BuyGoldConfirmed only sets willBuyGold and hides the popup, and
 * BuyGoldClosed, handed to the popup manager as a separate callback, starts the store purchase
 * when that flag is set. UnityStoreKit then reports success to OnItemPurchased, which credits gold
 * using the stored item. Store events are subscribed in OnEnable and removed in OnDisable and
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StorePopupController : MonoBehaviour {

	public static StorePopupController instance;

	public UI2DSprite goldTabContainer;
	public UI2DSprite cashTabContainer;
	public UI2DSprite BackButton;
	public StoreItemFreeCash freeCashButton;
	
	public 
	List<StoreItemGold> storeItemsGold = new List<StoreItemGold>();

	private PlayerDataController _pdataController;
	protected PlayerDataController pdataController{
		get{
			// Caches PlayerDataController.instance on first access; if that is still null, the
			// lookup repeats on the next access.
			return _pdataController ?? (_pdataController = PlayerDataController.instance);
		}
	}

	private StoreItemGold activeGoldItem;
	private bool _isBuying;

	private bool willBuyGold;
	void Awake(){
		// Only the first controller to wake becomes the shared instance.
		if (instance == null)
			instance = this;
	}
	
	void OnDestroy(){
		instance = null;
		
		UnityStoreKit.OnPurchaseSuccess -= OnItemPurchased;
		UnityStoreKit.OnPurchaseCancelled -= OnItemCancelled;
	}

	void OnEnable(){
		foreach (StoreItemGold item in storeItemsGold){
			item.IsEnabled = true;
		}
				
		Handheld.StopActivityIndicator();
		
		if (AdManager.Instance.CanShowAds())
		{
			freeCashButton.costLabel.text = "Watch Ads";
			freeCashButton.button.isEnabled = true;
			
			freeCashButton.gameObject.GetComponent<BoxCollider>().enabled = true;
		}
		
		else{
			Debug.Log ("UNAVAIALABLE");
			
			freeCashButton.costLabel.text = "Unavailable";
			freeCashButton.button.isEnabled = false;
			freeCashButton.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		
		
		// Paired with the removals in OnDisable, so toggling the popup does not subscribe the
		// handlers twice.
		UnityStoreKit.OnPurchaseSuccess += OnItemPurchased;
		UnityStoreKit.OnPurchaseCancelled += OnItemCancelled;
	}

	void OnDisable(){
		Handheld.StopActivityIndicator();
		UnityStoreKit.OnPurchaseSuccess -= OnItemPurchased;
		UnityStoreKit.OnPurchaseCancelled -= OnItemCancelled;
	}
	
	public void BuyGold(StoreItemGold s){
		// activeGoldItem must stay set until OnItemPurchased runs, since the sale flag and bonus
		// are read from it there.
		activeGoldItem = s;
		
		GenericPopupManager.instance.ShowGenericYesNoPopup("Buy Gold", "Are you sure you want to buy " +
			"\n" + s.value +
			" gold for " + s.localMarketPrice + "?", 
			()=>{BuyGoldConfirmed();},
			null, () => BuyGoldClosed(),
			0f);
	}
	void BuyGoldConfirmed(){
		willBuyGold = true;
		GenericPopupManager.instance.HidePopup();
	}
	void BuyGoldClosed(){
		// Closing without confirmation leaves the flag false and only re-enables the gold buttons.
		if (willBuyGold){
			willBuyGold = false;
			
			//test network availability
			if (Application.internetReachability != NetworkReachability.NotReachable){
				if (UnityStoreKit.Instance.isBillingSupported){
					UnityStoreKit.Instance.Buy(activeGoldItem.iapID);
				}
				else{
					GenericPopupManager.instance.ShowGenericOKPopup("Store",
						"Store unavailable or\n" + "invalid google account",
						Color.red, 0.1f);
				}
			}
			else{
				Handheld.StopActivityIndicator();
				
				GenericPopupManager.instance.ShowGenericOKPopup("In-App Purchase",
					"Cannot access store.\n" +
					"Please check your internet connection.",
				Color.red, ()=> OnClickCannotAccessStore(), 0.1f);
			}
		}
		else{
			SetAllButtonsActive(true);
		}
	}
	
	void OnClickCannotAccessStore(){
	}

	public void BuyCashWithGold(StoreItemCash s){
		// With 100 gold and a cost of 50, gold drops to 50 and cashAmount is added to cash; "c0"
		// formats as currency with no decimals, following the current culture.
		if (pdataController.gold >= s.goldCost){
			pdataController.gold -= s.goldCost;
			pdataController.cash += s.cashAmount;
			
			GenericPopupManager.instance.ShowGenericOKPopup("transaction complete",
				"successfully bought " + s.cashAmount.ToString("c0"),
				Color.red, 0.1f);
		}
		else{
			GenericPopupManager.instance.ShowGenericOKPopup("insufficient gold",
				"you need " + s.goldCost.ToString("n0") + " gold\n" +
				"to buy " + s.cashAmount.ToString("c0") + " cash",
				Color.red, 0.1f);
		}
	}
	
	public void GetFreeCash(StoreItemFreeCash s){
		if (AdManager.Instance.CanShowAds())
		{
			// RewardFreeCash is subscribed before the ad starts and removes itself when called, so
			// each subscription pays out once.
			AdManager.Instance.OnAdFinished += RewardFreeCash;
			AdManager.Instance.ShowAds();
		}
		else
		{
			freeCashButton.costLabel.text = "Unavailable";
			freeCashButton.button.isEnabled = false;
			freeCashButton.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}

	void RewardFreeCash(){
		GenericPopupManager.instance.ShowGenericOKPopup("Free cash",
			"You received " + freeCashButton.cashAmount.ToString("c0") + " free cash\n" +
			"from watching ads!",
			Color.yellow, 0.1f);
		
		pdataController.cash += freeCashButton.cashAmount;
		AdManager.Instance.OnAdFinished -= RewardFreeCash;
	}
		
	public void OnItemPurchased(Product p){
		Debug.Log("StorePopupController OnItemPurchased " + p.productName + " " + p.productAmount);
		if (activeGoldItem.isOnSale) {
			// With productAmount 500 and saleBonus 100, an item on sale credits 600 gold.
			pdataController.gold += p.productAmount + activeGoldItem.saleBonus;
			GenericPopupManager.instance.ShowGenericOKPopup("PURCHASE SUCCESS",
			p.productAmount + activeGoldItem.saleBonus + " gold has been added to your account",
			Color.yellow, 0.1f);
			HeaderScript.instance.UpdateCash();
		} else {
			pdataController.gold += p.productAmount;
			GenericPopupManager.instance.ShowGenericOKPopup("PURCHASE SUCCESS",
			p.productAmount + " gold has been added to your account",
			Color.yellow, 0.1f);
			HeaderScript.instance.UpdateCash();
		}
	}
	
	public void OnItemCancelled(Product p){
	}
	
	public void EnableGoldSales(bool enabled){
		for (int i = 0; i < storeItemsGold.Count; i++) {
			storeItemsGold[i].EnableSale(enabled);
		}
	}

	void SetAllButtonsActive(bool flag){
		Debug.Log ("SET BUTTONS: " + flag.ToString());
		foreach (StoreItemGold item in storeItemsGold){
			item.IsEnabled = flag;
		}
	}
	
	//prevent 'double click' hack
	private IEnumerator PauseSetAllButtonsActiveCoroutine(bool flag){
		float t = 0f;
		
		const float waitDur = 1.5f;
		// Adds each frame's deltaTime and yields a frame until 1.5 seconds pass; at 60 frames per
		// second that is about 90 frames.
		while ((t += Time.deltaTime) < waitDur) {
			yield return null;
		}
		
		SetAllButtonsActive(flag);
	}

	void OnApplicationPause( bool flag ){
	}
	
}
