// Stand-in for Unity IAP: a validated receipt.
namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
    }
}
