/*
 * Connects the game's shop to Unity IAP. Start registers a list of consumable products and starts
 * initialization, and OnInitialized keeps the store controller and extension provider in static
 * fields. When the store delivers a purchase, ProcessPurchase validates the receipt, encodes the
 * matching Google Play token with the bundle and product ids, and sends the purchase to the game
 * server through API.Shop. CurrentPurchase is the shared record of the purchase in progress and
 * must be set before the store calls back. The server answer arrives in
 * OnShopOfferPurchaseRequestFinished, which stores refusals in PlayerPrefs for RetryPurchase and
 * notifies listeners. Store and validation failures raise the failure event instead.
 */
#region Usings

using System;
using System.Collections.Generic;
using APIJSON.GLOBAL;
using APIJSON.SHOP;
using static AM; // AM is the API root class
using Firebase.Crashlytics;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Exception = System.Exception;

#endregion

/// <summary>
///     Deals with Unity IAP, receps purchases, and others.
/// </summary>
public class IAPHandlerV2 : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Catalog handed to the store builder in Start, with every entry registered as Consumable.
    /// GetProduct and RetryPurchase look products up by offer.sku, so an offer whose sku is not
    /// listed here finds no store product.
    /// </summary>
    private static readonly List<ProductDefinition> productDefinitions = new List<ProductDefinition>
    {
        new ProductDefinition("com.zendara.airlinesmanager2.lifetimeadsfree", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.moneybox", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.baluchon", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.banane", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.sacados", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.petitepaire", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.lapaire", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.petitepile", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.deck", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.superbox", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.packpromo1", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.packpromo2", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.packpromo3", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.newspecialoffer", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager.parachute", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager.safe", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.vip2", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.vip1", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.packlastchanceoffer", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.secondoffer", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.valise", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.malle", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.pack0", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.vip1smaller", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.citerne", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.box", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.superboxbigger", ProductType.Consumable),
        new ProductDefinition("com.zendara.airlinesmanager2.megabox", ProductType.Consumable)
    };

    /// <summary>
    /// Both are filled by OnInitialized and stay null until the store finishes initializing, which
    /// is what IsIAPReady tests.
    /// </summary>
    public static IStoreController controller;
    public static IExtensionProvider extensions;

    /// <summary>
    /// Only read here, as part of the critical-error report in ProcessPurchase.
    /// </summary>
    public static List<IAPOffer> IAPOffers;

    /// <summary>
    /// Purchase record shared with the code that starts a purchase; ProcessPurchase writes the
    /// transaction ID and encoded receipt into it. If it is null when the store calls back, the
    /// first write throws and control goes to the critical-error branch.
    /// </summary>
    public static IAP_Object CurrentPurchase;
    public static IAPHandlerV2 instance;

    public delegate void PurchaseProcessFailedDelegate(string purchaseFailureReason);

    /// <summary>
    /// Carries the server answer and the isSwitch flag unchanged from
    /// OnShopOfferPurchaseRequestFinished; listeners tell success from failure by the answer's
    /// status.
    /// </summary>
    public delegate void PurchaseProcessSuccededDelegate(BaseMessage json, bool isSwitch);

    public delegate void RejectedIAPAddedDelegate();

    public static bool IsIAPReady => controller != null && extensions != null;

    /// <summary>
    /// Unity IAP calls this once initialization succeeds; storing both references makes IsIAPReady
    /// true and lets GetProduct and RetryPurchase resolve products.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        IAPHandlerV2.controller = controller;
        IAPHandlerV2.extensions = extensions;
    }

    /// <summary>
    /// Nothing is stored on failure, so IsIAPReady stays false and GetProduct returns null for
    /// every offer.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Silently exit
        GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, "UnityIAP - Init - " + error);
    }

    /// <summary>
    /// Listeners get the reason's name first, then analytics records the error. Crashlytics
    /// receives a report only for reasons other than a user cancellation or a declined payment.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason purchaseFailureReason)
    {
        // For example, a cancelled purchase produces "UnityIAP - Purchase", then "- Product: <id>"
        // and "- Error: UserCancelled" on separate lines.
        string message = "UnityIAP - Purchase" +
                         "\n- Product: " + i.definition.id +
                         " " +
                         "\n- Error: " + purchaseFailureReason;

        PurchaseProcessFailed(purchaseFailureReason.ToString());
        GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, message);

        if (purchaseFailureReason != PurchaseFailureReason.UserCancelled &&
            purchaseFailureReason != PurchaseFailureReason.PaymentDeclined)
        {
            Crashlytics.LogException(new PurchaseCustomException(message, null));
        }
    }

    /// <summary>
    /// Each path that returns gives Complete, so the store treats the purchase as finished whether
    /// or not the server has confirmed it. After that, delivery depends on the server request and
    /// on the rejected-IAP list.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        try
        {
            // The validator checks receipts against the generated store tangle data and the app's
            // bundle identifier; Validate throws IAPSecurityException when a receipt does not
            // match.
            CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);

            // This is the first dereference of CurrentPurchase, so a missing purchase record fails
            // here before any validation runs.
            CurrentPurchase.transactionID = e.purchasedProduct.transactionID;

            try
            {
                // A receipt can hold several purchases; only the one whose transaction ID matches
                // the delivered product is forwarded.
                foreach (IPurchaseReceipt p in validator.Validate(e.purchasedProduct.receipt))
                {
                    if (p.transactionID == e.purchasedProduct.transactionID)
                    {
                        GooglePlayReceipt google = p as GooglePlayReceipt;
                        // The sent receipt is "<bundle id>;<product id>;<purchase token>" turned
                        // into UTF-8 bytes and then Base64. For example, "app.id;pack;tok" encodes
                        // to "YXBwLmlkO3BhY2s7dG9r".
                        string json = Application.identifier + ";" +
                                      e.purchasedProduct.definition.id + ";" +
                                      google.purchaseToken;

                        json = Convert.ToBase64String(
                            System.Text.Encoding.UTF8.GetBytes(json));
                        CurrentPurchase.receipt = json;

                        // The handler is attached before the request and detaches itself in
                        // OnShopOfferPurchaseRequestFinished when an answer arrives.
                        API.Shop.OnShopOfferPurchaseRequestFinished += OnShopOfferPurchaseRequestFinished;
                        // Sends the offer id, the store's localized price, the purchase time
                        // parsed from CurrentPurchase.currentDatetime, the transaction id, the
                        // currency code and the encoded receipt.
                        API.Shop.SendShopOfferPurchase(CurrentPurchase.offer.id.ToString(),
                            e.purchasedProduct.metadata.localizedPrice.ToString(),
                            AMTools.GetDateTime(CurrentPurchase.currentDatetime), e.purchasedProduct.transactionID,
                            e.purchasedProduct.metadata.isoCurrencyCode, CurrentPurchase.receipt);
                    }
                }

                // Return a flag indicating whether this product has completely been received, or if the application needs 
                // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
                // saving purchased products to the cloud, and when that save is delayed. 
                return PurchaseProcessingResult.Complete;
            }
            catch (IAPSecurityException ex)
            {
                // On a validation failure, listeners, analytics and Crashlytics are all informed.
                // Nothing goes to the server, and the purchase is still returned as Complete.
                string message = "UnityIAP - Purchase" +
                                 "\n- Product: " + e.purchasedProduct.definition.id +
                                 " " +
                                 "\n- Error: " + ex;

                PurchaseProcessFailed(ex.ToString());
                GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, message);
                Crashlytics.LogException(new PurchaseCustomException(message, ex));

                return PurchaseProcessingResult.Complete;
            }
        }
        catch (NullReferenceException)
        {
            // This branch runs when any dereference above hits null. It builds a diagnostic report
            // link by link, checking each object before reading past it, then reports failure
            // through the same handler as a server answer.
            string message = "";

            message += "IAPHandlerV2-CriticalError:";

            message += "Platform:" + Application.platform;
            message += "\nIAPOffers:" + IAPOffers;
            message += "\nPurchaseEventArgs:" + e;
            if (e != null)
            {
                message += "\nPurchasedProduct:" + e.purchasedProduct;

                if (e.purchasedProduct != null)
                {
                    message += "\nTransactionID:" + e.purchasedProduct.transactionID;
                    message += "\nReceipt:" + e.purchasedProduct.receipt;
                    message += "\nDefinition:" + e.purchasedProduct.definition;

                    if (e.purchasedProduct.definition != null)
                        message += "\nDefinition ID:" + e.purchasedProduct.definition.id;

                    message += "\nMetadata:" + e.purchasedProduct.metadata;

                    if (e.purchasedProduct.metadata != null)
                    {
                        message += "\nLocalizedPrice:" + e.purchasedProduct.metadata.localizedPrice;
                        message += "\nIsoCurrencyCode:" + e.purchasedProduct.metadata.isoCurrencyCode;
                    }
                }
            }

            // JsonUtility writes the record's serializable public fields, such as offer,
            // transaction id, receipt and server answer, into the report.
            if (CurrentPurchase != null) message += "\nCurrentPurchase:" + JsonUtility.ToJson(CurrentPurchase);
            else message += "\nCurrentPurchase:CurrentPurchase is null";

            CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);

            message += "\nValidator:" + validator;

            if (validator != null)
            {
                if (e != null && e.purchasedProduct != null && e.purchasedProduct.receipt != null)
                {
                    IPurchaseReceipt[] receipts = validator.Validate(e.purchasedProduct.receipt);
                    message += "\nValidator result:" + receipts;
                    if (receipts != null)
                    {
                        message += "\nValidator result length:" + receipts.Length;

                        message += "\nWill loop on every element in result:";
                        int index = 0;
                        // Each receipt is logged with its index. For the one matching this
                        // transaction, the Base64 string that the normal path would send is
                        // recomputed and logged along with the offer id.
                        foreach (IPurchaseReceipt i in receipts)
                        {
                            message += "\n\t" + index + "-PurchaseReceipt:" + i;

                            if (i != null)
                            {
                                message += "\n\t" + index + "-PurchaseReceipt-TransactionID:" + i.transactionID;
                                GooglePlayReceipt google = i as GooglePlayReceipt;
                                message += "\n\t" + index + "-PurchaseReceipt-Token:" +
                                           (google != null ? google.purchaseToken : null);

                                if (google != null && google.purchaseToken != null &&
                                    e != null &&
                                    e.purchasedProduct != null &&
                                    e.purchasedProduct.definition != null &&
                                    e.purchasedProduct.definition.id != null &&
                                    i.transactionID == e.purchasedProduct.transactionID)
                                {
                                    string json = Application.identifier + ";" +
                                                  e.purchasedProduct.definition.id + ";" +
                                                  google.purchaseToken;

                                    json = Convert.ToBase64String(
                                        System.Text.Encoding.UTF8.GetBytes(json));
                                    message += "\n\t" + index + "-Base64JSON:" + json;

                                    // CurrentPurchase or its offer may be the null that caused
                                    // this branch, so this read has its own catch.
                                    try
                                    {
                                        message += "\n\t" + index + "-IAPOfferID:" +
                                                   CurrentPurchase
                                                       .offer
                                                       .id;
                                    }
                                    catch (NullReferenceException)
                                    {
                                        message += "\n\t" + index +
                                                   "-IAPOfferID:CurrentPurchase is null or CurrentPurchase.offer is null or CurrentPurchase";
                                    }
                                }
                                else
                                    message += "\n\t" + index + "-Base64JSON:" +
                                               "This was not the current purchase made, or purchaseToken is null, or e is null, or e.purchasedProduct is null, or e.purchasedProduct.definition is null, or e.purchasedProduct.definition.id is null";
                            }

                            index++;
                        }
                    }
                }
                else
                {
                    message += "\nValidator result:" +
                               "Something is null in e, purchasedProduct or receipt, see above for more informations";
                }
            }

            // This is logged at Critical severity, one level above the Error level used for store
            // and validation failures.
            GameAnalytics.NewErrorEvent(GAErrorSeverity.Critical, message);

            // The issue is that the datas are missing here and it sends a failure
            string login = DatabaseHandler.Database.SelectAllFromTable("Parametres",
                "key = '" + (API_AM_Info.IsSpeed ? "loginSpeed" : "login") + "'", -1)[0].FindData("value").ToString();

            // The local failure answer has status 0 and error code 19071991. That code makes
            // OnShopOfferPurchaseRequestFinished skip saving the purchase as rejected, while
            // listeners still receive the full report in fullErrorMessage.
            BaseMessage message2 = new BaseMessage();
            message2.status = 0;
            message2.fullErrorMessage = message;
            message2.errorCode = 19071991;
            OnShopOfferPurchaseRequestFinished(message2);
            return PurchaseProcessingResult.Complete;
        }
    }

    /// <summary>
    /// Handles both real server replies and the local failure from ProcessPurchase. A status of 0
    /// with any other error code is a server refusal: the answer is attached to CurrentPurchase and
    /// kept for retry. OnPurchaseProcessSucceeded is raised in every case, and then the handler
    /// detaches from API.Shop.
    /// </summary>
    public void OnShopOfferPurchaseRequestFinished(BaseMessage json, bool isSwitch = false)
    {
        if (json.status == 0 && json.errorCode != 19071991)
        {
            CurrentPurchase.serverAnswer = json;
            SaveRejectedIAP(CurrentPurchase);
        }

        PurchaseProcessSucceded(json, isSwitch);
        API.Shop.OnShopOfferPurchaseRequestFinished -= OnShopOfferPurchaseRequestFinished;
    }

    public static event RejectedIAPAddedDelegate OnRejectedIAPAdded;

    /// <summary>
    /// Keeps the rejected purchases as one JSON RejectedIAPs object under the PlayerPrefs key
    /// "RejectedIAPs". On first use it creates the list, otherwise it parses the stored list and
    /// appends; after writing it raises OnRejectedIAPAdded.
    /// </summary>
    private void SaveRejectedIAP(IAP_Object IAP)
    {
        if (!PlayerPrefs.HasKey("RejectedIAPs"))
        {
            RejectedIAPs rejectedIAP = new RejectedIAPs
            {
                IAPs = new List<IAP_Object>()
            };

            rejectedIAP.IAPs.Add(IAP);
            PlayerPrefs.SetString("RejectedIAPs",
                JsonUtility.ToJson(rejectedIAP));
        }
        else
        {
            RejectedIAPs rejectedIAP =
                JsonUtility.FromJson<RejectedIAPs>(
                    PlayerPrefs.GetString("RejectedIAPs"));
            rejectedIAP.IAPs.Add(CurrentPurchase);
            PlayerPrefs.SetString("RejectedIAPs",
                JsonUtility.ToJson(rejectedIAP));
        }

        RejectedIAPAdded();
    }

    /// <summary>
    /// Resends a stored purchase with the same request ProcessPurchase uses, but takes price and
    /// currency from the live store product for the offer's sku. The controller must therefore
    /// already be set. The answer again arrives in OnShopOfferPurchaseRequestFinished.
    /// </summary>
    public void RetryPurchase(IAP_Object IAP)
    {
        API.Shop.OnShopOfferPurchaseRequestFinished += OnShopOfferPurchaseRequestFinished;
        API.Shop.SendShopOfferPurchase(IAP.offer.id.ToString(),
            controller.products.WithID(IAP.offer.sku).metadata.localizedPrice.ToString(),
            AMTools.GetDateTime(IAP.currentDatetime), IAP.transactionID,
            controller.products.WithID(IAP.offer.sku).metadata.isoCurrencyCode, IAP.receipt);
    }

    /// <summary>
    /// Reads back the list that SaveRejectedIAP writes.
    /// </summary>
    public RejectedIAPs GetRejectedIAP()
    {
        return
            JsonUtility.FromJson<RejectedIAPs>(
                PlayerPrefs.GetString("RejectedIAPs"));
    }

    private void RejectedIAPAdded()
    {
        if (OnRejectedIAPAdded != null) OnRejectedIAPAdded();
    }

    public static event PurchaseProcessSuccededDelegate OnPurchaseProcessSucceeded;

    private void PurchaseProcessSucceded(BaseMessage json, bool isSwitch = false)
    {
        if (OnPurchaseProcessSucceeded != null) OnPurchaseProcessSucceeded(json, isSwitch);
    }

    /// <summary>
    /// Initialization is asynchronous; products can be looked up only after Unity IAP calls
    /// OnInitialized.
    /// </summary>
    private void Start()
    {
        instance = this;

        // Create a builder, first passing in a suite of Unity provided stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProducts(productDefinitions);

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Gives null before the store is ready or when the lookup throws, and otherwise whatever
    /// WithID returns for the offer's sku.
    /// </summary>
    public Product GetProduct(Offer offer)
    {
        if (!IsIAPReady) return null;

        Product product;
        try
        {
            product = controller.products.WithID(offer.sku);
        }
        catch (NullReferenceException)
        {
            product = null;
        }

        if (product == null)
            if (offer.offerType != "inapp.shop.tc.switch")
                return null;

        return product;
    }

    public static event PurchaseProcessFailedDelegate OnPurchaseProcessFailed;

    private void PurchaseProcessFailed(string purchaseFailureReason)
    {
        if (OnPurchaseProcessFailed != null) OnPurchaseProcessFailed(purchaseFailureReason);
    }
}

