/*
 * Shows a confirmation popup for an aircraft order and, once confirmed, sends the buy request.
 * InitWithParams reads the order from a Hashtable, sets the aircraft's AMC price to zero when a
 * license is held, and adds the livery price only when a livery unlock is requested. It then fills
 * the price, title, texture and seat widgets. SetUnlockLivery switches between the chosen skin and
 * the default skin and recomputes _totalAmcPrice, which later drives both the message chosen in
 * OpenMicroPopup and the coin check in RequestPurchase. RequestPurchase checks coins, then
 * dollars, subscribes to the API's finish event and sends the request; the handler unsubscribes
 * and either shows the server error or opens the delivery overlay.
 */
using System.Collections;
using Helper;
using UnityEngine;

public class AircraftPurchaseConfirmation : AMPopupStandard
{
    public UILabel aircraftNameLabel;
    public UITexture aircraftTexture;

    public UILabel ecoCountLabel;
    public UILabel affCountLabel;
    public UILabel firstCountLabel;
    public UILabel cargoCountLabel;

    public UILabel aircraftPriceLabel;
    public UILabel aircraftCountLabel;
    public GameObject liveryButton;
    public GameObject liveryCheck;
    public UILabel liveryPriceLabel;
    public UILabel totalPriceLabel;

    public ConfigurationConfirmation buyPopup;

    public GameObject cargoObject;

    #region hash params
    private int       _aircraftId;
    private int       _quantity;
    private string    _aircraftName;
    private int[]     _seats;
    private int       _hubId;
    private int       _skinId;
    private string    _skinPath;
    private string    _skinName;
    private int       _defaultSkinId;
    private string    _defaultSkinPath;
    private string    _defaultSkinName;
    private double    _aircraftDollarPrice;
    private int       _aircraftAmcPrice;
    private int       _liveryPrice;
    private int       _totalAmcPrice;
    private bool      _unlockLivery;
    private string    _title;
    private string    _modelName;
    private float     _emptiness;
    private bool      _hasLicense;

    #endregion

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        // Every key read here must be present with exactly the boxed type cast to. A missing key
        // makes the cast or ToString fail on null, and a different boxed type (for example a long
        // under "quantity") makes the unboxing cast throw.
        _aircraftId = (int)hash["aircraftID"];
        _quantity   = (int)hash["quantity"];
        _aircraftName = hash["aircraftName"].ToString();
        _modelName = hash["modelName"].ToString();
        _seats = (int[])hash["seats"];
        _hubId = (int)hash["hubID"];
        _skinId = (int)hash["skinID"];
        _skinPath = hash["skinPath"].ToString();
        _skinName = hash["skinName"].ToString();
        _defaultSkinId = (int)hash["defaultSkinID"];
        _defaultSkinPath = hash["defaultSkinPath"].ToString();
        _defaultSkinName = hash["defaultskinName"].ToString();
        _unlockLivery = (bool)hash["unlockLivery"];
        _emptiness = (float)hash["emptiness"];
        _aircraftDollarPrice = (double)hash["aircraftDollarPrice"];
        _aircraftAmcPrice = (int)hash["aircraftAMCPrice"];
        _hasLicense = (bool)hash["hasLicense"];

        // With a license the aircraft costs no AMC, so only the livery can add coins. For example,
        // AMC price 50 and livery 20 with a license give a total of 20.
        if (_hasLicense)
        {
            _aircraftAmcPrice = 0;
        }
        
