// Stand-in for Unity IAP: the store on a desktop: nothing is paid unless a test asks, restore finds nothing.
namespace UnityEngine.Purchasing
{
    internal class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        public FakeStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(Product product)
        {
            bool paid = UnityPurchasing.TestPaysNextPurchase;
            UnityPurchasing.TestPaysNextPurchase = false;
            UnityUtil.NextFrame(() =>
            {
                if (paid)
                {
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + System.Guid.NewGuid() + "\",\"Payload\":\"\"}";
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(System.Action<bool> callback)
        {
            UnityUtil.NextFrame(() => callback(true));
        }
    }
}
