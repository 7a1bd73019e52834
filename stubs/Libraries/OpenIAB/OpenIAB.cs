// Stand-in for OpenIAB (OnePF): billing is not supported here; a purchase always fails and the inventory is empty.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public class Options { }

    public static class OpenIAB
    {
        public static void init(Options options)
        {
            OpenIABEventManager.RaiseBillingNotSupported("Billing is not supported on this device");
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            OpenIABEventManager.RaisePurchaseFailed(-1005, "Purchase failed: billing is not supported (" + sku + ")");
        }
    }

    public class Purchase
    {
        public string OrderId { get; set; }
        public string Sku { get; set; }
        public long PurchaseTime { get; set; }
        public int PurchaseState { get; set; }
    }

    public class SkuDetails
    {
        public string Price { get; set; }
        public string PriceValue { get; set; }
        public string CurrencyCode { get; set; }
    }

    /// <summary>The store's answer to a query: here it knows no product and no purchase.</summary>
    public class Inventory
    {
        public SkuDetails GetSkuDetails(string sku) => null;
        public List<Purchase> GetAllPurchases() => new List<Purchase>();
    }

    /// <summary>OpenIAB's small JSON object: fields set by key, read back as text or as a whole.</summary>
    public class JSON
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public object this[string key]
        {
            get => fields.TryGetValue(key, out object v) ? v : null;
            set => fields[key] = value;
        }

        public string ToString(string key) => this[key]?.ToString();
        public string serialized => System.Text.Json.JsonSerializer.Serialize(fields);
        public override string ToString() => serialized;
    }
}

/// <summary>OpenIAB's event hub. base64JSON is the last purchase's data: none is ever made here.</summary>
public static class OpenIABEventManager
{
    public static string base64JSON;

    public static event Action billingSupportedEvent;   // never raised here: billing is not supported
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;   // never raised here: nothing is paid
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;   // never raised here: no store answers a query

    internal static void RaiseBillingNotSupported(string error) => billingNotSupportedEvent?.Invoke(error);
    internal static void RaisePurchaseFailed(int code, string error) => purchaseFailedEvent?.Invoke(code, error);
}
