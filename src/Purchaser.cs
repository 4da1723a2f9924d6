/*
 * Wraps Unity IAP for a fixed product list. InitializePurchasing registers each InAppModel under
 * its unityInAppId with its App Store and Google Play ids, then starts initialization, which
 * finishes asynchronously. The store then calls OnInitialized, which keeps the controller and
 * extensions in static fields and hands the localized prices to OnLocalizedPricesFetched. Purchase
 * and restore requests check that state first. Each outcome is reported through OnPurchaseComplete
 * as success, product id and error text, whether it is known at once or comes from the store
 * callbacks. Delegates must be assigned before their callback fires, since unset ones are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// One product entry: unityInAppId is the id used in code, the other two are the store-specific ids
/// it maps to, and type tells the store whether it can be bought repeatedly.
/// </summary>
[Serializable]
public class InAppModel
{
    public string unityInAppId;
    public string iosInAppId;
    public string androidInAppId;
    public ProductType type;

    public InAppModel(string unityInAppId,string iosInAppId,string androidInAppId,ProductType type)
    {
        this.unityInAppId = unityInAppId;
        this.iosInAppId = iosInAppId;
        this.androidInAppId = androidInAppId;
        this.type = type;
    }
}

public class Purchaser : MonoBehaviour, IStoreListener
{

    public class PayloadAndroid
    {

        public string json;
        public string signature;

        public PayloadAndroid()
        {
            json = signature = string.Empty;
        }

        public PayloadAndroid(string _json, string _signature)
        {
            json = _json;
            signature = _signature;
        }
    }

    private class Receipt
    {

        public string Store;
        public string TransactionID;
        public string Payload;

        public Receipt()
        {
            Store = TransactionID = Payload = string.Empty;
        }

        public Receipt(string store, string transactionID, string payload)
        {
            Store = store;
            TransactionID = transactionID;
            Payload = payload;
        }
    }

    /// <summary>
    /// Arguments are success, product id and error text; the error is empty on a validated
    /// purchase, and the product id is empty for restore results.
    /// </summary>
    public System.Action<bool, string, string> OnPurchaseComplete;
    public System.Action<Dictionary<string, string>> OnLocalizedPricesFetched;

    /// <summary>
    /// Static, so the initialized state is shared by every Purchaser; IsInitialized needs both
    /// fields, which OnInitialized sets together.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public void InitializePurchasing(InAppModel[] inAppsData)
    {
        // Once the store is ready, further calls return here, so the product list cannot change
        // after startup.
        if (IsInitialized())
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (InAppModel inAppData in inAppsData)
        {
            string unityInAppId = inAppData.unityInAppId;
            string iosInAppId = inAppData.iosInAppId;
            string androidInAppId = inAppData.androidInAppId;
            ProductType type = inAppData.type;

            builder.AddProduct(unityInAppId, type, new IDs()
            {
                {
                    iosInAppId ,
                    AppleAppStore.Name
                },
                {
                    androidInAppId ,
                    GooglePlay.Name
                }
            });

        }


        // Returns before the store is ready; this object later receives OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Takes the unityInAppId, since WithID matches definition ids. Failures known here are
    /// reported at once; a purchase that starts is reported later by ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                m_StoreController.InitiatePurchase(product);

            }
            else
            {
                if (OnPurchaseComplete != null)
                {
                    OnPurchaseComplete(false, productId, "Product not found or not available.");
                }
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(false, productId, "InApps not initialized");
            }
        }
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void RestorePurchases()
    {

        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(false, string.Empty, "not initialized");
            }
            return;
        }

        // Restoring runs only on iOS and macOS players; other platforms get a failure report.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
               Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback passes the restore result as success with an empty product id; the
            // restored items themselves arrive through ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (OnPurchaseComplete != null)
                {
                    OnPurchaseComplete(result, string.Empty, "error restoring.");
                }
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(false, string.Empty, " Not supported on this platform");
            }
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Prices are read only when a listener is set; keys are definition ids, so they match the
        // unityInAppId values.
        if (OnLocalizedPricesFetched != null)
        {
            Dictionary<string, string> pricesDict = new Dictionary<string, string>();
            foreach (Product product in controller.products.all)
            {
                pricesDict.Add(product.definition.id, product.metadata.localizedPriceString);
            }
            OnLocalizedPricesFetched(pricesDict);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Nothing is stored here, so IsInitialized stays false and later buy or restore calls
        // report that the store is not initialized.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {

        Debug.Log(string.Format("ProcessPurchase: Complete for product: '{0}'", args.purchasedProduct.definition.id));
        // The validator checks the receipt against the app's bundle identifier and the tangle
        // data; Validate throws IAPSecurityException when the receipt fails.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(true, args.purchasedProduct.definition.id, string.Empty);
            }

        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(false, args.purchasedProduct.definition.id, "receipt not valid");
            }
        }

        // Complete is returned in both branches, so the store treats the transaction as finished
        // whether or not the receipt passed.
        return PurchaseProcessingResult.Complete;

    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // The log shows the store-specific id, while listeners get the definition id, the same id
        // used to start the purchase.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        if (OnPurchaseComplete != null)
        {
            OnPurchaseComplete(false, product.definition.id, failureReason.ToString());
        }
    }
}
