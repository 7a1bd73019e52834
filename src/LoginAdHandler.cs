/*
 * Controls the gate in front of the flights screen. The user can watch a rewarded video, accept a
 * fallback promo when no video is available, buy an in-app product, or pay with AM coins. The
 * successful paths reach LoadFlights, either directly or through the OnUnlockWithAdSuccess event,
 * and LoadFlights starts the flights and removes itself from that event. Start subscribes the
 * static API and inventory handlers and OnDestroy removes them. Purchase handlers are attached
 * only around a Buy call and detach after the first result. errorAds serves as the status line,
 * and adPopup's tweens open the choice popup (PlayForward) or close it (PlayReverse).
 */
using Facebook.Unity;
using I2.Loc;
using OnePF;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LoginAdHandler : MonoBehaviour
{
    public FlightsInit flightInit;
    public GameObject loader;
    public GameObject adPopup;
    public UILabel amCoinsSolde;
    public API_AM_Init initScript;
    /// <summary>
    /// Reset to zero on each enable.
    /// </summary>
    private int nbTries;
    public GameObject errorAds;

    // IN APP
    private bool inAppInit;
    /// <summary>
    /// These come from the store's SKU details and are sent back with the payment when a purchase
    /// succeeds.
    /// </summary>
    private string currencySymbol;
    private string inAppPriceAndSymbol;
    private string inAppPrice;
    private bool offersGetted;
    public UILabel labelPriceInApp;
    public UILabel labelPriceAMCoins;
    /// <summary>
    /// These hold the matching AM-coin offer found in HandleOnOffersRequested, and they are what
    /// AmCoinsPremiumClicked sends.
    /// </summary>
    private int amountAMC;
    private int id_offer;
    public GameObject logoutButton;


    //NO AD BOX
    private bool chartboostCached;
    private bool chartboostStaticCached;
    private bool chartboostVideoCompleted;
    public GameObject loadingIndicator;
    public GameObject LoaderPrefab;
    private LoadingIndicator AdLoader;
    public GameObject NoAdsPopup;
    public UITexture NoAdsPromoTexture;
    public GameObject NoAdsPromoButton;
    public GameObject NoAdsContinue;
    /// <summary>
    /// The promo image name that CheckForAutoPromoTexture waits for.
    /// </summary>
    private string cachedAdTextureName;
    /// <summary>
    /// The promo link opened by GoToLinkAndValidateAd.
    /// </summary>
    private string urlToLoad;

    private string buttonContent;
    // Use this for initialization
    void Start()
    {
        offersGetted = true;
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID");
        // Fetches a rewarded video ahead of time so LoadAds can check IsAvailable. OnVideoEvent
        // receives the display results.
        Heyzap.HZIncentivizedAd.Fetch();
        Heyzap.HZIncentivizedAd.AdDisplayListener onVideoEvent = OnVideoEvent;
        Heyzap.HZIncentivizedAd.SetDisplayListener(onVideoEvent);
        AM.API.Finance.OnResourcesRequestFinished += DisplayResources;
        AM.API.Business.OnUnlockWithAdSuccess += LoadFlights;
        AM.API.Business.OnPaymentFailed += HandleOnPaymentFailed;
        AM.API.Business.OnPaymentAMCSuccessful += HandleOnPaymentAMCSuccessful;
        AM.API.Business.OnPaymentAMCFailed += HandleOnPaymentAMCFailed;
        InAppPurchaseHandler.OnInventoryGottenSucces += ConfigInventory;
        StartCoroutine(LogoutReposition());
    }


    private void SubscribeToPurchaseEvents()
    {
        InAppPurchaseHandler.OnPurchaseProcessSucceded += HandlePurchaseProcessSucceded;
        InAppPurchaseHandler.OnPurchaseProcessFailed += HandlePurchaseProcessFailed;
    }

    private void UnsubscribeFromPurchaseEvents()
    {
        InAppPurchaseHandler.OnPurchaseProcessSucceded -= HandlePurchaseProcessSucceded;
        InAppPurchaseHandler.OnPurchaseProcessFailed -= HandlePurchaseProcessFailed;
    }

    /// <summary>
    /// After 0.1 seconds, the tween's from is set to the button's current spot, and both the button
    /// and tween.to move right by the same offset. For example, with x = 100 in HD, from is 100 and
    /// the button and to are at 500. PlayReverse brings the button to 100 and PlayForward sends it
    /// back to 500.
    /// </summary>
    IEnumerator LogoutReposition()
    {
        yield return new WaitForSeconds(0.1f);
        TweenPosition tween = logoutButton.GetComponent<TweenPosition>();
        tween.SetStartToCurrentValue();
        tween.SetEndToCurrentValue();

        Vector3 logoutPosition = logoutButton.transform.localPosition;
        logoutPosition.x = logoutPosition.x + (AMTools.isHD ? 400 : 200);
        logoutButton.transform.localPosition = logoutPosition;
        tween.to.x = tween.to.x + (AMTools.isHD ? 400 : 200);
    }

    void HandleOnPaymentAMCFailed(int status, string message)
    {
        // Status 2 shows the server's message as it is. Otherwise a message containing
        // notEnoughAmcoins gets Error5, and anything else gets Error6.
        if (status == 2)
        {
            errorAds.GetComponent<UILabel>().text = message;
        }
        else if (message.Contains("notEnoughAmcoins"))
        {
            errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error5");
        }
        else
        {
            errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error6");
        }
        
        // Reopens the choice popup so the user can pick another option.
        foreach (UITweener tween in adPopup.GetComponents<UITweener>())
        {
            tween.PlayForward();
        }
    }

    void HandleOnPaymentAMCSuccessful(int status, string message)
    {
        logoutButton.GetComponent<TweenPosition>().PlayForward();
        LoadFlights();
        errorAds.GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;   
        errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error7");
        // A paid unlock sets premium status 2. An ad or promo unlock sets it to 1 in UnlockApp.
        API_AM_Info._premiumStatus = 2;
    }

    void HandleOnOffersRequested(JSONNode json)
    {
        // Removing before adding keeps LoadFlights subscribed exactly once, even if it was already
        // attached.
        if (SceneLoader.LoadingParameters["from"] == null)
        {
            AM.API.Business.OnUnlockWithAdSuccess -= LoadFlights;
            AM.API.Business.OnUnlockWithAdSuccess += LoadFlights;
        }

        if (!AlertsHandler.is403)
        {
            errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error4") + " C";
            foreach (UITweener tween in adPopup.GetComponents<UITweener>())
            {
                tween.PlayForward();
            }
            logoutButton.GetComponent<TweenPosition>().PlayReverse();
            // Finds the offer whose id matches the base offer id. A positive amountDiscount is
            // used instead of amount. For example, amount 500 with amountDiscount 0 gives 500, and
            // with amountDiscount 350 gives 350.
            for (int i = 0; i < json["offers"].Count; i++)
            {
                if (json["offers"][i]["id"].AsInt == API_AM_Info._unique_id_base_offer_amcoins)
                {
                    API_AM_Info._id_base_offer_amcoins = json["offers"][i]["id"].AsInt;
                    if (json["offers"][i]["amountDiscount"].AsInt > 0)
                    {
                        labelPriceAMCoins.text = json["offers"][i]["amountDiscount"].Value;
                        amountAMC = json["offers"][i]["amountDiscount"].AsInt;
                    }
                    else
                    {
                        labelPriceAMCoins.text = json["offers"][i]["amount"].Value;
                        amountAMC = json["offers"][i]["amount"].AsInt;
                    }

                    id_offer = json["offers"][i]["id"].AsInt;
                }
            }
        }
    }

    void HandleOnPaymentFailed()
    {
        errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error8");
        // Clicking the status line then retries the payment through ErrorClicked, which detaches
        // itself afterwards.
        errorAds.GetComponent<UIEventListener>().onClick += ErrorClicked;
    }

    void OnDestroy()
    {
        AM.API.Business.OnPaymentSuccessful -= UnlockAppRealPurchase;
        AM.API.Finance.OnResourcesRequestFinished -= DisplayResources;
        AM.API.Business.OnUnlockWithAdSuccess -= LoadFlights;
        AM.API.Business.OnPaymentFailed -= HandleOnPaymentFailed;
        AM.API.Business.OnPaymentAMCSuccessful -= HandleOnPaymentAMCSuccessful;
        AM.API.Business.OnPaymentAMCFailed -= HandleOnPaymentAMCFailed;
        InAppPurchaseHandler.OnInventoryGottenSucces -= ConfigInventory;
        UnsubscribeFromPurchaseEvents();
    }

    /// <summary>
    /// Shows the store price for the business product and keeps its raw price and currency code for
    /// the payment call. The inventory is stored even when that product is missing.
    /// </summary>
    private void ConfigInventory(Inventory inventory)
    {
        SkuDetails details = inventory.GetSkuDetails(InAppPurchaseHandler.SKU_BUSINESS_1);
        if(details != null)
        {
            inAppPriceAndSymbol = details.Price;
            inAppPrice = details.PriceValue;
            currencySymbol = details.CurrencyCode;
            Debug.Log(details.ToString());
            labelPriceInApp.text = inAppPriceAndSymbol;
            offersGetted = true;
        }
        else
        {
            Debug.Log("SKU_BUSINESS non disponible pour le moment");
        }
        API_AM_Info._inventory = inventory;
    }

    /// <summary>
    /// Re-sends a stored payment. It reads the first row for each of five keys in the params table,
    /// so all of them must exist. It deletes them before sending, so the same data is not sent
    /// twice.
    /// </summary>
    void ErrorClicked(GameObject sender)
    {
        errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error9");
        string orderID = DatabaseHandler.database.SelectItemFromTable(DatabaseHandler._PARAMS, "value", "key = 'transactionID'", 1)[0].FindData("value").ToString();
        string transactionDate = DatabaseHandler.database.SelectItemFromTable(DatabaseHandler._PARAMS, "value", "key = 'transactionDate'", 1)[0].FindData("value").ToString();
        string price = DatabaseHandler.database.SelectItemFromTable(DatabaseHandler._PARAMS, "value", "key = 'price'", 1)[0].FindData("value").ToString();
        string currency = DatabaseHandler.database.SelectItemFromTable(DatabaseHandler._PARAMS, "value", "key = 'currency'", 1)[0].FindData("value").ToString();
        string jsoninapp = DatabaseHandler.database.SelectItemFromTable(DatabaseHandler._PARAMS, "value", "key = 'jsoninapp'", 1)[0].FindData("value").ToString();

        DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'transactionID'");
        DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'transactionDate'");
        DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'price'");
        DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'currency'");
        DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'jsoninapp'");

        AM.API.Business.SendPayment(orderID, transactionDate, price, currency, jsoninapp);
        errorAds.GetComponent<UIEventListener>().onClick -= ErrorClicked;
    }
    private void HandlePurchaseProcessSucceded(Purchase purchase)
    {
        if (purchase.Sku == InAppPurchaseHandler.SKU_BUSINESS_1)
        {
            // PurchaseState 0 is the only state that is reported to the server.
            if (purchase.PurchaseState == 0)
            {
                // PurchaseTime is read as milliseconds since the Unix epoch. The unspecified-kind
                // epoch is treated as UTC and converted to local time, so the sent date is in
                // local time. The price is parsed and re-formatted in the current culture.
                var dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                dtDateTime = dtDateTime.ToLocalTime();
                dtDateTime = dtDateTime.AddMilliseconds(purchase.PurchaseTime);
                Debug.Log("PURCHASE TIME:" + purchase.PurchaseTime);
                AM.API.Business.SendPayment(purchase.OrderId, dtDateTime.ToString("yyyy-MM-dd HH:mm:ss"), double.Parse(inAppPrice).ToString(), currencySymbol, OpenIABEventManager.base64JSON);
                API_AM_Info._premiumStatus = 2;
            }
        }
        // This runs for every result, including other SKUs, so each Buy receives one outcome.
        UnsubscribeFromPurchaseEvents();
    }

    private void HandlePurchaseProcessFailed(string step)
    {
        errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error10");
        foreach (UITweener tween in adPopup.GetComponents<UITweener>())
        {
            tween.PlayForward();
        }
        UnsubscribeFromPurchaseEvents();
    }

    void OnEnable()
    {
        nbTries = 0;
    }

    /// <summary>
    /// Stops the random counter animation and shows the real coin balance.
    /// </summary>
    void DisplayResources(APIJSON.FINANCES.ResourcesRequest resourcesRequest)
    {
        Debug.Log("AMCOINS RETRIEVED");
        StopCoroutine("AnimateNumbers");
        amCoinsSolde.text = resourcesRequest.ressources.amCoins.ToString();
    }

    /// <summary>
    /// The subscription argument is not read. This only shows the loading indicator and loads the
    /// flights.
    /// </summary>
    public void CheckAds(APIJSON.BUSINESS.Susbscription subscription)
    {
        Debug.Log("Checking Ads with status :" + API_AM_Info._premiumStatus);
        loadingIndicator.GetComponent<TweenScale>().PlayForward();
        LoadFlights();
    }

    /// <summary>
    /// About every ten frames it shows a random number from 0 to 9998, then restarts itself by
    /// name. It keeps running until DisplayResources stops it by that same name.
    /// </summary>
    IEnumerator AnimateNumbers()
    {
        yield return new WaitForSeconds(Time.deltaTime * 10);
        amCoinsSolde.text = ": " + AMTools.FormatNumberWithSpace(UnityEngine.Random.Range(0, 9999), false, false);
        StartCoroutine("AnimateNumbers");
    }

    /// <summary>
    /// Each choice closes the popup first. Its failure handlers reopen it.
    /// </summary>
    public void AdsButtonClicked()
    {
        foreach (UITweener tween in adPopup.GetComponents<UITweener>())
        {
            tween.PlayReverse();
        }
        LoadAds();
    }

    public void InAppPremiumClicked()
    {
        foreach (UITweener tween in adPopup.GetComponents<UITweener>())
        {
            tween.PlayReverse();
        }
        // When the store is not ready, the popup stays closed and only a log line is written.
        if (InAppPurchaseHandler.isReady)
        {
            SubscribeToPurchaseEvents();
            InAppPurchaseHandler.Buy(InAppPurchaseHandler.SKU_BUSINESS_1);
        }
        else
        {
            Debug.Log("OpenIAB is not ready yet !");
        }
    }

    public void AmCoinsPremiumClicked()
    {
        foreach (UITweener tween in adPopup.GetComponents<UITweener>())
        {
            tween.PlayReverse();
        }
        AM.API.Business.SendPaymentAMC(id_offer, amountAMC);
    }

    void HandleTransactionCompletedDebug()
    {
    }

    /// <summary>
    /// Plays the rewarded video tagged "unlock", which is the tag OnVideoEvent checks. If no video
    /// is ready, it opens the promo popup with its buttons and image hidden, adds a loader, and
    /// fetches the promo.
    /// </summary>
    void LoadAds()
    {
        if(Heyzap.HZIncentivizedAd.IsAvailable())
        {
            Heyzap.HZIncentivizedShowOptions showOptions = new Heyzap.HZIncentivizedShowOptions();
            showOptions.Tag = "unlock";
            Heyzap.HZIncentivizedAd.ShowWithOptions(showOptions);
        }
        else
        {
            NoAdsContinue.SetActive(false);
            NoAdsPromoButton.SetActive(false);
            NoAdsPromoTexture.mainTexture = null;
            NoAdsPopup.GetComponent<TweenAlpha>().PlayForward();
            AdLoader = AMTools.SpawnLoadingPrefab(LoaderPrefab, NoAdsPopup, 1f, 9000);
            StartCoroutine(LoadAutoPromo());
        }
    }

    /// <summary>
    /// Requests promo JSON in the current language and reads link, button and url_image. The
    /// image's last path segment is used as its cache name. If the request fails, the user is
    /// unlocked anyway and the flights load.
    /// </summary>
    IEnumerator LoadAutoPromo()
    {
        WWW www = new WWW("https://promo.example/intern_ads/index.php?locale=" + I2.Loc.LocalizationManager.CurrentLanguage);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            JSONNode node = JSONNode.Parse(WWW.UnEscapeURL(www.text));
            Debug.Log(node.ToString());

            urlToLoad = node["link"].Value;
            buttonContent = node["button"];
            string[] parts = node["url_image"].Value.Split('/');

            string name = parts[parts.Length-1];
            cachedAdTextureName = name;

            Texture2D adTexture;
            if(CacheHandler.IsItemExisting(name, out adTexture))
            {
                ActivateAd(adTexture);
            }
            else
            {
                // The popup completes in ActivateAd when the image arrives. If caching fails, the
                // user is unlocked without the promo.
                CacheHandler.AddToCache(node["url_image"].Value, name);
                CacheHandler.OnTextureCached += CheckForAutoPromoTexture;
                CacheHandler.OnTextureFailedToCache += CacheHandler_OnTextureFailedToCache;
            }


        }
        else
        {
            UnlockApp("AutoPromo");
            LoadFlights();
            AMTools.DestroyIndicator(AdLoader.transform.parent.gameObject);
        }            
    }

    /// <summary>
    /// Uses the same fallback as a failed promo request, then removes both cache handlers.
    /// </summary>
    private void CacheHandler_OnTextureFailedToCache(string name)
    {
        Debug.Log("Failed to cache image");
        UnlockApp("AutoPromo");
        LoadFlights();
        AMTools.DestroyIndicator(AdLoader.transform.parent.gameObject);
        CacheHandler.OnTextureCached -= CheckForAutoPromoTexture;
        CacheHandler.OnTextureFailedToCache -= CacheHandler_OnTextureFailedToCache;
    }

    /// <summary>
    /// Both handlers are removed on the first cached event, whether or not its name matched the
    /// promo image.
    /// </summary>
    void CheckForAutoPromoTexture(string name, Texture2D texture)
    {
        Debug.Log("OmageCached");
        if(name == cachedAdTextureName)
        {
            ActivateAd(texture);
        }
        CacheHandler.OnTextureCached -= CheckForAutoPromoTexture;
        CacheHandler.OnTextureFailedToCache -= CacheHandler_OnTextureFailedToCache;
    }

    /// <summary>
    /// Both promo buttons unlock with vendor "AutoPromo" and load the flights. The link button also
    /// opens urlToLoad.
    /// </summary>
    public void ContinueAfterAutoPromo()
    {
        NoAdsPopup.GetComponent<TweenAlpha>().PlayReverse();
        UnlockApp("AutoPromo");
        LoadFlights();
    }

    public void GoToLinkAndValidateAd()
    {
        NoAdsPopup.GetComponent<TweenAlpha>().PlayReverse();
        UnlockApp("AutoPromo");
        LoadFlights();
        Application.OpenURL(urlToLoad);
    }

    /// <summary>
    /// Shows the image and both buttons, uses the promo's button text, and removes the loader.
    /// </summary>
    void ActivateAd(Texture2D texture)
    {
        NoAdsPromoTexture.mainTexture = texture;
        NoAdsContinue.SetActive(true);
        NoAdsPromoButton.SetActive(true);
        NoAdsPromoButton.GetComponentInChildren<UILabel>().text = buttonContent;
        AMTools.DestroyIndicator(AdLoader.transform.parent.gameObject);
    }
    private bool adShown;

    /// <summary>
    /// A completed video tagged "unlock" asks the server to unlock. The flights then load through
    /// OnUnlockWithAdSuccess. An incomplete or failed video shows Error19 in the negative colour
    /// and reopens the popup.
    /// </summary>
    private void OnVideoEvent(string state, string tag)
    {
        if (state == "incentivized_result_complete")
        {
            Debug.Log("AD SHOWN");
            adShown = true;
        }
        
        if (state == "incentivized_result_complete")
        {

            Debug.Log("CLOSE AD");
            if (tag == "unlock")
            {
                loadingIndicator.GetComponent<TweenScale>().PlayForward();
                UnlockApp("heyzapp");
            }
            
        }
        else if(state == "incentivized_result_incomplete" || state == "fetch_failed" || state == "failed")
        {

            errorAds.GetComponent<UILabel>().color = API_AM_Info._negativeFigureColor;
            errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error19");
            errorAds.SetActive(true);
            foreach (UITweener tween in adPopup.GetComponents<UITweener>())
            {
                tween.PlayForward();
            }
        }
    }

    /// <summary>
    /// Asks the server to unlock with the given vendor name, sets premium status 1, and clears the
    /// video listener so no later video events are handled.
    /// </summary>
    public void UnlockApp(string vendor)
    {
        AM.API.Business.UnlockWithAd(vendor);
        errorAds.GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;
        errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error7");
        API_AM_Info._premiumStatus = 1;
        Heyzap.HZIncentivizedAd.SetDisplayListener(null);
    }

    public void UnlockAppRealPurchase()
    {
        loadingIndicator.GetComponent<TweenScale>().PlayForward();
        logoutButton.GetComponent<TweenPosition>().PlayForward();
        LoadFlights();
        errorAds.GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;
        errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error7");
    }

    /// <summary>
    /// Clears the "from" loading parameter and starts the flights. It then detaches from
    /// OnUnlockWithAdSuccess, so a later unlock event does not start them again.
    /// HandleOnOffersRequested re-attaches it while "from" is null.
    /// </summary>
    public void LoadFlights()
    {
        API_AM_Info.readyToOpenPopup = true;
        API_AM_Info.enableFlash = true;
        SceneLoader.LoadingParameters["from"] = null;
        flightInit.InitFlights();
        errorAds.GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;
        errorAds.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/LoaderPrefabFullScreen/Bot/Error12");
        AM.API.Business.OnUnlockWithAdSuccess -= LoadFlights;
    }

    void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Deletes the stored login and password. If the user is signed in to Google Play Games, it
    /// also overwrites the "login" saved game with empty data, picking the longest playtime on
    /// conflict. The save results are only logged. Then it closes the popup, moves the logout
    /// button, and returns to the login screen.
    /// </summary>
    public void LogOut()
    {
        BugHandler.instance.planeDisabler.SetActive(false);
        BugHandler.instance.videoWeb.SetActive(false);
        AM.API.User.UnregisterPushToken();
        DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key ='login'");
        DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key ='password'");
        
        if (Social.localUser.authenticated)
        {
            GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.OpenWithAutomaticConflictResolution("login", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
                                GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {

                if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                {
                    var updatedMetadata = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder();
                    GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate metadataUpdate = updatedMetadata.Build();

                    var dataToSave = new byte[0];
                    GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, metadataUpdate, dataToSave,
                                (statusSave, gameSave) =>
                                {

                                    if (statusSave == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                                    {
                                        Debug.Log("Save login successful");
                                    }
                                    else
                                    {
                                        Debug.Log("Save failed successful");
                                    }

                                });
                }
                else
                {
                    Debug.Log("Echec");
                }

            });
        }
        
        foreach (UITweener tween in adPopup.GetComponents<UITweener>())
        {
            tween.PlayReverse();
        }
        logoutButton.GetComponent<TweenPosition>().PlayForward();
        initScript.BackToLogin();
        errorAds.GetComponent<UILabel>().text = string.Empty;
    }
}
