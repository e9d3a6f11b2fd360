using UnityEngine;

// A cash pack of the store's cash tab, paid for with gold (StorePopupController.BuyCashWithGold).
public class StoreItemCash : MonoBehaviour {

	public int goldCost;
	public int cashAmount;

	void OnClick () {
		StorePopupController.instance.BuyCashWithGold(this);
	}
}
