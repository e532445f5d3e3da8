using System;
using UnityEngine;

/// <summary>
/// AP and CP refills, bought with diamonds or through the store's billing. It sits on the object
/// tagged StoreController; products 10 and 21 refill AP, 15 and 26 refill CP.
/// </summary>
public class StoreManager : MonoBehaviour {
	public static event Action onRefillOK = delegate {};
	public static event Action<string> onRefillFail = delegate {};
	public static event Action onRefillCPOK = delegate {};
	public static event Action<string> onRefillCPFail = delegate {};
	public static event Action onUpdateCoinOK = delegate {};

	int lastProduct;

	// 21 and 26, for Constant.rechargeCost diamonds
	public void PurchaseProductByCredit(int _product) {
		if (SavedData.Instance.iapCoins < Constant.rechargeCost) {
			Finish(_product, "Not enough diamonds");
			return;
		}
		SavedData.Instance.iapCoins -= Constant.rechargeCost;
		SavedData.Instance.Save();
		onUpdateCoinOK();
		Finish(_product, null);
	}

	// 10 and 15, paid through the store
	public void PurchaseProduct(int _product) {
		lastProduct = _product;
		Billing.Purchase(_product.ToString(), _error => Finish(_product, _error));
	}

	// Tries the last store purchase again.
	public void RetryUpdateCoin() {
		PurchaseProduct(lastProduct);
	}

	void Finish(int _product, string _error) {
		bool _cp = _product == 15 || _product == 26;
		if (_error == null) {
			if (_cp) onRefillCPOK(); else onRefillOK();
		} else if (_cp) {
			onRefillCPFail(_error);
		} else {
			onRefillFail(_error);
		}
	}
}
