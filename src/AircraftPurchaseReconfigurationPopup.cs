using System.Collections;
using APIJSON.AIRCRAFTS;
using UnityEngine;

// "Aircraft Purchase Reconfiguration" (AircraftDetail's configuration button for an owned aircraft, hash "profile"): new
// seats and name for the aircraft, sent to the server, then the aircraft's details again.
public class AircraftPurchaseReconfigurationPopup : AMPopupStandard
{
    [SerializeField] private AircraftConfigurationSeatDistributionManager _seatDistributionManager = null;
    [SerializeField] private AircraftConfigurationAircraftDetailsDisplay _detailDisplay = null;
    [SerializeField] private ConfigurationConfirmation _confirmationPopup = null;

    private AircraftProfile _profile;

    // The typed name, else the aircraft keeps its own (the display answers "default" for an empty input)
    private string AircraftName => _detailDisplay.AircraftName == "default" ? _profile.name : _detailDisplay.AircraftName;

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _profile = hash["profile"] as AircraftProfile;

        var seats = _profile.seats;
        _seatDistributionManager.Init(seats.eco, seats.GetBusiness(), seats.first, (int)_profile.payload, _profile.model.payload, _profile.model.seatsNbr);
        _detailDisplay.Init();
    }

    /// <summary>
    /// DO NOT DELETE: called by the prefab (validate button)
    /// </summary>
    public void OpenConfirmationPopup()
    {
        _confirmationPopup.SetAction1(() =>
        {
            _confirmationPopup.Close();
            PrepareReconfigRequest();
        });
        _confirmationPopup.SetAction2(_confirmationPopup.Close);

        _confirmationPopup.Open();
        _confirmationPopup.SetEmptiness(_seatDistributionManager.GetEmptiness());
    }

    private void PrepareReconfigRequest()
    {
        AM.API.Aircrafts.OnAircraftReconfig += OnAircraftReconfigured;

        SetRetryAction(StartReconfigRequest);
        StartReconfigRequest();
    }

    private void StartReconfigRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Aircrafts.ReconfigAircraft(_profile.id.ToString(), AircraftName, _seatDistributionManager.Eco.ToString(), _seatDistributionManager.Business.ToString(),
            _seatDistributionManager.First.ToString(), _seatDistributionManager.Cargo.ToString());
    }

    private void OnAircraftReconfigured(ReconfiguratedAircraft reconfiguratedAircraft)
    {
        AM.API.Aircrafts.OnAircraftReconfig -= OnAircraftReconfigured;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        if (reconfiguratedAircraft.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(reconfiguratedAircraft);
            return;
        }

        ResourcesUpdater.UpdateResources();
        AMPopupManager.ClosePopup();
        PopupOpener.HashOpenAircraftDetails(new Hashtable { { "id", _profile.id } });   // back to its details, asked again
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Aircrafts.OnAircraftReconfig -= OnAircraftReconfigured;
    }
}
