// Stand-in for Unity IAP: the store on a desktop: nothing is paid, restore finds nothing.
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
            // Every purchase fails here; a real store calls ProcessPurchase once payment succeeds.
            UnityUtil.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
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
