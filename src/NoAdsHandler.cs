/*
 * Shows a popup offering lifetime ad removal and runs the two-stage purchase: first with the
 * store, then confirmation with the game server. Start caches the product details and fills in the
 * price label. The static DisplayPopup uses the single stored instance to decide whether to show
 * the popup. BuyNoAds subscribes to the store events. A store success then swaps those for the
 * server payment events. Each handler detaches its own group when it finishes, and switches the
 * transaction panel between its Progress, Error and Success children.
 */
using UnityEngine;
using OnePF;
using static AM; // AM is the API root class

public class NoAdsHandler : MonoBehaviour {

    public TweenScale PopupTween;
    public UILabel LabelPrice;

    public TweenScale TransactionTween;
    public GameObject TransactionPanel;
    public GameObject PurchaseFailPanel;
    public TweenScale PurchaseFailTween;

    /// <summary>
    /// Set in Start. DisplayPopup dereferences it, so Start must have run before that call.
    /// </summary>
    private static NoAdsHandler instance;
    private SkuDetails detail;
    /// <summary>
    /// Kept from the store result so that a later server failure can put the order id in the bug
    /// report.
    /// </summary>
    private string LastPurchaseOrderID;
    private bool ForceToNotDisplay;
    /// <summary>
    /// Reading this property has a side effect. When it returns true, it resets NbSuitcaseGame to
    /// 0. For example, a stored count of 9 returns true and becomes 0, and later reads return false
    /// until the stored count reaches 7 again. A missing key counts as 7, so the first eligible
    /// check shows the popup.
    /// </summary>
    private bool ShouldDisplayNoAds
    {
        get
        {
            int nbGame = 0;
            if(!PlayerPrefs.HasKey("NbSuitcaseGame"))
            {
                nbGame = 7;
            }
            else
            {
                nbGame = PlayerPrefs.GetInt("NbSuitcaseGame");
            }

            // The popup is shown only when product details loaded, the popup was not disabled in
            // Start, and the premium status is below Full.
            if(nbGame >= 7 && detail != null && !ForceToNotDisplay && API_AM_Info._premiumStatus < (uint)PremiumStatus.Full)
            {
                PlayerPrefs.SetInt("NbSuitcaseGame", 0);
                return true;
            }
            return false;
        }
    }

    void Start()
    {
        instance = this;
        // A NullReferenceException here, for example when the inventory is not loaded, is treated
        // the same as a missing product.
        try
        {
            this.detail = API_AM_Info._inventory.GetSkuDetails(InAppPurchaseHandler.SKU_ADS_FREE_UNLIMITED);
        }
        catch (System.NullReferenceException)
        {
            this.detail = null;
        }

        if (this.detail == null)
        {
            // In the editor the flag stays false, but detail is null, so ShouldDisplayNoAds still
            // returns false.
            if(!Application.isEditor)
            {
                this.ForceToNotDisplay = true;
            }
            return;
        }

        // For these four currencies the store's formatted Price string is used. Any other currency
        // shows the raw PriceValue followed directly by the currency code.
        if (this.detail.CurrencyCode.Contains("EUR") || this.detail.CurrencyCode.Contains("JPY") || this.detail.CurrencyCode.Contains("USD")
            || this.detail.CurrencyCode.Contains("GBP"))
        {
            this.LabelPrice.text = this.detail.Price;
        }
        else
        {
            this.LabelPrice.text = this.detail.PriceValue + this.detail.CurrencyCode;
        }

		this.ForceToNotDisplay = false;
    }

    public static void DisplayPopup()
    {
        Debug.LogWarning("SHOULD DISPLAY POPUP ?");
        if(instance.ShouldDisplayNoAds)
        {
            instance.PopupTween.delay = 0f;
            instance.PopupTween.PlayForward();
        }
    }

    public void BuyNoAds()
    {
        this.TransactionPanel.transform.Find("Progress").gameObject.SetActive(true);
        this.TransactionPanel.transform.Find("Error").gameObject.SetActive(false);
        this.TransactionPanel.transform.Find("Success").gameObject.SetActive(false);

        this.TransactionTween.delay = 0f;
        this.TransactionTween.PlayForward();

        // Listeners are attached before Buy is called, so the store callbacks have a handler
        // whenever they fire.
        this.RegisterPurchaseEvents();

        InAppPurchaseHandler.Buy(InAppPurchaseHandler.SKU_ADS_FREE_UNLIMITED);
    }

    void InAppPurchaseSucceded(Purchase obj)
    {
        // The server listeners are attached before SendPayment so that its result is caught. The
        // store listeners are removed only after the payment has been sent.
        this.RegisterServerPurchaseEvents();
        this.LastPurchaseOrderID = obj.OrderId;
        AM.API.Business.SendPayment(obj.OrderId, this.ComputeDate(obj.PurchaseTime), this.detail.PriceValue, this.detail.CurrencyCode, OpenIABEventManager.base64JSON);
        this.RemovePurchaseEvents();
    }

