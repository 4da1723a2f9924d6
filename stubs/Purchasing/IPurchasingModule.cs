// Stand-in for Unity IAP: a store module given to the builder.
namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }
}
