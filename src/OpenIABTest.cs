using UnityEngine;
using Prime31;
using NordaVel.NetworkInterface;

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
	/// Called once the product list has gem products: listens to the store's purchase results.
	/// </summary>
	public void MapAndInitializeStore ()
	{
		if (registered) {
			return;
		}
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		registered = true;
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
		registered = false;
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
