// Stand-in for the Prime31 Google IAB Android plug-in (only what the game calls); own code, headless. Answers UNPAID.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LitJson;

public class GooglePurchase
{
    public string orderId;
    public string productId;
    public string originalJson;
    public string signature;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}

/// <summary>Billing is supported but nothing is paid: a purchase fails unless a test calls SetPaidForTests(true).
/// Events are raised synchronously.</summary>
public static class GoogleIAB
{
    static bool bPaid;
    static int iOrders;
    static readonly List<GooglePurchase> lOwned = new List<GooglePurchase>();

    /// <summary>Test hook: true lets purchases succeed. Each call also forgets the owned purchases.</summary>
    public static void SetPaidForTests(bool _bPaid)
    {
        bPaid = _bPaid;
        lOwned.Clear();
    }

    /// <summary>
    /// publicKey is ignored and billing is reported supported at once, unlike the real plug-in,
    /// which asks Google Play.
    /// </summary>
    public static void init(string publicKey) { GoogleIABManager.RaiseBillingSupported(); }

    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> lSkus = new List<GoogleSkuInfo>();
        foreach (string sSku in skus)
            lSkus.Add(new GoogleSkuInfo { productId = sSku, price = "0.99 EUR" });
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(lOwned), lSkus);
    }

    public static void purchaseProduct(string sku)
    {
        if (!bPaid)
        {
            GoogleIABManager.RaisePurchaseFailed("purchase not paid");
            return;
        }
        GooglePurchase purchase = new GooglePurchase { orderId = "order_" + (++iOrders), productId = sku };
        purchase.originalJson = JsonMapper.ToJson(new Dictionary<string, string> { { "orderId", purchase.orderId }, { "productId", sku } });
        // The signature is a Base64 SHA-256 hash of the JSON, not Google Play's RSA signature, so
        // a real check against the public key fails.
        purchase.signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(purchase.originalJson)));
        lOwned.Add(purchase);
        GoogleIABManager.RaisePurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = lOwned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.RaiseConsumePurchaseFailed("item not owned");
            return;
        }
        lOwned.Remove(purchase);
        GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> _lPurchases, List<GoogleSkuInfo> _lSkus) { queryInventorySucceededEvent?.Invoke(_lPurchases, _lSkus); }
    internal static void RaisePurchaseSucceeded(GooglePurchase _purchase) { purchaseSucceededEvent?.Invoke(_purchase); }
    internal static void RaisePurchaseFailed(string _sError) { purchaseFailedEvent?.Invoke(_sError); }
    internal static void RaiseConsumePurchaseSucceeded(GooglePurchase _purchase) { consumePurchaseSucceededEvent?.Invoke(_purchase); }
    internal static void RaiseConsumePurchaseFailed(string _sError) { consumePurchaseFailedEvent?.Invoke(_sError); }
}
