/*
 * Public button handlers that start store purchases through AndroidInAppPurchaseManager.instance,
 * each first checking GPaymnetManagerExample.isInited so that nothing is sent before the billing
 * setup from Start or init has finished. Each buy method passes one fixed product ID, and the last
 * two methods consume a product only when the inventory lists it as owned.
 */
using UnityEngine;


public class BillingExample : MonoBehaviour
{ 
    void Start()
    {
        GPaymnetManagerExample.init();
    }

    /// <summary>
    /// Repeats the setup that Start performs, so it can also be started from outside, for example
    /// by a UI button.
    /// </summary>
    public void init()
    {
        GPaymnetManagerExample.init();
    }

    public void SuccsesPurchase()
    {
        if (GPaymnetManagerExample.isInited)
        {
            // Google Play's reserved test ID, which completes as a purchase with no real charge.
            AndroidInAppPurchaseManager.instance.purchase("android.test.purchased");
        }
    }

    public void Purchase_1()
    {
        if (GPaymnetManagerExample.isInited)
        {
            Debug.Log("PURCHASE!!!");
            AndroidInAppPurchaseManager.instance.purchase("com.zalnotra.fastcarwarrace3d.1");
        }
    }

    public void Purchase_2()
    {
        if (GPaymnetManagerExample.isInited)
        {
            AndroidInAppPurchaseManager.instance.purchase("com.zalnotra.fastcarwarrace3d.2");
        }
    }

    public void Purchase_3()
    {
        if (GPaymnetManagerExample.isInited)
        {
            AndroidInAppPurchaseManager.instance.purchase("com.zalnotra.fastcarwarrace3d.3");
        }
    }

    public void RemoveAds()
    {
        if (GPaymnetManagerExample.isInited)
        {
            AndroidInAppPurchaseManager.instance.purchase("com.zalnotra.fastcarwarrace3d.4");
        }
    }

    public void FailPurchase()
    {
        if (GPaymnetManagerExample.isInited)
        {
            // Google Play's reserved test ID for an unavailable item, which runs the failure path.
            AndroidInAppPurchaseManager.instance.purchase("android.test.item_unavailable");
        }
    }

    public void Restore()
    {
        if (GPaymnetManagerExample.isInited)
        {
            // The inventory check means consume is only called for a product the player owns.
            if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.zalnotra.fastcarwarrace3d.4"))
            {
                GPaymnetManagerExample.consume("com.zalnotra.fastcarwarrace3d.4");
            }
        }
    }

    public void ConsumeProduct()
    {
        if (GPaymnetManagerExample.isInited)
        {
            if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("android.test.purchased"))
            {
                GPaymnetManagerExample.consume("android.test.purchased");
            }
        }
    }
}
