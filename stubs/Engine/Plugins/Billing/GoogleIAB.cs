// Stands in for Prime31's Google IAB plug-in (namespace Prime31: GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Billing answers unpaid: purchaseProduct logs to EngineHost.Host.Log and raises
// GoogleIABManager.purchaseFailedEvent (response 1, user cancelled). Only a test may mark a purchase paid,
// with GoogleIAB.completePurchaseForTest; nothing in the game or the player calls it. queryInventory lists
// each SKU asked about at the plain price "0.99", with nothing owned.
using System;
using System.Collections.Generic;
using System.Text.Json;
using EngineHost;

namespace Prime31
{
    public class GooglePurchase
    {
        public string orderId { get; internal set; }
        public string productId { get; internal set; }
        public long purchaseTime { get; internal set; }
        public string developerPayload { get; internal set; }
        public string purchaseToken { get; internal set; }
        public string signature { get; internal set; }
        public string originalJson { get; internal set; }
    }

    public class GoogleSkuInfo
    {
        public string productId { get; internal set; }
        public string price { get; internal set; }
    }

    public static class GoogleIABManager
    {
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

        internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> owned, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, skus); }
        internal static void RaisePurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
    }

    public static class GoogleIAB
    {
        static readonly Dictionary<string, string> sPayloads = new Dictionary<string, string>(); // sku -> last developer payload
        static int sOrders;

        public static void purchaseProduct(string sku, string developerPayload)
        {
            sPayloads[sku] = developerPayload;
            Host.Log.Add("GoogleIAB purchase " + sku + " not paid");
            GoogleIABManager.RaisePurchaseFailed("User canceled", 1);
        }

        public static void queryInventory(string[] skus)
        {
            var found = new List<GoogleSkuInfo>();
            foreach (var sku in skus) found.Add(new GoogleSkuInfo { productId = sku, price = "0.99" });
            GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), found);
        }

        public static void consumeProduct(string sku) { Host.Log.Add("GoogleIAB consume " + sku); }

        // Tests only: the store reports sku as bought, with its receipt fields filled (unsigned).
        public static void completePurchaseForTest(string sku)
        {
            string payload;
            sPayloads.TryGetValue(sku, out payload);
            var p = new GooglePurchase
            {
                orderId = "GPA.TEST-" + ++sOrders,
                productId = sku,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                developerPayload = payload ?? "",
                purchaseToken = "testtoken_" + sku + "_" + sOrders,
                signature = "unsigned-test",
            };
            p.originalJson = JsonSerializer.Serialize(new Dictionary<string, object> {
                { "orderId", p.orderId }, { "productId", p.productId }, { "purchaseTime", p.purchaseTime }, { "purchaseState", 0 },
                { "developerPayload", p.developerPayload }, { "purchaseToken", p.purchaseToken } });
            Host.Log.Add("GoogleIAB purchase " + sku + " paid by test");
            GoogleIABManager.RaisePurchaseSucceeded(p);
        }
    }
}
