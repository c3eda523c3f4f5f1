// Stand-in for Unity IAP's codeless store button (UnityEngine.Purchasing; no Unity here, no store): a tap on the
// button asks the store stand-in for its product, and the store answers unpaid, so the purchase fails. Only a
// test's own call (Store.SetPaid, internal to this assembly and the tests) makes one purchase paid.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public class Product { }

    public enum PurchaseFailureReason { PaymentDeclined }

    public static class Store
    {
        static readonly HashSet<string> paid = new HashSet<string>();
        internal static void SetPaid(string productId) => paid.Add(productId);
        // A paid purchase is used up by the purchase it pays for.
        internal static bool Purchase(string productId) => paid.Remove(productId);
    }

    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public UnityEvent<Product> onPurchaseComplete = new UnityEvent<Product>();
        public UnityEvent<Product, PurchaseFailureReason> onPurchaseFailed = new UnityEvent<Product, PurchaseFailureReason>();

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(PurchaseProduct);
        }

        void PurchaseProduct()
        {
            if (Store.Purchase(productId))
                onPurchaseComplete.Invoke(new Product());
            else
                onPurchaseFailed.Invoke(new Product(), PurchaseFailureReason.PaymentDeclined);
        }
    }
}
