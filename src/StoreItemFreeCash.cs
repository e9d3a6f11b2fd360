using UnityEngine;

// The store's free cash: watching an ad to the end pays cashAmount
// (StorePopupController.GetFreeCash). The store turns the button off when no ad is ready.
public class StoreItemFreeCash : StoreItem {

	public UIButton button;
	public int cashAmount;

	void OnClick () {
		StorePopupController.instance.GetFreeCash(this);
	}
}