[Serializable]
public class Receipt
{
    public string Store;
    public string TransactionID;
    public string Payload;
}

public class IAPOffer
{
    public string sku;
    public string offerID;

    public IAPOffer(string sku, string offerID)
    {
        this.sku = sku;
        this.offerID = offerID;
    }
}

/// <summary>
/// Purchase record used as CurrentPurchase and persisted in the rejected list. ProcessPurchase
/// fills transactionID and receipt, OnShopOfferPurchaseRequestFinished fills serverAnswer, and
/// currentDatetime is parsed by AMTools.GetDateTime both when sending and in IsPromo.
/// </summary>
[Serializable]
public class IAP_Object
{
    public Offer offer;
    public Product product;

    public string transactionID;
    public string currentDatetime;
    public string receipt;

    public BaseMessage serverAnswer;

    public IAP_Object()
    {
    }

    public IAP_Object(Offer offer, Product product)
    {
        this.offer = offer;
        this.product = product;
    }

    /// <summary>
    /// Switch offers are recognised by the offer type "inapp.shop.tc.switch"; a record without an
    /// offer is never one.
    /// </summary>
    public bool IsSwitch
    {
        get
        {
            if (offer != null)
                if (offer.offerType == "inapp.shop.tc.switch")
                    return true;
            return false;
        }
    }

    /// <summary>
    /// True only for a switch offer whose purchase time lies between the promo start and end, both
    /// ends included. It reads offer.promo for any switch offer, so a switch offer needs a promo.
    /// </summary>
    public bool IsPromo
    {
        get
        {
            if (!IsSwitch) return false;
            if (AMTools.GetDateTime(currentDatetime) <= AMTools.GetDateTime(offer.promo.endDate.date) &&
                AMTools.GetDateTime(currentDatetime) >= AMTools.GetDateTime(offer.promo.startDate.date)) return true;
            return false;
        }
    }

    /// <summary>
    /// Store offers show the store's localized price, and switch offers show offer.price, or
    /// promo.price during the promo. For example, a switch offer priced 500 with a promo price of
    /// 400, bought inside the promo window, gives "400".
    /// </summary>
    public string FinalPrice
    {
        get
        {
            if (!IsSwitch) return product.metadata.localizedPrice.ToString();
            if (!IsPromo) return offer.price.ToString();
            return offer.promo.price.ToString();
        }
    }
}

/// <summary>
/// JsonUtility cannot serialize a bare List at top level, so the list is wrapped in an object.
/// </summary>
[Serializable]
public class RejectedIAPs
{
    public List<IAP_Object> IAPs;
}
