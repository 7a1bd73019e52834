/*
 * Fills one row of an aircraft catalogue list from an aircraft record, in purchase or rental mode,
 * and opens the matching configuration popup when the row's button is used. SetAircraftInfos is
 * the single entry point. It stores the record and mode and fills every label. Through
 * SetAvailable and SetPrice it decides whether the row is locked for purchase, unavailable for
 * rent or available, and it computes the price shown for the mode. The detailed texture and lease
 * label are only filled when this layout has them. The stored record, mode, hub id and discount
 * are later packed into a Hashtable by OpenAircraftConfiguration, or the record's research code is
 * sent by GoToRD for locked rows.
 */
using System;
using System.Collections;
using Helper;
using UnityEngine;

public class AircraftPurchaseEntry : MonoBehaviour
{
    public StandardListEntry ListEntryBehaviour;
    
    /// <summary>
    /// Overwritten by each SetAircraftInfos call. Rental opens the lease configuration, and any
    /// other mode opens the purchase configuration.
    /// </summary>
    public AircraftListModeData.OwnMode OwnMode;
    /// <summary>
    /// Only read by SetAircraftSeats: passenger aircraft show their cargo tonnage only in Vertical
    /// mode.
    /// </summary>
    public ListData.DisplayMode         DisplayMode;

    public UISpriteStyleData lockedStyle;
    public UISpriteStyleData inactiveStyle;

    [Header("Common")]
    public UISprite BackgroundSprite;
    public UISprite LockedFadeFrameSprite;
    public UISprite ButtonSprite;
    public UILabel  AircraftNameLabel;
	public UILabel  PriceLabel;
    public UILabel  AircraftCategoryLabel;
	public UILabel  AircraftSeatsLabel;
	public UILabel  AircraftFlightDurationLabel;
	public UILabel  AircraftRangeLabel;
	public UILabel  AircraftCargoLabel;
    public UILabel  UnavailableLabel;
    public LoadWithoutClippingHelper loadWithoutClippingHelper;

    public UIButton PurchaseButton;
    
    [Header("Detailed")]
    public UITexture AircraftViewTexture;
    public UILabel   ClassicLabel;
    public UILabel   AircraftConsumptionLabel;
    public UILabel   AircraftUseLabel;
    public GameObject DetailCargoObject;
    public GameObject DetailSeatsObject;
    
    [Header("Leasing")]
    public UILabel  AircraftLeaseLabel;
    
    /// <summary>
    /// Read when a button is clicked, by GoToRD and OpenAircraftConfiguration, so both need
    /// SetAircraftInfos to have run first.
    /// </summary>
    private APIJSON.AIRCRAFTS.Aircraft _save;
    private int                        _hubId;

    private const int MAX_NAME_LENGTH = 20;

    private float _maxDiscount;

    public void SetAircraftInfos(APIJSON.AIRCRAFTS.Aircraft aircraft, int distance, int category, int hubId, AircraftListModeData.OwnMode ownMode, float maxDiscount)
    {           
        // Save infos
        _maxDiscount = maxDiscount;
        
                
        SaveAircraft(aircraft);
        SetName(aircraft);
        SetOwnMode(ownMode);
        SetClassic(aircraft.isClassic);
        SetAvailable(aircraft.unlocked, aircraft.isAlsoAvailableForRent, ownMode);
        SetFlightDuration(aircraft, distance, category);
        SetAircraftCategory(aircraft.category);
        SetAircraftSeats(aircraft.seatsNbr, aircraft.payload);
        SetAircraftRange(aircraft.range);
        SetAircraftConsumption(aircraft.consumption);
        SetAircraftUse(aircraft.modelWearSpeed);
        _hubId = hubId;
        
        APIJSON.AIRCRAFTS.Price price = new APIJSON.AIRCRAFTS.Price();
        
        // Purchase uses the server price as it is. Rental builds a new Price whose final is the
        // guarantee plus one week's rent: a 50000 guarantee and 8000 rent per week show 58000.
        if (ownMode == AircraftListModeData.OwnMode.Purchase)
        {
            price = aircraft.price;
        }
        else
        {
            int guaranteePrice = aircraft.aircraftRetailerOffer.guaranteePrice + aircraft.aircraftRetailerOffer.rentPerWeek;
            price.final        = guaranteePrice;
        }
        
        
        SetPrice(price, aircraft.unlocked, aircraft.isAlsoAvailableForRent, ownMode, aircraft.hasLicence);
        
        // Null in layouts without the detailed view, so the image is only loaded where it can be
        // shown.
        if (AircraftViewTexture != null)
        {
            SetAircraftTexture(aircraft);
        }
        
        if (AircraftLeaseLabel != null)
        {
            SetLeasePrice(aircraft.aircraftRetailerOffer.rentPerWeek, aircraft.isAlsoAvailableForRent);
        }
    }

