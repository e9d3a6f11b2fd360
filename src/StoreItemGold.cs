using UnityEngine;

// A gold pack of the store's gold tab, bought with real money through billing
// (StorePopupController.BuyGold). While a promotion runs it shows its sale bonus (the promotion's
// fraction of the pack's gold), which the store adds to the gold billing pays.
public class StoreItemGold : StoreItem {

	public int value;
	public string localMarketPrice;
	public string iapID;
	public GameObject saleBadge;

	bool _isOnSale;
	int _saleBonus;

	public bool isOnSale {
		get { return _isOnSale; }
	}

	public int saleBonus {
		get { return _saleBonus; }
	}

	void OnClick () {
		StorePopupController.instance.BuyGold(this);
	}

	public void EnableSale (bool enabled) {
		_isOnSale = enabled;
		_saleBonus = enabled ? Mathf.RoundToInt(value * PromotionManager.currentPromotion.saleBonus) : 0;
		StaticUtilities.SetGameObjectActive(saleBadge, enabled);
		valueLabel.text = enabled ? value.ToString("n0") + " + " + saleBonus.ToString("n0") : value.ToString("n0");
	}
}
