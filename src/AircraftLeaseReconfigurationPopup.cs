/*
 * Lets the player extend a leased aircraft. It shows the current seats read-only and a lease
 * period picker built from the weekly rent and the server's allowed steps. The validate button
 * opens a confirmation. Confirming checks the player's dollars, then sends the extension. On
 * success it refreshes resources, closes and reopens the aircraft's details so they are fetched
 * again.
 */
using System.Collections;
using APIJSON.AIRCRAFTS;
using UnityEngine;

using I2.Loc;

// "Aircraft Lease Reconfiguration" (AircraftDetail's rent duration button for a leased aircraft, hash "profile"): its seats,
// and a longer lease among the steps the server allows, sent to the server, then the aircraft's details again.
public class AircraftLeaseReconfigurationPopup : AMPopupStandard
{
    private const string ConfirmationTranslation = "Popup/PopupReconfigAvion/ConfirmPanel/Rental";
    private const string AutoRenewalConfirmationTranslation = "Popup/PopupReconfigAvion/ConfirmPanel/RentalUnlimited";

    [SerializeField] private AircraftConfigurationStaticDisplay _configDisplay = null;
    [SerializeField] private AircraftLeasePeriodManager _leasePeriodManager = null;
    [SerializeField] private ConfigurationConfirmation _confirmationPopup = null;

    private AircraftProfile _profile;

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _profile = hash["profile"] as AircraftProfile;

        _configDisplay.Init(_profile.seats, (int)_profile.payload, _profile.model.payload);
        // rentalSteps is the list of day counts the picker offers; its last entry also serves as
        // the auto-renewal length below.
        _leasePeriodManager.InitLeaseRenewal(_profile.rentPerWeek, _profile.rentalSteps);
    }

    /// <summary>
    /// DO NOT DELETE: called by the prefab (validate button)
    /// </summary>
    public void OpenConfirmationPopup()
    {
        _confirmationPopup.SetAction1(() =>
        {
            _confirmationPopup.Close();
            ConfirmExtension();
        });
        _confirmationPopup.SetAction2(_confirmationPopup.Close);

        _confirmationPopup.Open();
        // Emptiness is 0 because the seats are not edited in this popup.
        _confirmationPopup.SetEmptiness(0);

        // With auto-renewal the text shows the last allowed step. For steps {7, 14, 30}, "#DAYS"
        // becomes 30; otherwise it is the picked day count.
        int days = _leasePeriodManager.IsAutoRenewal ? _profile.rentalSteps[_profile.rentalSteps.Length - 1] : _leasePeriodManager.NSelectedDays;
        _confirmationPopup.SetContent(LocalizationManager.GetTermTranslation(_leasePeriodManager.IsAutoRenewal ? AutoRenewalConfirmationTranslation : ConfirmationTranslation)
            .Replace("#DAYS", days.ToString()));
    }

    private void ConfirmExtension()
    {
        double price = _leasePeriodManager.GetTotalCost();

        // The request is not sent when funds are short. The missing amount is cast to long and
        // truncated: 1,500,000.7 needed with 1,000,000 held opens the overlay for 500000.
        if (ResourcesUpdater.dollars < price)
        {
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.Dollars, (long)(price - ResourcesUpdater.dollars));
            return;
        }

        // Subscribes only once the funds check passes, so a refused purchase leaves no listener.
        AM.API.Aircrafts.OnLeasingExtended += OnLeasingExtended;

        SetRetryAction(StartExtendRequest);
        StartExtendRequest();
    }

    private void StartExtendRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Aircrafts.ExtendLeasing(_profile.id.ToString(), _leasePeriodManager.NSelectedDays, false);
    }

    private void OnLeasingExtended(ExtendRental extendRental)
    {
        // Unsubscribes first so one answer is handled once. On an error status the popup stays
        // open.
        AM.API.Aircrafts.OnLeasingExtended -= OnLeasingExtended;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        if (extendRental.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(extendRental);
            return;
        }

        ResourcesUpdater.UpdateResources();
        AMPopupManager.ClosePopup();
        PopupOpener.HashOpenAircraftDetails(new Hashtable { { "id", _profile.id } });   // back to its details, asked again
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Aircrafts.OnLeasingExtended -= OnLeasingExtended;
    }
}