    private void SaveAircraft(APIJSON.AIRCRAFTS.Aircraft aircraft)
    {
        _save = aircraft;
    }

    private void SetOwnMode(AircraftListModeData.OwnMode ownMode)
    {
        OwnMode = ownMode;
    }

    public void OpenAircraftConfiguration()
    {
        var hash = new Hashtable();
        hash.Add("aircraft", _save);
        hash.Add("ownMode", OwnMode);
        hash.Add("hubId", _hubId);
        
        // Passed through unchanged to the configuration popup under "maxDiscount".
        hash.Add("maxDiscount", _maxDiscount);

        if (OwnMode == AircraftListModeData.OwnMode.Rental)
        {
            PopupOpener.HashOpenAircraftLeaseConfiguration(hash, false, false, true);
        }
        else
        {
            PopupOpener.HashOpenAircraftPurchaseConfiguration(hash, false, false, true);
        }
    }

    private void SetLeasePrice(int rentPerWeek, bool isAlsoAvailableForRent)
    {
        AircraftLeaseLabel.text = AMTools.FormatNumberWithSeparator(rentPerWeek) + ":dollars: " + I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAircraftPurchaseModelChoice/Rent");
    }

    /// <summary>
    /// Handles three cases. An aircraft locked for purchase gets the fade frame and the locked
    /// style; its click handlers are cleared and replaced by GoToRD, so tapping opens research
    /// instead of configuration. An aircraft not rentable in rental mode loses its button collider,
    /// so it cannot be pressed, and gets the inactive style. Any other row is registered as the
    /// guided tour's next-step button when a tour screen is active.
    /// </summary>
    private void SetAvailable(bool unlocked, bool availableForRent, AircraftListModeData.OwnMode ownMode)
    {
        if (!unlocked && ownMode == AircraftListModeData.OwnMode.Purchase)
        {
            LockedFadeFrameSprite.gameObject.SetActive(true);
            if (AircraftLeaseLabel)
            {
                AircraftLeaseLabel.gameObject.SetActive(false);
            }
                        
            // The style applier is preferred; without one, only the two gradient colours are
            // copied from the style.
            UISpriteStyleApplier styler = ButtonSprite.gameObject.GetComponent<UISpriteStyleApplier>();
            if (styler != null)
            {
                styler.SetStyle(lockedStyle);
            }
            else
            {
                ButtonSprite.gradientTop = lockedStyle.gradTop;
                ButtonSprite.gradientBottom = lockedStyle.gradBottom;
            }
            PurchaseButton.onClick.Clear();
            PurchaseButton.onClick.Add(new EventDelegate(GoToRD));
            
            GuidedTourScreen screen = GuidedTourManager.Instance.CurrentGuidedTourScreen;
            
            // Once a tour screen exists, CurrentGuidedTour is dereferenced, so it must be set too.
            // The locked button becomes a tour exit button except during the named objective.
            if (screen && !GuidedTourManager.Instance.CurrentGuidedTour.ObjectiveId.Equals("tuto_3.0_followTheGuide1_aircraftDetail"))
            {
                screen.AddExitButton(PurchaseButton);
            }
        }
        else if (!availableForRent && ownMode == AircraftListModeData.OwnMode.Rental)
        {
            LockedFadeFrameSprite.gameObject.SetActive(true);
            if (AircraftLeaseLabel)
            {
                AircraftLeaseLabel.gameObject.SetActive(false);
            }
                
            ButtonSprite.GetComponent<BoxCollider>().enabled = false;
            
            UISpriteStyleApplier styler = ButtonSprite.gameObject.GetComponent<UISpriteStyleApplier>();
            if (styler != null)
            {
                styler.SetStyle(inactiveStyle);
            }
            else
            {
                ButtonSprite.gradientTop = inactiveStyle.gradTop;
                ButtonSprite.gradientBottom = inactiveStyle.gradBottom;
            }
        }
        else
        {
            GuidedTourScreen screen = GuidedTourManager.Instance.CurrentGuidedTourScreen;
            if (screen)
            {
                screen.AddNextStepButton(PurchaseButton);
            }
        }
    }

    private void GoToRD()
    {
        Hashtable hash = new Hashtable();
        hash.Add("researchCode", _save.researchIds.researchCode);
        
        PopupOpener.HashOpenResearchCenter(hash);
    }

