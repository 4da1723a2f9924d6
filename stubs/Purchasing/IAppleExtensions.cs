// Stand-in for Unity IAP: Apple's restore of past purchases.
namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions
    {
        void RestoreTransactions(System.Action<bool> callback);
    }
}
