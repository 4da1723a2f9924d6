// Stand-in for Unity IAP: why the store could not start (the offline store always starts).
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
    }
}
