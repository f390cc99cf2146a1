using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the app store (BillingStore) for a book's price and for its purchase; a paid purchase
/// activates bookIDToBuy.
/// </summary>
public class AppPurchaser : MonoBehaviour {
	[HideInInspector]
	public string bookIDToBuy;
	public Text priceLabel;

	public void LoadPrice(string iapID){
		if(priceLabel){
			priceLabel.text = BillingStore.GetPrice(iapID) ?? string.Empty;
		}
	}

	public void BuyProductID(string iapID){
		BillingStore.Purchase(iapID, OnPurchaseAnswer);
	}

	private void OnPurchaseAnswer(string iapID, bool isPaid){
		if(!isPaid){
			Debug.Log("Purchase was not paid: " + iapID);
			return;
		}
		Singleton<BooksCollection>.Instance.ActivateItem(bookIDToBuy);
		Singleton<BooksManager>.Instance.UpdateControlState();
	}
}
