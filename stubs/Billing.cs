// Stand-in for the Android in-app billing plug-in (AndroidInAppPurchaseManager, BillingResult,
// GooglePurchaseTemplate, GoogleProductTemplate) and for FakeBilling. No store is reached:
// connecting and product details succeed, every purchase is answered unpaid and nothing is
// owned. Only a test's own call to AnswerNextPurchasePaid makes the next answer a paid one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string Title;
}

public class BillingResult
{
    public const int OK = 0, USER_CANCELED = 1, ITEM_NOT_OWNED = 8;
    public int Response;
    public string Message;
    public GooglePurchaseTemplate Purchase;
    public bool IsSuccess { get { return Response == OK; } }

    public BillingResult(int response, string message, string sku = null)
    {
        Response = response;
        Message = message;
        Purchase = new GooglePurchaseTemplate { SKU = sku };
    }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    internal HashSet<string> owned = new HashSet<string>();
    public bool IsProductPurchased(string sku) { return owned.Contains(sku); }
}

public class AndroidInAppPurchaseManager
{
    private static AndroidInAppPurchaseManager _client;
    private static bool _nextPaid;
    private readonly List<string> _skus = new List<string>();

    public static AndroidInAppPurchaseManager Client { get { return _client ?? (_client = new AndroidInAppPurchaseManager()); } }
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    public AndroidInventory Inventory = new AndroidInventory();
    public List<string> purchaseRequests = new List<string>();

    /// <summary>For tests only: the next purchase is answered paid.</summary>
    public static void AnswerNextPurchasePaid() { _nextPaid = true; }

    public void AddProduct(string sku) { _skus.Add(sku); }

    public void Connect()
    {
        // The setup result is raised at once, inside Connect, whereas the real plugin answers
        // later, after binding to the Google Play billing service.
        if (ActionBillingSetupFinished != null) ActionBillingSetupFinished(new BillingResult(BillingResult.OK, "Setup successful"));
    }

    public void RetrieveProducDetails()
    {
        Inventory.Products.Clear();
        // Each product's title is its SKU here, whereas the real store returns the title set for
        // that product.
        foreach (var sku in _skus) Inventory.Products.Add(new GoogleProductTemplate { SKU = sku, Title = sku });
        if (ActionRetrieveProducsFinished != null) ActionRetrieveProducsFinished(new BillingResult(BillingResult.OK, "Products retrieved"));
    }

    public void Purchase(string sku)
    {
        purchaseRequests.Add(sku);
        bool paid = _nextPaid;
        _nextPaid = false;
        if (paid) Inventory.owned.Add(sku);
        var result = paid ? new BillingResult(BillingResult.OK, "Purchased", sku) : new BillingResult(BillingResult.USER_CANCELED, "Not paid", sku);
        Debug.Log("Billing: " + sku + " " + result.Message);
        // The purchase answer is raised before Purchase returns, whereas on a device it arrives
        // later, after the Google Play purchase screen closes.
        if (ActionProductPurchased != null) ActionProductPurchased(result);
    }

    public void Consume(string sku)
    {
        bool owned = Inventory.owned.Remove(sku);
        var result = owned ? new BillingResult(BillingResult.OK, "Consumed", sku) : new BillingResult(BillingResult.ITEM_NOT_OWNED, "Not owned", sku);
        if (ActionProductConsumed != null) ActionProductConsumed(result);
    }
}

public static class FakeBilling
{
    public static void purchase(string sku) { AndroidInAppPurchaseManager.Client.Purchase(sku); }
}