    void InAppPurchaseFailed(string obj)
    {
        this.TransactionPanel.transform.Find("Progress").gameObject.SetActive(false);
        this.TransactionPanel.transform.Find("Error").gameObject.SetActive(true);
        this.TransactionPanel.transform.Find("Success").gameObject.SetActive(false);

        this.TransactionTween.delay = 1f;
        this.TransactionTween.PlayReverse();

        this.RemovePurchaseEvents();
    }

    void AM_API_Business_OnPaymentSuccessful()
    {
        // Ordering: the transaction panel reverses after a 1 second delay. Setting
        // PopupTween.delay to 1 before ClosePopup makes the popup close after the same pause.
        // Setting the premium status to Full stops later popups.
        ShopCat.RemoveLastPurchaseInDbStatic();

        this.TransactionPanel.transform.Find("Progress").gameObject.SetActive(false);
        this.TransactionPanel.transform.Find("Error").gameObject.SetActive(false);
        this.TransactionPanel.transform.Find("Success").gameObject.SetActive(true);

        this.TransactionTween.delay = 1f;
        this.TransactionTween.PlayReverse();

        this.PopupTween.delay = 1f;

        API_AM_Info._premiumStatus = (uint)PremiumStatus.Full;
        this.ClosePopup();

        this.RemoveServerPurchaseEvents();
    }

    public void SubmitInAppError(string message)
    {
        BugHandler.SetCurrentPosition(message);
		FindObjectOfType<BugHandler>().SubmitBug();
        this.PurchaseFailTween.PlayForward();
    }

    void AM_API_Business_OnPaymentFailed()
    {
        this.TransactionPanel.transform.Find("Progress").gameObject.SetActive(false);
        this.TransactionPanel.transform.Find("Error").gameObject.SetActive(true);
        this.TransactionPanel.transform.Find("Success").gameObject.SetActive(false);

        this.TransactionTween.delay = 1f;
        this.TransactionTween.PlayReverse();

        this.PurchaseFailTween.PlayForward();
        // The trigger's old handlers are cleared before the new one is added, so repeated failures
        // do not stack up several bug submissions on one click.
        this.PurchaseFailPanel.GetComponentInChildren<UIEventTrigger>().onClick.Clear();

        // NGUI binds this delegate by method name, so renaming SubmitInAppError breaks the button.
        EventDelegate errorDelegate = new EventDelegate(this, "SubmitInAppError");
        errorDelegate.parameters[0] = new EventDelegate.Parameter("Achat Sans Pub à Vie : " + this.LastPurchaseOrderID);

        EventDelegate.Add(this.PurchaseFailPanel.GetComponentInChildren<UIEventTrigger>().onClick, errorDelegate);

        this.RemoveServerPurchaseEvents();
    }

    void HandleOnBadPurchaseConnection()
    {
        // Only the server listeners are detached. The transaction panel is left in whatever state
        // it is in.
        this.RemoveServerPurchaseEvents();
    }

    private string ComputeDate(long purchaseTime)
    {
        // The epoch is built with an unspecified kind, and ToLocalTime treats that as UTC. So
        // purchaseTime, in milliseconds since the epoch, ends up in local time. For example, 1000
        // in a UTC+1 zone gives "1970-01-01 01:00:01".
        System.DateTime d = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
        d = d.AddMilliseconds(purchaseTime);

        return d.ToString("yyyy-MM-dd HH:mm:ss");
    }

    private void RegisterPurchaseEvents()
    {
        InAppPurchaseHandler.OnPurchaseProcessSucceded += this.InAppPurchaseSucceded;
        InAppPurchaseHandler.OnPurchaseProcessFailed += this.InAppPurchaseFailed;
    }

    private void RemovePurchaseEvents()
    {
        InAppPurchaseHandler.OnPurchaseProcessSucceded -= this.InAppPurchaseSucceded;
        InAppPurchaseHandler.OnPurchaseProcessFailed -= this.InAppPurchaseFailed;
    }

    private void RegisterServerPurchaseEvents()
    {
        AM.API.Business.OnPaymentSuccessful += this.AM_API_Business_OnPaymentSuccessful;
        AM.API.Business.OnPaymentFailed += this.AM_API_Business_OnPaymentFailed;
        AM.API.User.OnBadConnection += this.HandleOnBadPurchaseConnection;
    }

    private void RemoveServerPurchaseEvents()
    {
        AM.API.Business.OnPaymentSuccessful -= this.AM_API_Business_OnPaymentSuccessful;
        AM.API.Business.OnPaymentFailed -= this.AM_API_Business_OnPaymentFailed;
        AM.API.User.OnBadConnection -= this.HandleOnBadPurchaseConnection;
    }

    public void ClosePopup()
    {
        this.PopupTween.PlayReverse();
    }
}
