// Stand-in for Unity IAP: the Apple store's name.
namespace UnityEngine.Purchasing
{
    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
