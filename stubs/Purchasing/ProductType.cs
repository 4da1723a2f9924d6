// Stand-in for Unity IAP: kinds of product.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}
