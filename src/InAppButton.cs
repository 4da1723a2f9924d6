/*
 * Shows the store price for one in-app product on a button. It listens for IAPController's
 * price-fetch event only while enabled, and shows "..." until a non-empty price string exists for
 * its id.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Button))]
[RequireComponent (typeof(Image))]
public class InAppButton : MonoBehaviour
{
    public Text priceText;

    private string inAppId;

    void OnEnable()
    {
        IAPController.SharedController().OnPricesFetched += OnPricesFetched;
    }

    void OnDisable()
    {
        IAPController.SharedController().OnPricesFetched -= OnPricesFetched;
    }

    /// <summary>
    /// Skips the update until an id is set and a price is known, so the placeholder or last price
    /// stays visible.
    /// </summary>
    private void OnPricesFetched()
    {
        if (!string.IsNullOrEmpty(inAppId))
        {
            string priceString = IAPController.SharedController().GetPriceString(inAppId);
            if (!string.IsNullOrEmpty(priceString))
            {
                priceText.text = IAPController.SharedController().GetPriceString(inAppId);
            }
        }
    }

    public void SetInAppId(string inAppId)
    {
        // Only the first id is stored; later calls keep it, but they still refresh the price.
        if(string.IsNullOrEmpty(this.inAppId))
        {
            this.inAppId = inAppId;
            priceText.text = "...";
        }

        OnPricesFetched();
    }

}
