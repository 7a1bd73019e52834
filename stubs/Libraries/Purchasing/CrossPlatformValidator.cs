// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): no key is made and a receipt is never
// valid, except one issued by the test store while a test has UnityPurchasing.TestApprovePurchases on.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string transactionID, string purchaseToken) { this.transactionID = transactionID; this.purchaseToken = purchaseToken; }
        public string transactionID { get; }
        public string purchaseToken { get; }
    }

    public class CrossPlatformValidator
    {
        private static readonly Dictionary<string, GooglePlayReceipt> testReceipts = new Dictionary<string, GooglePlayReceipt>();

        /// <summary>
        /// The keys and bundle id are ignored here, while Unity's validator checks each receipt's
        /// signature against them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (UnityPurchasing.testApprove && unityIAPReceipt != null && testReceipts.TryGetValue(unityIAPReceipt, out GooglePlayReceipt receipt))
                return new IPurchaseReceipt[] { receipt };
            throw new IAPSecurityException("Receipt is not valid: no store key is available.");
        }

        internal static string IssueTestReceipt(string transactionID, string purchaseToken)
        {
            string receipt = System.Text.Json.JsonSerializer.Serialize(new { Store = "TestStore", TransactionID = transactionID, Payload = purchaseToken });
            testReceipts[receipt] = new GooglePlayReceipt(transactionID, purchaseToken);
            return receipt;
        }
    }

    public static class GooglePlayTangle
    {
        /// <summary>
        /// Gives no bytes here, unlike the class Unity generates, which returns the project's
        /// Google Play key data.
        /// </summary>
        public static byte[] Data() => Array.Empty<byte>();
    }

    public static class AppleTangle
    {
        public static byte[] Data() => Array.Empty<byte>();
    }
}
