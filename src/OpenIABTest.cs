using System.Collections.Generic;
using UnityEngine;
using Prime31;
using NordaVel.NetworkInterface;
using NordaVel.Structs;

/// <summary>
/// Sits between the Google billing plug-in and MainApp, on the "InAPPBilling" object. A purchase
/// the store reports bought is only handed to the server as a receipt (MainApp
/// SendPaymentReceiptToServer → PaymentReceiptTask); the server's check decides, and on its
/// success MainApp calls consumeProduct. A failed purchase is shown to the player in the shop.
/// Nothing is granted here.
/// </summary>
public class OpenIABTest : MonoBehaviour
{
	bool registered;

	/// <summary>
	/// Called each time the product list has gem products: listens to the store's results and asks
	/// the store about the list's gem and promo SKUs, whose details the gems and shop tabs show.
	/// </summary>
	public void MapAndInitializeStore ()
	{
		if (!registered) {
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
			GoogleIABManager.purchaseFailedEvent += purchaseFailed;
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
			registered = true;
		}
		List<string> skus = new List<string> ();
		foreach (InAppProductInfo product in MainApp.m_mainApp.inAppProductStruct.inappGemsProductInfo) {
			skus.Add (product.getProductId ());
		}
		foreach (InAppPromoInfoStruct promo in MainApp.m_mainApp.inAppProductStruct.promoInfo) {
			skus.Add (promo.getProductId ());
		}
		GoogleIAB.queryInventory (skus.ToArray ());
	}

	/// <summary>
	/// The player's jid node goes with the purchase as its developer payload, as the shop sends it.
	/// </summary>
	public void PurchaseProduct (string sku)
	{
		GoogleIAB.purchaseProduct (sku, MainApp.m_mainApp.CurrentUser.FriendJid.Node);
	}

	public void consumeProduct (string sku)
	{
		GoogleIAB.consumeProduct (sku);
	}

	public void unRegisterAllEvents ()
	{
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceeded;
		registered = false;
	}

	void OnDestroy ()
	{
		unRegisterAllEvents ();
	}

	void queryInventorySucceeded (List<GooglePurchase> owned, List<GoogleSkuInfo> skus)
	{
		Inventory inventory = new Inventory ();
		foreach (GoogleSkuInfo sku in skus) {
			inventory.AddSkuDetails (new SkuDetails { Sku = sku.productId, Price = sku.price });
		}
		MainApp.m_mainApp.InAppInventory = inventory;
		MainApplication.mApp.FireInventoryReceived ();
	}

	void purchaseSucceeded (GooglePurchase purchase)
	{
		MainApp.m_mainApp.SendPaymentReceiptToServer (purchase.productId, purchase.originalJson, purchase.signature);
	}

	void purchaseFailed (string error, int response)
	{
		MainApplication.mApp.showNotification ("Purchase failed: " + error);
	}
}
