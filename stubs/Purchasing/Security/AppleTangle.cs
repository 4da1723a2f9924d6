// Stand-in for Unity IAP: the project's Apple signing data, which is not here.
namespace UnityEngine.Purchasing.Security
{
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
