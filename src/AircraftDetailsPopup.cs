using System.Collections;
using APIJSON.AIRCRAFTS;

// "Aircraft Details" (the fleet list's detail button, the lines', incidents' and maintenance screens' aircraft, hash "id"
// or "intid"): asks the server for the aircraft and shows it in its AircraftDetail panel.
public class AircraftDetailsPopup : AMPopupStandard
{
    public AircraftDetail aircraftDetail;

    private int _aircraftId;

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _aircraftId = (int)(hash["id"] ?? hash["intid"]);
        aircraftDetail.ParentPopup = this;   // the panel's retry actions are this popup's

        AM.API.Aircrafts.OnDetailAircraftRequestFinished += OnDetailAircraftRequestFinished;
        SetRetryAction(RequestDetail);
        RequestDetail();
    }

    private void RequestDetail()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Aircrafts.RequestDetailAircraft(_aircraftId);
    }

    private void OnDetailAircraftRequestFinished(AircraftId aircraft)
    {
        AM.API.Aircrafts.OnDetailAircraftRequestFinished -= OnDetailAircraftRequestFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        if (aircraft.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(aircraft);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        aircraftDetail.SetAircraftDetails(aircraft.profile, aircraft.GetInGameDateTime());
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Aircrafts.OnDetailAircraftRequestFinished -= OnDetailAircraftRequestFinished;
        aircraftDetail.CleanRequests();
    }
}
