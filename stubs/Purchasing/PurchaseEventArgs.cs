// Stand-in for Unity IAP: the product a purchase paid for.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
    }
}