        // "liveryPrice" is only read when an unlock is requested, so the hash may leave it out
        // otherwise. In that case _liveryPrice stays 0 and the livery button is hidden by
        // InitUnlockButton.
        if (!_unlockLivery)
        {
            _liveryPrice = 0;
        }
        else
        {
            _liveryPrice = (int)hash["liveryPrice"];
        }
        // The total must be stored before SetPrice runs, because SetPrice reads _totalAmcPrice
        // rather than its arguments for the total label.
        _totalAmcPrice = _aircraftAmcPrice + _liveryPrice;
        SetPrice(_aircraftDollarPrice, _aircraftAmcPrice, _liveryPrice, _quantity);
        // SetTitle also stores _title, which OpenMicroPopup puts into the confirmation message.
        SetTitle(_aircraftName, _skinName);
        SetTexture(_skinPath);
        SetSeats(_seats);
        InitUnlockButton(_unlockLivery);
    }

    /// <summary>
    /// DO NOT DELETE: call by prefab
    /// </summary>
    public void OpenMicroPopup()
    {
        // A positive coin total picks the BuyAMC term, which also needs "#AMC"; otherwise the
        // plain Buy term is used. _title reflects the skin set by the last SetTitle call.
        if (_totalAmcPrice > 0)
        {
            buyPopup.ContentUILabel.text =
                I2.Loc.LocalizationManager.GetTermTranslation(
                        "Popup/PopupAircraftPurchaseConfirmation/BuyAMC")
                    .Replace("#AIRCRAFTNBR", _quantity.ToString())
                    .Replace("#TITLE", _title)
                    .Replace("#PRICE", AMTools.FormatNumberWithSeparator(_aircraftDollarPrice))
                    .Replace("#AMC", AMTools.FormatNumberWithSeparator(_totalAmcPrice));
        }
        else
        {
            buyPopup.ContentUILabel.text =
                I2.Loc.LocalizationManager.GetTermTranslation(
                        "Popup/PopupAircraftPurchaseConfirmation/Buy")
                    .Replace("#AIRCRAFTNBR", _quantity.ToString())
                    .Replace("#TITLE", _title)
                    .Replace("#PRICE", AMTools.FormatNumberWithSeparator(_aircraftDollarPrice));
        }
        
        // Action1 (confirm) runs RequestPurchase, and Action2 only closes the micro popup.
        buyPopup.SetEmptiness(_emptiness);
        buyPopup.SetAction2(buyPopup.Close);
        buyPopup.SetAction1(RequestPurchase);
        buyPopup.Open("MenuRoot/HomePage/Transition/Avion/AchatAvion");
    }

    private void InitUnlockButton(bool unlockLivery)
    {
        liveryButton.gameObject.SetActive(unlockLivery);
    }

    /// <summary>
    /// Each call flips the unlock state. When it is on, the chosen skin and its livery price are
    /// shown. When it is off, the default skin is shown and the livery counts as 0, so the AMC
    /// total falls back to the aircraft's AMC price alone.
    /// </summary>
    public void SetUnlockLivery()
    {
        _unlockLivery = !_unlockLivery;
        liveryCheck.SetActive(_unlockLivery);
        if (_unlockLivery)
        {
            _totalAmcPrice = _aircraftAmcPrice + _liveryPrice;
            SetPrice(_aircraftDollarPrice, _aircraftAmcPrice, _liveryPrice, _quantity);
            SetTitle(_aircraftName, _skinName);
            SetTexture(_skinPath);
        }
        else
        {
            _totalAmcPrice = _aircraftAmcPrice;
            SetPrice(_aircraftDollarPrice, _aircraftAmcPrice, 0, _quantity);
            SetTitle(_aircraftName, _defaultSkinName);
            SetTexture(_defaultSkinPath);
        }

    }

    /// <summary>
    /// DO NOT DELETE: call by prefab
    /// </summary>
    public void RequestPurchase()
    {
        // Coins are checked before dollars, so at most one missing-resource overlay opens per
        // attempt. The amount passed is the shortfall: a total of 30 with 12 coins held opens the
        // overlay for 18.
        if (ResourcesUpdater.amCoins < _totalAmcPrice)
        {
            MissingResourcesOverlay.OpenMissingResource
            (
                MissingResourcesOverlay.ResourceType.AMCoins,
                ((long) (_totalAmcPrice - ResourcesUpdater.amCoins)),
                null
            );
            return;
        }
        
        // The dollar shortfall is a double, and the cast to long drops its fractional part.
        if (ResourcesUpdater.dollars < _aircraftDollarPrice)
        {
            MissingResourcesOverlay.OpenMissingResource
            (
                MissingResourcesOverlay.ResourceType.Dollars,
                ((long) (_aircraftDollarPrice - ResourcesUpdater.dollars)),
                null
            );
            return;
        }
        
        // Stays true until OnBuyAircraftRequestFinished resets it when the server answers.
        AndroidExit.DoNotClose = true;
        
        // Hook
        AM.API.Aircrafts.OnBuyAircraftRequestFinished += OnBuyAircraftRequestFinished;

        // Set the retry action
        SetRetryAction(PurchaseAircraft);

        // First step
        PurchaseAircraft();
    }

    /// <summary>
    /// Starts the loader and sends the request. The skin sent is the chosen one only while the
    /// unlock is on; otherwise it is the default skin.
    /// </summary>
    private void PurchaseAircraft()
    {
        // Show loader
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        // Request
        AM.API.Aircrafts.RequestBuyAircraft
            (
                _aircraftId,
                _quantity,
                _aircraftName,
                _seats,
                _hubId,
                (_unlockLivery ? _skinId : _defaultSkinId)
            );
    }

    /// <summary>
    /// The handler unsubscribes first so later purchase results no longer reach this popup. A
    /// status of 0 means the server refused: the micro popup closes, the error is shown and the
    /// loader ends. Otherwise the delivery overlay opens with the bought model's name, resources
    /// are refreshed and every popup is closed.
    /// </summary>
    private void OnBuyAircraftRequestFinished(APIJSON.AIRCRAFTS.BoughtAircraft boughtAircraft)
    {
        // Un hook
        AM.API.Aircrafts.OnBuyAircraftRequestFinished -= OnBuyAircraftRequestFinished;
        AndroidExit.DoNotClose = false;
        
        
        // If API Error
        if (boughtAircraft.status == 0)
        {
            // Close buy popup
            buyPopup.Close();

            // Show error
            ErrorPopup.DisplayErrorFromServer(boughtAircraft);

            // Hide the loader
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);

            return;
        }

        // Planing waiting overlay
        HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay
        (
            I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/HomePage/DeliveryOverlay/AircraftPurchase")
                .Replace("#NAME", boughtAircraft.modelName)
        );

        // Update resources
        ResourcesUpdater.UpdateResources();

        // Close all popup which is on the screen
        AMPopupManager.CloseAllPopup(true);

        GameNotificationHandler.instance.RefreshMessages();
        
    }

    /// <summary>
    /// Fills three lines. The aircraft line shows dollars, plus AMC only when it is positive. The
    /// livery line shows its AMC price only while unlocking with a positive price, and otherwise
    /// the Free term. The total line shows dollars plus _totalAmcPrice when it is positive. For
    /// example, 120000 dollars, 0 aircraft AMC and a 25 livery give a total line of the formatted
    /// 120000 ":dollars: + 25:amc:".
    /// </summary>
    private void SetPrice(double aircraftDollarPrice, int aircraftAMCPrice, int liveryPrice, int quantity)
    {
        aircraftPriceLabel.text = I2.Loc.LocalizationManager
            .GetTermTranslation("Popup/PopupAircraftPurchaseConfirmation/AircraftPrice") +
                                  AMTools.FormatNumberWithSeparator(aircraftDollarPrice) + ":dollars:";
        if (aircraftAMCPrice > 0)
        {
            aircraftPriceLabel.text = aircraftPriceLabel.text + " + " + aircraftAMCPrice + ":amc:";
        }

        if (_unlockLivery && liveryPrice > 0)
        {
            liveryPriceLabel.text =
                I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAircraftPurchaseConfirmation/LiveryPrice") +
                AMTools.FormatNumberWithSeparator(liveryPrice) + ":amc:";
        }
        else
        {
            liveryPriceLabel.text =
                I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAircraftPurchaseConfirmation/LiveryPrice") +
                I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Free");
        }

        aircraftCountLabel.text =
            I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAircraftPurchaseConfiguration/BuyNumber") + " " +
            quantity;
        totalPriceLabel.text =
            I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAircraftPurchaseConfiguration/Price") + " " +
            AMTools.FormatNumberWithSeparator(aircraftDollarPrice) + ":dollars:";
        if (_totalAmcPrice > 0)
        {
            totalPriceLabel.text = totalPriceLabel.text + " + " + _totalAmcPrice + ":amc:";
        }
    }

    /// <summary>
    /// Indices 0 to 2 feed the eco, aff and first labels, so the array needs at least three
    /// entries.
    /// </summary>
    private void SetSeats(int[] seats)
    {
        ecoCountLabel.text = seats[0].ToString();
        affCountLabel.text = seats[1].ToString();
        firstCountLabel.text = seats[2].ToString();

        if (AirlineInfo.HasCargo)
        {
            cargoCountLabel.text = seats[3].ToString();
        }
        else
        {
            // Without cargo, seats[3] is never read and the whole cargo widget is hidden.
            cargoObject.SetActive(false);
        }
    }
    
    private void SetTexture(string skinPath)
    {
        // A new helper loads into the same texture on each call, so toggling the livery reloads
        // the image.
        WebTextureHelper textureHelper = WebTextureHelper.Instantiate(skinPath, aircraftTexture);
        textureHelper.Load();
    }

    private void SetTitle(string aircraftName, string skinName)
    {
        // Removes "model - " from the skin name so the model is not repeated in the title. Replace
        // removes every such occurrence, not only a leading one.
        skinName = skinName.Replace(_modelName + " - ", "");

        // For model "A320" and skin "A320 - Sunset", the name "default" gives "A320 - Sunset", and
        // the name "Blue" gives "A320 - Blue - Sunset".
        if (aircraftName.Equals("default"))
        {
            _title = _modelName + " - " + skinName;
        }
        else
        {
            _title = _modelName + " - " + aircraftName + " - " + skinName;
        }

        aircraftNameLabel.text = _title;
    }
}