    public void SetFlightDuration(APIJSON.AIRCRAFTS.Aircraft aircraft, int distance, int category)
    {
        if (distance == 0)
        {
            AircraftFlightDurationLabel.text = "? (" + aircraft.speed + "km/h" + ")";
        }
        else
        {
            // Seconds for a round trip: one-way time is distance/speed hours rounded to seconds,
            // 1200 s is added before and after it, the sum is doubled, and 2400 s is added. Then
            // the result is rounded up to a whole 900 s. For 810 km at 800 km/h, the one-way time
            // is 3645 s, and (1200+3645+1200)*2+2400 = 14490 s, which rounds up to 15300 s, shown
            // as "04h15".
            float flightDuration = (1200 + Mathf.Round(((float) distance / (aircraft.speed)) * 3600) + 1200) * 2 + 2400;

            if (flightDuration % 900 != 0)
            {
                float round = 900 - flightDuration % 900;
                flightDuration = flightDuration + round;
            }

            TimeSpan timeSpan = TimeSpan.FromSeconds(flightDuration);
  
            // Hours come from TotalHours, so durations past a day show, for example, "27h15"
            // instead of wrapping.
            AircraftFlightDurationLabel.text = string.Format ("{0:00}h{1:00}", Mathf.FloorToInt((float) timeSpan.TotalHours), timeSpan.Minutes) + " (" + aircraft.speed + "km/h" + ")";
        }       
    }

    private void SetClassic(bool isClassic)
    {
        // Only ever turns the label on, and only in layouts that have it.
        if (isClassic && ClassicLabel != null)
            ClassicLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// A locked purchase or a non-rentable rental shows the matching text instead of a price.
    /// Otherwise the dollar price is shown, with AMC appended unless it is 0 or a licence is held.
    /// For example, final 120000 and 40 AMC without a licence gives the formatted 120000 ":dollars:
    /// + 40:amc:", and with a licence the dollars alone.
    /// </summary>
    private void SetPrice(APIJSON.AIRCRAFTS.Price price, bool unlocked, bool isAlsoAvailableForRent, AircraftListModeData.OwnMode ownMode, bool hasLicense)
    {
        if (!unlocked && ownMode == AircraftListModeData.OwnMode.Purchase)
        {
            PriceLabel.gameObject.SetActive(false);
            UnavailableLabel.gameObject.SetActive(true);
            UnavailableLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/PopupAircraftPurchaseModelChoice/LockText");
            return;
        }

        if (!isAlsoAvailableForRent && ownMode == AircraftListModeData.OwnMode.Rental)
        {
            PriceLabel.gameObject.SetActive(false);
            UnavailableLabel.gameObject.SetActive(true);
            UnavailableLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAircraftPurchaseModelChoice/UnavailableForRent");
            return;
        }
        
        UnavailableLabel.gameObject.SetActive(false);
        PriceLabel.gameObject.SetActive(true);
        PriceLabel.text    = AMTools.FormatNumberWithSeparator(price.final) + ":dollars:" + ((price.amcoins == 0 | hasLicense) ? "" :  " + " + price.amcoins + ":amc:");
    }

    private void SetAircraftUse(float modelWearSpeed)
    {
        AircraftUseLabel.text = modelWearSpeed + " %/100h";
    }

    private void SetAircraftConsumption(double consumption)
    {
        AircraftConsumptionLabel.text = consumption + " L/pax/100km";
    }

    private void SetAircraftRange(int range)
    {
        AircraftRangeLabel.text = AMTools.FormatNumberWithSeparator(range) + " km";
    }

    private void SetAircraftSeats(int seatsNbr, double cargo)
    {
        // Zero seats is treated as a cargo-only aircraft: the tonnage replaces the seat count. The
        // detailed seat and cargo blocks are only swapped when DetailCargoObject is assigned, and
        // DetailSeatsObject is then dereferenced as well.
        if (seatsNbr == 0)
        {
            if (DetailCargoObject != null)
            {
                DetailSeatsObject.gameObject.SetActive(false);
                DetailCargoObject.gameObject.SetActive(true);
            }
            AircraftSeatsLabel.gameObject.SetActive(false);
            AircraftCargoLabel.gameObject.SetActive(true);
            AircraftCargoLabel.text = cargo + " t";
        }
        else
        {
            AircraftSeatsLabel.text = seatsNbr.ToString();
            if (cargo != 0 && DisplayMode == ListData.DisplayMode.Vertical)
            {
                AircraftCargoLabel.gameObject.SetActive(true);
                AircraftCargoLabel.text = cargo + " t";
            }
        }
    }

    private void SetName(APIJSON.AIRCRAFTS.Aircraft aircraft)
    {
        // Manufacturer and model are joined before shortening, so the 20-character limit applies
        // to the combined text.
        AircraftNameLabel.text = ModelUtils.ShortenAircraftNameIfNeeded(aircraft.manufacturer.name + " " + aircraft.name, MAX_NAME_LENGTH);
    }

    private void SetAircraftTexture(APIJSON.AIRCRAFTS.Aircraft aircraft)
    {
        WebTextureHelper textureHelper = WebTextureHelper.Instantiate(aircraft.image.GetDefaultResolution(), AircraftViewTexture);
        textureHelper.Load();
    }
    
    private void SetAircraftCategory(int category)
    {
        AircraftCategoryLabel.text = category.ToString();
    }
    
    public void EndLoading()
    {
        loadWithoutClippingHelper.ShowWidgets();
    }
}
