/*
 * The project's glue between BillingExample and the billing plugin. init connects billing and
 * listens to its results, and isInited turns true once billing is connected. A successful purchase
 * raises the StoreController flag of its product, which StoreController.Update polls to grant it,
 * and the three coin packs are consumed at once so that they can be bought again.
 */
using UnityEngine;

public class GPaymnetManagerExample
{
    private const string COINS_PACK_1 = "com.zalnotra.fastcarwarrace3d.1";
    private const string COINS_PACK_2 = "com.zalnotra.fastcarwarrace3d.2";
    private const string COINS_PACK_3 = "com.zalnotra.fastcarwarrace3d.3";
    private const string REMOVE_ADS = "com.zalnotra.fastcarwarrace3d.4";

    public static bool isInited = false;

    /// <summary>
    /// Connects billing again, so isInited is false until the plugin reports the connection.
    /// </summary>
    public static void init()
    {
        isInited = false;

        AndroidInAppPurchaseManager.instance.removeEventListener(AndroidInAppPurchaseManager.ON_BILLING_SETUP_FINISHED, OnBillingConnected);
        AndroidInAppPurchaseManager.instance.removeEventListener(AndroidInAppPurchaseManager.ON_PRODUCT_PURCHASED, OnProductPurchased);
        AndroidInAppPurchaseManager.instance.addEventListener(AndroidInAppPurchaseManager.ON_BILLING_SETUP_FINISHED, OnBillingConnected);
        AndroidInAppPurchaseManager.instance.addEventListener(AndroidInAppPurchaseManager.ON_PRODUCT_PURCHASED, OnProductPurchased);

        AndroidInAppPurchaseManager.instance.loadStore();
    }

    public static void consume(string SKU)
    {
        AndroidInAppPurchaseManager.instance.consume(SKU);
    }

    private static void OnBillingConnected(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
        isInited = result.isSuccess;
    }

    private static void OnProductPurchased(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
        if (!result.isSuccess)
        {
            Debug.Log("Purchase failed: " + result.message);
            return;
        }

        switch (result.purchase.SKU)
        {
            case COINS_PACK_1:
                StoreController.BUY0 = true;
                consume(COINS_PACK_1);
                break;
            case COINS_PACK_2:
                StoreController.BUY1 = true;
                consume(COINS_PACK_2);
                break;
            case COINS_PACK_3:
                StoreController.BUY2 = true;
                consume(COINS_PACK_3);
                break;
            case REMOVE_ADS:
                StoreController.BUY_Remove = true;
                break;
        }
    }
}
