using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the store: the catalogue's money items are its products, by item id.
/// </summary>
public class IAP : MonoBehaviour
{
    public void Init(System.Action a_onReady)
    {
        List<string> productIds = new List<string>();
        foreach (ItemType type in System.Enum.GetValues(typeof(ItemType)))
        {
            foreach (CollectionItem item in ItemsAndCollections.getItemsOfType(type))
            {
                if (item.price == -3)
                {
                    productIds.Add(item.id);
                }
            }
        }
        Store.Initialize(productIds, a_onReady);
    }

    public static Product GetProduct(string a_id)
    {
        return Store.WithID(a_id);
    }

    /// <summary>
    /// a_onSuccess gets the product id.
    /// </summary>
    public static void BuyProductID(string a_productId, System.Action<string> a_onSuccess, System.Action a_onFail, int a_priceInCents)
    {
        Product product = Store.WithID(a_productId);
        Debug.Log("Buying " + a_productId + " for " + a_priceInCents + " cents");
        Store.InitiatePurchase(product, p => a_onSuccess(p.id), p => a_onFail());
    }
}
