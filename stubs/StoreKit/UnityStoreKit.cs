// Stand-in for the UnityStoreKit in-app billing plugin, written for this build from its callers: no billing plugin here.
// Billing is supported and every purchase answers unpaid (cancelled). Only a test's own PayNextPurchase
// call makes the next purchase succeed. A plain singleton, not a scene object: it and its subscribers
// outlive scene loads; tests call ResetForTest() next to Host.Reset().
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityStoreKit {

	static UnityStoreKit instance;
	public static UnityStoreKit Instance { get { return instance ?? (instance = new UnityStoreKit()); } }

	public static event Action<Product> OnPurchaseSuccess;
	public static event Action<Product> OnPurchaseCancelled;

	public bool isBillingSupported { get { return true; } }

	// The product ids asked for, in order (for tests).
	public readonly List<string> requestedPurchases = new List<string>();

	Product? paidNext;

	public void Buy(string productId) {
		requestedPurchases.Add(productId);
		if (paidNext.HasValue) {
			Product product = paidNext.Value;
			paidNext = null;
			Debug.Log("UnityStoreKit: purchase of " + productId + " paid");
			if (OnPurchaseSuccess != null) OnPurchaseSuccess(product);
			return;
		}
		Debug.Log("UnityStoreKit: purchase of " + productId + " cancelled");
		Product cancelled = new Product();
		cancelled.productId = productId;
		if (OnPurchaseCancelled != null) OnPurchaseCancelled(cancelled);
	}

	// Test-only: the next Buy succeeds once and hands over this product.
	public void PayNextPurchase(Product product) {
		paidNext = product;
	}

	// Test-only: a fresh store with no subscribers and no paid purchase waiting.
	public static void ResetForTest() {
		instance = null;
		OnPurchaseSuccess = null;
		OnPurchaseCancelled = null;
	}
}
