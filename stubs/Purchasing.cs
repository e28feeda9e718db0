// Billing stand-in for Unity IAP (UnityEngine.Purchasing): no store is reached. It answers unpaid: a
// product has no receipt and every purchase fails. Only a test's own call may set a receipt or a
// success.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public string id { get; private set; }
        public bool hasReceipt { get; internal set; }

        internal Product(string a_id)
        {
            id = a_id;
        }
    }

    public static class Store
    {
        private static readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();
        private static bool _purchasesSucceed;

        public static void Initialize(IEnumerable<string> a_productIds, Action a_onInitialized)
        {
            foreach (string id in a_productIds)
            {
                if (!_products.ContainsKey(id))
                {
                    _products[id] = new Product(id);
                }
            }
            a_onInitialized();
        }

        public static Product WithID(string a_id)
        {
            return _products.TryGetValue(a_id, out Product product) ? product : null;
        }

        public static void InitiatePurchase(Product a_product, Action<Product> a_onPurchased, Action<Product> a_onFailed)
        {
            Debug.Log("Store: purchase of " + a_product.id + (_purchasesSucceed ? " paid" : " failed: no payment"));
            if (_purchasesSucceed)
            {
                a_product.hasReceipt = true;
                a_onPurchased(a_product);
            }
            else
            {
                a_onFailed(a_product);
            }
        }

        /// <summary>Test side only: later purchases succeed (true) or fail (false).</summary>
        public static void SetPurchasesSucceedForTest(bool a_succeed)
        {
            _purchasesSucceed = a_succeed;
        }
    }
}
