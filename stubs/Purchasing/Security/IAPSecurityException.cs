// Stand-in for Unity IAP: a receipt that did not validate.
namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : System.Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }
}
