/*
 * Popup for leasing one aircraft from a retailer offer. InitWithParams reads "hubId" and
 * "aircraft" from the hashtable, then fills a static configuration display and the lease period
 * manager with first-lease terms. OpenConfirmationPopup builds a localized message; accepting it
 * closes the micro popup and runs ConfimationRent. That method checks dollars and hub category
 * before PrepareRentRequest subscribes to the API result and sends the request, registering it as
 * the retry action. OnRentingAircraftFinished unsubscribes and then either closes all popups and
 * opens the delivery overlay or shows the server error.
 */
using System.Collections;
using System;
using UnityEngine;

using AircraftModel = APIJSON.AIRCRAFTS.Aircraft;

using I2.Loc;

public class AircraftLeaseConfigurationPopup : AMPopupStandard
{
    private const string ConfirmationPopupTitleTranslation = "MenuRoot/HomePage/Transition/Avion/LocationAvion";
    private const string AutoRenewalConfirmationTranslation = "Popup/PopupAircraftReconfiguration/BuyPanel/ActionUnlimited";
    private const string ConfirmationTranslation = "Popup/PopupAircraftReconfiguration/BuyPanel/Action";

    [Header("Top Panel")]
    [SerializeField] private AircraftConfigurationStaticDisplay _configDisplay = null;

    [Header("Bottom Panel")]
    [SerializeField] private AircraftLeasePeriodManager _leasePeriodManager = null;
    [SerializeField] private AircraftConfigurationAircraftDetailsDisplay _detailDisplay = null;

    [Header("MicroPopup")]
    [SerializeField] private ConfigurationConfirmation _confirmationPopup = null;

    private APIJSON.BFA_HUBS.Hub Hub => _detailDisplay.SelectedHub;
    private int _hubId;
    
    private AircraftModel _aircraft;
    

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        // The unboxing cast throws if "hubId" is missing or not a boxed int. The as-cast leaves
        // _aircraft null if "aircraft" has another type.
        _hubId = (int)hash["hubId"];
        _aircraft = hash["aircraft"] as AircraftModel;

        InitPanels();
    }

    private void InitPanels()
    {
        InitTopPanel();
        InitBottomPanel();
    }

    private void InitTopPanel()
    {
        _configDisplay.Init(_aircraft.aircraftRetailerOffer.seats, _aircraft.aircraftRetailerOffer.payload, _aircraft.payload);
    }

    private void InitBottomPanel()
    {
        var offer = _aircraft.aircraftRetailerOffer;

        _leasePeriodManager.InitFirstLease(offer.rentPerWeek, offer.contractDurationMax, offer.guaranteePrice);
        _detailDisplay.Init(_hubId, "default");
    }

    public void OpenConfirmationPopup()
    {
        _confirmationPopup.SetAction1(() =>
        {
            _confirmationPopup.Close();
            ConfimationRent();
        });

        _confirmationPopup.SetAction2(_confirmationPopup.Close);

        _confirmationPopup.Open(ConfirmationPopupTitleTranslation);
        // Emptiness is set to 0 for this popup whatever the seat layout.
        _confirmationPopup.SetEmptiness(0);

        // For example, manufacturer "abc", name "X1" and isClassic give "ABC / X1 (CLASSIC)".
        var aircraftName = _aircraft.manufacturer.name.ToUpper() + " / " + _aircraft.name + (_aircraft.isClassic ? " (CLASSIC)" : "");

        // Auto-renewal quotes the offer's maximum contract weeks. Otherwise the selected weeks are
        // quoted, a double that can print with a fraction.
        if(_leasePeriodManager.IsAutoRenewal)
        {
            var contentPopup = LocalizationManager.GetTermTranslation(AutoRenewalConfirmationTranslation)
                                .Replace("#WEEKNBR", _aircraft.aircraftRetailerOffer.contractDurationMax.ToString())
                                .Replace("#AIRCRAFTNBR", "1")
                                .Replace("#TITLE", aircraftName);

            _confirmationPopup.SetContent(contentPopup);
        }
        else
        {
            var contentPopup = LocalizationManager.GetTermTranslation(ConfirmationTranslation)
                                .Replace("#WEEKNBR", _leasePeriodManager.NSelectedWeek.ToString())
                                .Replace("#AIRCRAFTNBR", "1")
                                .Replace("#TITLE", aircraftName);

            _confirmationPopup.SetContent(contentPopup);
        }
    }

    private void ConfimationRent()
    {
        // Only one week's rent plus the deposit is checked against the balance, not the full lease
        // cost.
        double price = _leasePeriodManager.GetImmediateRentCost();

        if (price > 0 && ResourcesUpdater.dollars < price)
        {
            // The shortfall is truncated to a whole number of dollars.
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.Dollars, (long)(price - ResourcesUpdater.dollars));
            return;
        }

        // A hub whose airport category is below the aircraft's shows a warning; PrepareRentRequest
        // runs only through its continuation.
        if(Hub.airport.category < _aircraft.category)
            AircraftConfigurationConstants.Utils.OpenHubIncompatibleWarningPopup(PrepareRentRequest);
        else
            PrepareRentRequest();
    }

    private void PrepareRentRequest()
    {
        // DoNotClose stays set until the finish handler clears it.
        AndroidExit.DoNotClose = true;
        // The handler is subscribed before the request is sent, and it unsubscribes itself on the
        // first result it receives.
        AM.API.Aircrafts.OnRentAircraftRequestFinished += OnRentingAircraftFinished;

        StartRentRequest();
        SetRetryAction(StartRentRequest);
    }

    private void StartRentRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // The week count is cast to int; first-lease days are multiples of 7, so the cast is exact
        // there.
        AM.API.Aircrafts.RequestRentAircraft(_aircraft.aircraftRetailerOffer.aircraftRetailerOfferId, _detailDisplay.AircraftName, (int)_leasePeriodManager.NSelectedWeek, Hub.id);
    }

    private void OnRentingAircraftFinished(APIJSON.AIRCRAFTS.RentedAircraft rentedAircraft)
    {
        AM.API.Aircrafts.OnRentAircraftRequestFinished -= OnRentingAircraftFinished;
        AndroidExit.DoNotClose = false;

        // A nonzero status is handled as success; zero is routed to the server error popup.
        if (rentedAircraft.status != 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            AMPopupManager.CloseAllPopup(true);
            ResourcesUpdater.UpdateResources();

            var time = rentedAircraft.GetIrlDateTime();
            // The server's event node and its time are stored globally for the event system.
            API_AM_Info.lastEventNode = rentedAircraft.events;
            API_AM_Info.lastEventServerDate = time;

            HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay(_aircraft.name);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(rentedAircraft);
            ErrorPopup.Instance.AddCloseAction(_confirmationPopup.Close);
        }
    }
}
