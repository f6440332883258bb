using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;


/// <summary>
/// Keeps the ad-free entitlement in Globals.showAds and mirrors it to the PlayerPrefs key
/// "no_ads_bought", so a launch where the store never initializes can still decide from the last
/// known value.
/// </summary>
public class GoogleIAP : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so every instance sees one controller. It stays null until OnInitialized runs, and
    /// CheckPurchases treats null as "store unavailable".
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    public static string kProductIDNonConsumable_noAds = "no_ads";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    public GameObject ButtonRemoveAds;

    private bool startExecuted = false;

    private void Start()
    {
        // Everything below runs only on the session's first start screen; later Start calls leave
        // showAds and the store untouched.
        if (Globals.sessionFirstStartScreen == true)
        {
            Debug.Log("Start");

            DontDestroyOnLoad(this.gameObject);
            // Ads default to on until a receipt or the stored flag turns them off.
            Globals.showAds = true;

            if (m_StoreController == null)
            {
                Debug.Log("controller null, initialize purchasing");
                this.InitializePurchasing();
            }

            // Initialization completes asynchronously, so on a fresh launch the controller is
            // still null here and this call falls back to PlayerPrefs; OnInitialized calls it
            // again with the store's answer.
            CheckPurchases();
        }
    }

    private void CheckPurchases() 
    {
        if (m_StoreController != null)
        {
            Debug.Log("internet connection");

            Product product = m_StoreController.products.WithID(kProductIDNonConsumable_noAds);

            // A null product leaves showAds and the stored flag as they were.
            if(product != null)
            {
                Debug.Log("product found");
                if (product.hasReceipt)
                {
                    Debug.Log("product found with receipt");
                    Globals.showAds = false;

                    // Written as 1 or 0 so the branch without a controller can restore the
                    // entitlement later.
                    PlayerPrefs.SetInt("no_ads_bought", 1);
                }    
                else
                {
                    Debug.Log("product with receipt not found");

                    Globals.showAds = true;

                    PlayerPrefs.SetInt("no_ads_bought", 0);
                }
            }
        }
        else
        {
            // Taken whenever the controller is null, which includes the time before initialization
            // finishes and after it fails.
            Debug.Log("no internet connection");

            if (PlayerPrefs.HasKey("no_ads_bought"))
            {
                Debug.Log("PlayerPref found");
                if (PlayerPrefs.GetInt("no_ads_bought") == 1)
                {
                    Debug.Log("PlayerPref: no ads bought");
                
                    Debug.Log("remove ads");
                    Globals.showAds = false;
                }
                else
                {
                    Debug.Log("PlayerPref: no ads not bought");
                    Globals.showAds = true;
                }
            }
            else
            {
                // No stored flag means the store has never answered on this device, so ads stay
                // on.
                Globals.showAds = true;
            }
        }
    }

    public void InitializePurchasing() 
    {
        // Keeps UnityPurchasing.Initialize from being called again once both references are set.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductIDNonConsumable_noAds, ProductType.NonConsumable);

        // Returns at once; the result arrives later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyNonConsumable_NoAds()
    {
        BuyProductID(kProductIDNonConsumable_noAds);
    }

    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");

            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Receipts are readable only now, so the entitlement is checked again, overriding the
        // guess Start made from PlayerPrefs.
        CheckPurchases();

        // ButtonRemoveAds is optional and is shown only once the store can take a purchase.
        if(ButtonRemoveAds != null)
        {
            ButtonRemoveAds.SetActive(true);
        }
    }


    /// <summary>
    /// The references stay null, so CheckPurchases keeps using the stored flag and the remove-ads
    /// button is not activated here.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Only the no-ads identifier is acted on; any other product is logged yet still reported
    /// Complete below, so the store considers it delivered.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A non-consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable_noAds, StringComparison.Ordinal))
        {
            Debug.Log("no_ads purchased");

            Globals.showAds = false;

            // The flag is stored before returning Complete, so the entitlement is kept even if the
            // store does not replay this purchase on a later launch.
            PlayerPrefs.SetInt("no_ads_bought", 1);

            // Besides flipping the flag, ads already created in this session are hidden and
            // released at once.
            AdMobControl.HideBannderAd();
            AdMobControl.DestroyBannerAd();
            AdMobControl.DestroyInterstitial();
        }
        // Or ... an unknown product has been purchased by this user. Fill in additional products here....
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// No state changes on failure; showAds keeps its previous value.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
