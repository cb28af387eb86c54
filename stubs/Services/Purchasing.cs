// Stand-in for Unity IAP (billing service, plain, unpaid): only the members the game's scripts call. The validator rejects every receipt that a test has not marked valid; the tangle data is empty and nothing is decoded.
using System;
using System.Collections.Generic;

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

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }

        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public string receipt { get; private set; }

        /// <summary>A bought product as the store hands it over (the host makes it).</summary>
        public Product(string storeSpecificId, string receipt)
        {
            definition = new ProductDefinition(storeSpecificId, storeSpecificId);
            this.receipt = receipt;
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    internal class PurchaseReceipt : IPurchaseReceipt
    {
        public string transactionID { get; set; }
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
    }

    /// <summary>The obfuscated store key lives here in a real build; the stand-in holds none.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        static readonly Dictionary<string, PurchaseReceipt> valid = new Dictionary<string, PurchaseReceipt>();

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            PurchaseReceipt receipt;
            if (unityIAPReceipt == null || !valid.TryGetValue(unityIAPReceipt, out receipt))
                throw new IAPSecurityException("Receipt is not valid");
            return new IPurchaseReceipt[] { receipt };
        }

        /// <summary>A test's own call: this receipt now passes validation, reporting the given product and transaction.</summary>
        public static void StandInMarkValid(string receipt, string productID = "", string transactionID = "")
        {
            valid[receipt] = new PurchaseReceipt { productID = productID, transactionID = transactionID, purchaseDate = DateTime.UtcNow };
        }

        internal static void StandInReset()
        {
            valid.Clear();
        }
    }
}
