using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPController : MonoBehaviour
{
    public const string PACK_1 = "PACK_1";
    public const string PACK_2 = "PACK_2";
    public const string PACK_3 = "PACK_3";
    public const string VALUE_PACK = "VALUE_PACK";

    public delegate void IAPPurchaseCompleteDelegate(bool success, string productId, string error);

    public event IAPPurchaseCompleteDelegate OnPurchaseComplete;
    public System.Action OnPricesFetched;

    private Dictionary<string, string> pricesDict;

    private static IAPController sharedInstance = null;
    private static bool isInitialized = false;

    public Purchaser purchaser;

    private InAppModel[] inAppsData = new InAppModel[]
    {
        new InAppModel(PACK_1,Controller.inAppId1,Controller.inAppId1,ProductType.Consumable),
        new InAppModel(PACK_2,Controller.inAppId2,Controller.inAppId2,ProductType.Consumable),
        new InAppModel(PACK_3,Controller.inAppId3,Controller.inAppId3,ProductType.Consumable),
        new InAppModel(VALUE_PACK,Controller.inAppIdSpecial,Controller.inAppIdSpecial,ProductType.NonConsumable)
    };

    private void Awake()
    {
        if (sharedInstance == null)
        {
            sharedInstance = this;
            DontDestroyOnLoad(sharedInstance.gameObject);
        }
        else if (sharedInstance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (purchaser)
        {
            purchaser.OnPurchaseComplete -= OnPurchaseEnd;
        }
        Destroy(sharedInstance);
    }

    private void OnPurchaseEnd(bool isSuccessful, string productId, string error)
    {
        if (OnPurchaseComplete != null)
        {
            OnPurchaseComplete(isSuccessful, productId, error);
        }
    }

    private IEnumerator CallEditorPurchase(string productId)
    {
        yield return new WaitForSecondsRealtime(2.0f);
        purchaser.BuyProductID(productId);
    }

    public static IAPController SharedController()
    {
        if (!sharedInstance)
        {
            sharedInstance = FindObjectOfType(typeof(IAPController)) as IAPController;
            if (!sharedInstance)
            {
                GameObject container = new GameObject("IAPController");
                sharedInstance = container.AddComponent<IAPController>();
                sharedInstance.purchaser = container.AddComponent<Purchaser>();
            }
            else
            {
                sharedInstance.gameObject.name = "IAPController";
            }
        }

        return sharedInstance;
    }

    public void Init()
    {
        if (!isInitialized)
        {
            isInitialized = true;
            purchaser.InitializePurchasing(inAppsData);
            purchaser.OnPurchaseComplete += OnPurchaseEnd;
            purchaser.OnLocalizedPricesFetched = delegate (Dictionary<string, string> pricesDict)
            {
                this.pricesDict = pricesDict;
                if (OnPricesFetched != null)
                {
                    OnPricesFetched();
                }
            };
        }
    }

    public void PurchaseProduct(string productId)
    {
#if UNITY_EDITOR
        StartCoroutine(CallEditorPurchase(productId));
#else
        purchaser.BuyProductID(productId);
#endif
    }

    public void RestorePurchases()
    {
        purchaser.RestorePurchases();
    }

    public string GetPriceString(string productId)
    {
        string priceStr = string.Empty;

        if (pricesDict != null && pricesDict.ContainsKey(productId))
        {
            priceStr = pricesDict[productId];
        }

        return priceStr;

    }
}
