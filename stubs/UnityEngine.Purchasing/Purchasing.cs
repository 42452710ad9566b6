// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is reached. The store button answers every
// purchase unpaid; only a test's own call (internal, visible to the tests) can make it answer paid.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public class Product
    {
    }

    /// <summary>
    /// The shop's buy button: the scene wires its two answers to the game's handlers.
    /// </summary>
    public class IAPButton : MonoBehaviour
    {
        public string productId = "removeads";
        public Action<Product> onPurchaseComplete;
        public Action<Product, PurchaseFailureReason> onPurchaseFailed;

        public void PurchaseProduct()
        {
            Debug.Log("Store: purchase of " + productId + " asked, answered unpaid");
            onPurchaseFailed?.Invoke(new Product(), PurchaseFailureReason.PaymentDeclined);
        }

        internal void AnswerPaid()
        {
            onPurchaseComplete?.Invoke(new Product());
        }
    }
}
