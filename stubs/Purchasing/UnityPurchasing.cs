// Stand-in for Unity IAP: starts the offline store and answers the listener on the next frame.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FakeStore store = new FakeStore(listener, new ProductCollection(builder.products.ConvertAll(d => new Product(d)).ToArray()));
            UnityUtil.NextFrame(() => listener.OnInitialized(store, store));
        }
    }
}
