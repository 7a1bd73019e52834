// Stand-in for Unity IAP (UnityEngine.Purchasing): the store opens with the products the game configures
// (ConfigurationBuilder), but no store account is here, so it knows no price and every purchase answers unpaid
// (OnPurchaseFailed, PaymentDeclined). Only a test's own call to UnityPurchasing.TestApprovePurchases makes purchases paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string currencyCode, decimal price)
        {
            localizedPriceString = priceString; isoCurrencyCode = currencyCode; localizedPrice = price;
        }
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;
        internal ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        private ConfigurationBuilder() { }
        /// <summary>
        /// The modules are ignored and each call gives a new, empty builder; in Unity IAP the
        /// modules decide which store is used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            definitions.AddRange(products);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static bool testApprove;
        private static decimal testPrice;
        private static string testCurrency;

        /// <summary>Stand-in only, for tests (nothing in the game or the Player calls it). With approve true, the next
        /// Initialize opens a store whose products cost <paramref name="localizedPrice"/> and whose purchases are
        /// paid (receipts that only the stand-in validator accepts, and only while approval is on); with false (the
        /// default) the store knows no price and every purchase is declined.</summary>
        public static void TestApprovePurchases(bool approve, decimal localizedPrice = 1m, string isoCurrencyCode = "EUR")
        {
            testApprove = approve;
            testPrice = localizedPrice;
            testCurrency = isoCurrencyCode;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            ProductMetadata Metadata() => testApprove
                ? new ProductMetadata(testPrice.ToString(CultureInfo.InvariantCulture) + " " + testCurrency, testCurrency, testPrice)
                : new ProductMetadata("", "", 0m);   // no store account: no price is known
            var products = builder.definitions.Select(d => new Product(d, Metadata()));
            // The listener hears OnInitialized at once, before Initialize returns, and
            // OnInitializeFailed is never called, not even when no product is configured; Unity
            // IAP answers asynchronously and fails with NoProductsAvailable when the store knows
            // none of the products.
            listener.OnInitialized(new Store(listener, new ProductCollection(products)), new Extensions());
        }

        private class Extensions : IExtensionProvider { }

        private class Store : IStoreController
        {
            private readonly IStoreListener listener;
            private int purchases;

            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public ProductCollection products { get; }

            public void InitiatePurchase(string productId, string payload)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), null), PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!testApprove)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                purchases++;
                product.transactionID = "TEST." + productId + "." + purchases;
                product.receipt = Security.CrossPlatformValidator.IssueTestReceipt(product.transactionID, "test-token-" + purchases);
                // The purchase is processed before InitiatePurchase returns, and what
                // ProcessPurchase answers is ignored, so a Pending result leaves nothing open to
                // confirm; in Unity IAP a Pending purchase stays unfinished until the controller's
                // ConfirmPendingPurchase is called.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
