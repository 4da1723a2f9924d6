// Stand-in for Unity IAP: the receipt check; with no store signing data it refuses every receipt.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("No store signing data: the receipt cannot be validated.");
        }
    }
}
