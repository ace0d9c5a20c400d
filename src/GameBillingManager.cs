/*
 * Connects the game to the Android in-app billing client and turns store callbacks into rewards.
 * init registers three products, subscribes the purchase, consume and setup handlers, and
 * connects. A successful connection fetches product details, and a successful fetch runs
 * UpdateStoreData and sets isInited. A coin pack purchase is consumed right away and its coins are
 * granted only in the consume callback, while the unlimited product is granted directly on
 * purchase. purchase locks the GUI, and the handlers unlock it on a failed purchase, a consumed
 * pack or the unlimited purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameBillingManager : MonoBehaviour {

    public const string COINS_ITEM = "small_coins_bag";
    public const string COINS_BOOST = "coins_bonus";
    public const string COINS_PACK01 = "coins_pack01";
    public const string COINS_PACK02 = "coins_pack02";
    public const string COINS_UNLIMITED = "coins_unlimited";

    /// <summary>
    /// Set only after product details load successfully, not when the connection itself succeeds.
    /// </summary>
    private static bool _isInited = false;
    /// <summary>
    /// Guards init so handlers are subscribed once; a second subscription would run each callback
    /// twice and grant rewards twice.
    /// </summary>
    private static bool ListnersAdded;

    public static void init(){

        if (ListnersAdded) {
            return;
        }

        // Only these three SKUs are registered with the client; COINS_ITEM and COINS_BOOST are not
        // added here.
        AndroidInAppPurchaseManager.Client.AddProduct (COINS_PACK01);
        AndroidInAppPurchaseManager.Client.AddProduct (COINS_PACK02);
        AndroidInAppPurchaseManager.Client.AddProduct (COINS_UNLIMITED);

		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed +=  OnProductConsumed;

		AndroidInAppPurchaseManager.ActionBillingSetupFinished  += OnBillingConnected;
		AndroidInAppPurchaseManager.Client.Connect();  
		ListnersAdded = true;
    }

    public static void purchase(string SKU){
    		Debug.Log("buying " + SKU);
    		// The lock stays on until one of the handlers below clears it.
    		GUIRoot.Instance.Locked = true;
			AndroidInAppPurchaseManager.Client.Purchase(SKU);
    }

    public static void consume(string SKU){
			AndroidInAppPurchaseManager.Client.Consume(SKU);
    }

    public static bool isInited
    {
        get
        {
            return _isInited;
        }
    }


    /// <summary>
    /// Packs are consumable, so they are consumed here and rewarded in OnProcessingConsumeProduct;
    /// the unlimited SKU stays owned and is rewarded at once with fromPurchase set.
    /// </summary>
    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
       switch (purchase.SKU) {
        case COINS_PACK01:
			consume(COINS_PACK01);
			break;
        case COINS_PACK02:
			consume(COINS_PACK02);
			break;
        case COINS_UNLIMITED:
		    GUIRoot.Instance.Locked = false;
            GameData.Instance.EnableUnlimited(true);
        break;
    }

    }

     private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
        switch (purchase.SKU) {
        // Pack 01 grants 50 coins and pack 02 grants 100; both also turn ads off.
        case COINS_PACK01:
			GUIRoot.Instance.Locked = false;
			ScoreManager.Instance.IncreaseCoins(50);
			GameData.Instance.DisableAds();
			break;
        case COINS_PACK02:
			GUIRoot.Instance.Locked = false;
			ScoreManager.Instance.IncreaseCoins(100);
			GameData.Instance.DisableAds();
			break;
        }

   }


   private static void OnProductPurchased(BillingResult result) {
            if(result.IsSuccess) {
                OnProcessingPurchasedProduct(result.Purchase);
            } else {
          	GUIRoot.Instance.Locked = false;
            }

            Debug.Log("Purchased Responce: " + result.Response.ToString() + " " + result.Message);

    }

    private static void OnProductConsumed(BillingResult result) {
            if(result.IsSuccess) {
                OnProcessingConsumeProduct(result.Purchase);

            } else  {
            }
        Debug.Log("Cousume Responce: " + result.Response.ToString() + " " + result.Message);
    }
    private static void OnBillingConnected(BillingResult result) {
        // Unsubscribes itself so a later setup event does not fetch products again.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if(result.IsSuccess) {
          
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        } 

        Debug.Log("Connection Responce: " + result.Response.ToString() + " " + result.Message);
    }
    //--------------------------------------
    // Store Callbacks
    //--------------------------------------

    private static void OnRetrieveProductsFinised(BillingResult result) {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
        if(result.IsSuccess) {
       
            UpdateStoreData();
            _isInited = true;
        } else {

        }
    }
    //--------------------------------------
    // Private Methods
    //--------------------------------------
    private static void UpdateStoreData() {


          foreach(GoogleProductTemplate template in AndroidInAppPurchaseManager.Client.Inventory.Products) {
                Debug.Log("Loaded product: " + template.Title);
       
        }

        // A pack still owned at startup is consumed now, and the consume callback then grants its
        // coins.
        if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(COINS_PACK01)) {
            consume(COINS_PACK01);
        }

		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(COINS_PACK02)) {
            consume(COINS_PACK02);
        }

		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(COINS_UNLIMITED)) {
            // Called without fromPurchase, so restoring an owned unlimited item sends no commerce
            // analytics event.
            GameData.Instance.EnableUnlimited();
        }

    }

}
