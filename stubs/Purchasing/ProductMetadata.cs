// Stand-in for Unity IAP: a product's store details; offline no store gives a price, so the price text is empty.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }

        public ProductMetadata(string priceString)
        {
            localizedPriceString = priceString;
        }
    }
}
