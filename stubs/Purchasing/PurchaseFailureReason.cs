// Stand-in for Unity IAP: why a purchase failed.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }
}
