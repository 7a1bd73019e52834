/*
 * Fills one row of an aircraft list from a SimpleAircraftProfile: name, category, hub and flag,
 * wear with a colour band, revenue, seat and cargo layout, utilization, range, an optional picture
 * and, for leased aircraft, remaining lease time and a quick-extend toggle.
 * SetAircraftProfileInfos is the entry point, and it stores the profile that the detail button,
 * the extend request and the texture reload read later. The quick extend flow subscribes to two
 * API events, sends a request using a precomputed list of day steps indexed by
 * _indexQuickRentalSteps, and on reply unsubscribes, stores the new end date and redraws the
 * rental part. OnDestroy drops those subscriptions if the entry is destroyed while a request is
 * pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.AIRCRAFTS;
using Helper;
using UnityEngine;

public class AircraftsListEntry : MonoBehaviour
{
    /// <summary>
    /// Character limit passed to ModelUtils.ShortenAircraftNameIfNeeded for each name part in
    /// SetName.
    /// </summary>
    private const int MAX_NAME_LENGTH = 20;

    private APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile _profile;
    /// <summary>
    /// Index into _rentalDurationSteps for the next quick extend. It starts at 1, so the first
    /// request uses the second step, and it moves forward by 2 after each successful extend.
    /// </summary>
    private int _indexQuickRentalSteps = 1;

    public AircraftListModeData.OwnMode OwnMode;

    /// <summary>
    /// Chooses between a one-line and a two-line name in SetName, and whether seat and cargo
    /// visibility is toggled on the label's parent or on the label itself.
    /// </summary>
    public ListData.DisplayMode DisplayMode;

    /// <summary>
    /// When set and Table is assigned, the table is repositioned after all fields are filled, so
    /// hidden seat or cargo blocks leave no gap.
    /// </summary>
    [Header("Common")] public bool UseTable;
    public UITable Table;

    public UILabel AircraftNameLabel;
    public UILabel AircraftCategoryLabel;
    public UILabel AircraftHubLabel;
    public UITexture AircraftHubFlagUITexture;
    public UILabel AircraftWearLabel;
    public UISprite AircraftWearUiSprite;
    public UILabel AircraftSeatConfigLabel;
    public UILabel AircraftCargoConfigLabel;
    public UILabel AircraftBenefitsLabel;
    public UIButton DetailButton;
    
    /// <summary>
    /// Revealed by EndLoading, which the list menu calls for each entry once its grid has
    /// repositioned.
    /// </summary>
    public LoadWithoutClippingHelper loadWithoutClippingHelper;

    [Header("Horizontal")] public UITexture AircraftViewTexture;

    [Header("Vertical")] public UIGauge utilizationGauge;
    public UILabel rangeLabel;

    [Header("Leasing")] public UILabel AircraftContractRemainingTimeLabel;
    public UIButton AircraftRentQuickExtendButton;
    public UIElementToggler QuickExtendRentToggler;
    /// <summary>
    /// Lease durations in days, built by SetQuickExtendButton in steps of 7 up to the model
    /// maximum.
    /// </summary>
    private readonly List<int> _rentalDurationSteps = new List<int>();

    public void SetAircraftProfileInfos(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile profile, DateTime serverDateTime)
    {
        // Stored first because SetAircraftTexture, OpenAircraftDetail and the extend request all
        // read _profile rather than the parameter.
        _profile = profile;

        SetName(_profile);
        SetAircraftCategory(_profile.model.category);
        SetAircraftHub(_profile.hub.airport.iata, _profile.hub.airport.country.flagPath);
        SetWearInfo(_profile.wear);
        SetAircraftBenefits(_profile.benefits);
        SetAircraftSeats(_profile.ecoSeats, _profile.busSeats, _profile.firstSeats, _profile.payload);
        SetAircraftUse(_profile.utilization);
        SetRange(_profile.model.range);

        // Prefabs without a picture slot leave AircraftViewTexture null, so no download is started
        // for them.
        if (AircraftViewTexture != null)
        {
            SetAircraftTexture(_profile);
        }

        // Leasing labels are only written for rentals; for owned aircraft they keep their prefab
        // state.
        if (profile.isRental)
        {
            SetRental(_profile, serverDateTime);
        }

        SetButtons();

        if (UseTable && Table != null)
        {
            Table.Reposition();
        }
    }

    /// <summary>
    /// Ignores skinsResult and reloads the picture from the stored profile's skin.
    /// </summary>
    private void SetNewTexture(APIJSON.BFA_SKINS.SkinsListResult skinsResult)
    {
        SetAircraftTexture(_profile);
    }

    private void SetRange(int range)
    {
        if (rangeLabel != null)
        {
            // Thousands-separated range followed by the localized short distance unit.
            rangeLabel.text = AMTools.FormatNumberWithSeparator(range) +
                              I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Distance/Short");
        }
    }

    private void SetAircraftUse(int utilization)
    {
        if (utilizationGauge != null)
        {
            AMTools.UpdateAircraftUtilizationInformation(utilizationGauge, utilization);
        }
    }

    private void SetButtons()
    {
        // The handler is added only when onClick is empty, so filling the same entry again does
        // not stack calls. OpenAircraftDetail reads _profile when clicked, so it always uses the
        // latest profile.
        if (DetailButton.onClick.Count == 0)
        {
            EventDelegate.Add(DetailButton.onClick, OpenAircraftDetail);
        }
    }

    private void SetAircraftTexture(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile profile)
    {
        // Without a skin no download happens and the texture keeps what it showed.
        if (profile.skin != null)
        {
            WebTextureHelper.Instantiate(profile.skin.picturePath.GetDefaultResolution(), AircraftViewTexture).Load();
        }
    }

    private void SetAircraftSeats(int ecoSeats, int busSeats, int firstSeats, double payload)
    {
        // Total seats across all three classes; for 150/20/8 the label reads "178(150/20/8)". A
        // total of zero hides the seat block.
        int nbSeats = ecoSeats + busSeats + firstSeats;
        // Horizontal rows hide the label's parent object, while vertical rows hide only the label.
        Transform parent = (DisplayMode == ListData.DisplayMode.Horizontal)
            ? AircraftSeatConfigLabel.transform.parent
            : AircraftSeatConfigLabel.transform;
        if (nbSeats != 0)
        {
            parent.gameObject.SetActive(true);
            string seatsString = nbSeats + "(";
            seatsString += ecoSeats + "/";
            seatsString += busSeats + "/";
            seatsString += firstSeats + ")";
            AircraftSeatConfigLabel.text = seatsString;
        }
        else
        {
            parent.gameObject.SetActive(false);
        }

        parent = (DisplayMode == ListData.DisplayMode.Horizontal)
            ? AircraftCargoConfigLabel.transform.parent
            : AircraftCargoConfigLabel.transform;
        // Zero or negative payload hides the cargo block. Format "0" rounds to a whole number, so
        // 12.6 shows as "13" followed by the unit term.
        if (payload > 0)
        {
            parent.gameObject.SetActive(true);
            AircraftCargoConfigLabel.text = payload.ToString("0") +
                                            I2.Loc.LocalizationManager.GetTermTranslation(
                                                "BaseTranslation/Seats/PayloadUnit");
        }
        else
        {
            parent.gameObject.SetActive(false);
        }
    }

    private void SetAircraftBenefits(double benefits)
    {
        string benefitString = AMTools.AddCurrencyAndFormat(benefits, ":dollars:", true, true);
        AircraftBenefitsLabel.text = benefitString;
    }

    private void SetAircraftCategory(int category)
    {
        AircraftCategoryLabel.text = category.ToString();
    }

    private void SetAircraftHub(string hubName, string flagPath)
    {
        AircraftHubLabel.text = hubName;
        // The hub code is set right away; the flag texture is loaded from flagPath through
        // WebTextureHelper.
        WebTextureHelper.Instantiate(flagPath, AircraftHubFlagUITexture).Load();
    }

    private void SetName(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile profile)
    {
        // Horizontal rows join model and aircraft name with " - " and shorten the whole string.
        // Vertical rows shorten each part separately and put them on two lines, so each line gets
        // the full limit.
        if (DisplayMode == ListData.DisplayMode.Horizontal)
        {
            AircraftNameLabel.text =
                ModelUtils.ShortenAircraftNameIfNeeded(profile.model.name + " - " + profile.name, MAX_NAME_LENGTH);
        }
        else
        {
            AircraftNameLabel.text = ModelUtils.ShortenAircraftNameIfNeeded(profile.model.name, MAX_NAME_LENGTH) +
                                     Environment.NewLine +
                                     ModelUtils.ShortenAircraftNameIfNeeded(profile.name, MAX_NAME_LENGTH);
        }
    }

    private void SetWearInfo(float percentage)
    {
        // Two decimals, so 12.345 becomes "12.35". French places a space before the percent sign.
        string content = percentage.ToString("0.00");
        if (I2.Loc.LocalizationManager.CurrentLanguage ==
            LanguageEnum.ToString(LanguageEnum.Language.French))
        {
            content += " %";
        }
        else
        {
            content += "%";
        }

        AircraftWearLabel.text = content;

        // Bands are [0,10) Low, [10,40) Medium and [40,80) High. Everything else falls to Ultra,
        // including 80 and above, negative values and NaN, since every comparison with NaN is
        // false.
        if (percentage >= 0 && percentage < 10)
        {
            AircraftWearUiSprite.color =
                MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Low);
        }
        else if (percentage >= 10 && percentage < 40)
        {
            AircraftWearUiSprite.color =
                MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Medium);
        }
        else if (percentage >= 40 && percentage < 80)
        {
            AircraftWearUiSprite.color =
                MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.High);
        }
        else
        {
            AircraftWearUiSprite.color =
                MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Ultra);
        }
    }

    private void SetRental(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile profile, DateTime serverDateTime)
    {
        // Measured from midnight of the server day, so the server's time of day is ignored. For an
        // end at day 5 12:00 and a server time of day 3 18:00, the span is 2 days 12 hours.
        TimeSpan remainingRentalTime = profile.rentEndDate - serverDateTime.Date;
        if (!profile.infiniteRent)
        {
            var remainingTime = new System.Text.StringBuilder();
            ProcessRentalRemainingString(remainingRentalTime, remainingTime);

            AircraftContractRemainingTimeLabel.text =
                I2.Loc.LocalizationManager
                    .GetTranslation("Popup/PopupListeAvions/Entry/Rent/RemainingTime")
                    .Replace("#DAY_COUNT#", remainingTime.ToString());
        }
        else
        {
            AircraftContractRemainingTimeLabel.text =
                I2.Loc.LocalizationManager.GetTermTranslation(
                    "Popup/PopupListeAvions/Entry/Rent/InfiniteRemainingTime");
        }

        // Called on every redraw, including after a successful extend.
        SetQuickExtendButton(profile, serverDateTime);
    }

    /// <summary>
    /// One day or more shows whole days and hours; less than a day shows hours and minutes. A span
    /// of 2.5 days gives "2" + day term + " 12" + hour term, and 6 hours gives "6h 0m" in localized
    /// short units.
    /// </summary>
    private void ProcessRentalRemainingString(TimeSpan remainingRentalTime, System.Text.StringBuilder remainingTimeString)
    {
        if (remainingRentalTime.TotalDays >= 1)
        {
            remainingTimeString.Append(Mathf.FloorToInt((float) remainingRentalTime.TotalDays) +
                                       I2.Loc.LocalizationManager.GetTermTranslation("Duration/Day/Short"));
            remainingTimeString.Append(" ");
        }

        remainingTimeString.Append(Mathf.FloorToInt((float) remainingRentalTime.Hours) +
                                   I2.Loc.LocalizationManager.GetTermTranslation("Duration/Hour/Short"));

        if (remainingRentalTime.TotalDays < 1)
        {
            remainingTimeString.Append(" ");
            remainingTimeString.Append(Mathf.FloorToInt((float) remainingRentalTime.Minutes) +
                                       I2.Loc.LocalizationManager.GetTermTranslation("Duration/Minute/Short"));
        }
    }

    private void SetQuickExtendButton(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile profile, DateTime serverDateTime)
    {
        // TimeSpan.Days truncates, so 2.5 days counts as 2.
        int nRentalDaysRemaining = TotalNormalizedRentalDaysRemaining(profile.rentEndDate, serverDateTime);
        // Requires at least 14 days of room under the model maximum and a finite lease. That room
        // yields at least two steps, so index 1 exists. With 10 days left and a maximum of 60, the
        // steps are 17, 24, 31, 38, 45, 52, 59 and 60, and the first extend sends 24.
        if (profile.model.maxDurationRental - nRentalDaysRemaining >= 14 && !profile.infiniteRent)
        {
            int tempStep = nRentalDaysRemaining;
            while (tempStep < profile.model.maxDurationRental)
            {
                tempStep = Mathf.Min(tempStep + 7, profile.model.maxDurationRental);
                _rentalDurationSteps.Add(tempStep);
            }

            QuickExtendRentToggler.Enable(true);
        }
        else
        {
            QuickExtendRentToggler.Enable(false);
        }
    }

    private int TotalNormalizedRentalDaysRemaining(DateTime rentalEndDate, DateTime serverDatetime)
    {
        // Drops the time of day, matching serverDateTime.Date in SetRental.
        var normalizedServerDatetime = new DateTime(serverDatetime.Year, serverDatetime.Month, serverDatetime.Day);
        return (rentalEndDate - normalizedServerDatetime).Days;
    }

    public void QuickExtendRent()
    {
        // Subscribed before the request is sent. CleanRequests removes both handlers when the
        // reply arrives or the entry is destroyed.
        AM.API.Aircrafts.OnLeasingExtended += OnRentalQuicklyExtended;
        AM.API.User.OnBadConnection += OnBadConnection;

        StartQuickExtendRentRequest();
    }

    private void StartQuickExtendRentRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // Sends the aircraft id as a string, the day step at the current index, a fixed true flag
        // and the aircraft name.
        AM.API.Aircrafts.ExtendLeasing((_profile.id).ToString(), _rentalDurationSteps[_indexQuickRentalSteps], true, _profile.name);
    }

    private void OnRentalQuicklyExtended(ExtendRental extendrental)
    {
        // Unsubscribes before branching, so both the error and the success path leave no handlers
        // attached.
        CleanRequests();

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);

        // Status 0 is treated as failure: the server error is shown and the rental display is left
        // unchanged.
        if (extendrental.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(extendrental);
            return;
        }

        _profile.rentEndDate = extendrental.rentalEndDate.GetDateTime();
        // Moves two steps (14 days) further for the next quick extend.
        _indexQuickRentalSteps += 2;

        // Redraws with the in-game time carried by the reply.
        SetRental(_profile, extendrental.GetInGameDateTime());
    }

    private void OnBadConnection()
    {
        // The retry reruns only the request. The handlers are still attached because nothing has
        // removed them yet.
        ErrorPopup.DisplayConnectionError(StartQuickExtendRentRequest);
    }

    private void CleanRequests()
    {
        AM.API.Aircrafts.OnLeasingExtended -= OnRentalQuicklyExtended;
        AM.API.User.OnBadConnection -= OnBadConnection;
    }

    public void OpenAircraftDetail()
    {
        Hashtable hash = new Hashtable();
        // The detail popup identifies the aircraft only by its id.
        hash.Add("id", _profile.id);

        PopupOpener.HashOpenAircraftDetails(hash, false, false, true, false);
    }

    private void OnDestroy()
    {
        CleanRequests();
    }

    public void EndLoading()
    {
        loadWithoutClippingHelper.ShowWidgets();
    }
}
