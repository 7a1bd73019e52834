/*
 * Shows the live status of one aircraft's current flight in a details panel and keeps it moving
 * between server responses. Init asks the API for the current flight, and OnMoreFlightInfoFinished
 * parses the leg's dates, fills the airport and date labels and starts two self-restarting
 * coroutines. A per-second routine advances a local in-game clock and refreshes position, altitude
 * and speed, while a slower routine refreshes the progress bar, the distance labels and the status
 * text. All of these read the shared actualTime, startDate, endDate and tempInfo fields, so Init
 * must run before anything else, and the response must arrive before either coroutine starts.
 */
using UnityEngine;
using System.Collections;
using APIJSON;
using System;
using I2.Loc;

/// <summary>
/// Panel component driven by a FlightHandler passed to Init, whose fracComplete and startPercentage
/// it also writes back.
/// </summary>
public class DetailsAircraftFlight : MonoBehaviour {
    /// <summary>
    /// Ground is chosen whenever fracComplete is exactly 0 or 1, and Air for any other value; the
    /// per-second routine only refreshes coordinates in Air.
    /// </summary>
    public enum State
    {
        Ground,
        Air
    }

    /// <summary>
    /// In-game seconds added to actualTime per tick; the real wait is this value divided by the
    /// user's multiplier, so a multiplier of 4 gives 0.25 s.
    /// </summary>
    private int secondsBetweenSecondsUpdate = 1;
    /// <summary>
    /// True makes the next UpdateSecondsRoutine run skip its wait, so values appear at once after
    /// Init resets it.
    /// </summary>
    private bool firstRunSeconds = true;
    /// <summary>
    /// Base real-time wait for the distance refresh, used only while the multiplier is 1 or less.
    /// </summary>
    private int secondsBetweenMinuteUpdate = 20;
    private bool firstRunMinute = true;
    /// <summary>
    /// Name of the texture being waited for, used to ignore cache events for other images.
    /// </summary>
    private string planeImageName = string.Empty;
    [SerializeField]
    GameObject prefabLoading = null;
    /// <summary>
    /// Spawned in Init only when none exists, and destroyed through its parent once the response
    /// arrives.
    /// </summary>
    private LoadingIndicator indicator;
    private GameObject loadingContainer;
    private FlightHandler flightHandler;
    /// <summary>
    /// startDate and endDate bound the displayed leg: boarding to end of landing of either the
    /// first or the second leg.
    /// </summary>
    private DateTime startDate;
    private DateTime endDate;
    private GameObject _texture;
    private GameObject middle;
    private GameObject bottom;
    private UILabel latitudeLabel;
    private UILabel longitudeLabel;
    private UILabel altitudeMLabel;
    private UILabel altitudeFtLabel;
    private UILabel vitesseKmLabel;
    private UILabel vitesseKtsLabel;
    /// <summary>
    /// Local copy of in-game time, seeded from the response and advanced by the per-second routine
    /// rather than re-read from the server.
    /// </summary>
    private DateTime actualTime;
    /// <summary>
    /// vitesseMax, distance and altitudeMax come from the response's model and line and scale every
    /// computed speed, distance and altitude.
    /// </summary>
    private float vitesseMax;
    private int distance;
    private float altitudeMax;
    private UILabel distanceEndLabel;
    private UILabel distanceStartLabel;
    private UILabel planeInfoLabel;
    private UIProgressBar distanceProgressBar;
    private float nbrSecondsSinceTakeOff;
    private float nbrSecondsUntilArrival;
    private TweenAlpha startAlpha;
    private TweenAlpha endAlpha;
    /// <summary>
    /// Hold the most recent enumerator of each coroutine, because each run replaces itself;
    /// StopCoroutine in Init and Close needs the current instance.
    /// </summary>
    private IEnumerator SecondUpdate;
    private IEnumerator MinuteUpdate;
    /// <summary>
    /// Outbound end of landing and return boarding and take-off, used to pick the status text
    /// between legs.
    /// </summary>
    private DateTime endOfLanding;
    private DateTime boarding2;
    private DateTime takeOff2;
    /// <summary>
    /// Written by the distance refresh and read by the per-second routine to decide whether to
    /// update coordinates.
    /// </summary>
    public State state;
    private GameObject error;
    /// <summary>
    /// Last response, kept so the refresh methods can test the System* time windows on each tick.
    /// </summary>
    private APIJSON.AIRCRAFTS.CurrentFlightInfo  tempInfo;

    /// <summary>
    /// Resolves every child widget by hierarchy path; a renamed child in the prefab makes Find
    /// return null and the next dereference throw.
    /// </summary>
    private void SetParameters(){
        loadingContainer = gameObject;
        _texture = transform.Find("Panel/Top/Plane").gameObject;
        middle = transform.Find("Panel/Middle").gameObject;
        bottom = transform.Find("Panel/Bot").gameObject;
        latitudeLabel = bottom.transform.Find("Position/Type").GetComponent<UILabel>();
        longitudeLabel = bottom.transform.Find("Position/Name").GetComponent<UILabel>();
        altitudeMLabel = bottom.transform.Find("Altitude/Name").GetComponent<UILabel>();
        altitudeFtLabel = bottom.transform.Find("Altitude/Type").GetComponent<UILabel>();
        vitesseKmLabel = bottom.transform.Find("Speed/Name").GetComponent<UILabel>();
        vitesseKtsLabel = bottom.transform.Find("Speed/Type").GetComponent<UILabel>();
        distanceStartLabel = middle.transform.Find("FlightProgress/Start").GetComponent<UILabel>();
        planeInfoLabel = middle.transform.Find("FlightProgress/PlaneInfos").GetComponent<UILabel>();
        distanceEndLabel = middle.transform.Find("FlightProgress/End").GetComponent<UILabel>();
        distanceProgressBar = middle.transform.Find("FlightProgress").GetComponent<UIProgressBar>();
        startAlpha = middle.transform.Find("AirportStart/Avion").GetComponent<TweenAlpha>(); ;
        endAlpha = middle.transform.Find("AirportEnd/Avion").GetComponent<TweenAlpha>();
        error = middle.transform.Find("FlightProgress/Error").gameObject;
        // The error label starts hidden and is shown only when the response status is 0.
        error.SetActive(false);
    }

    /// <summary>
    /// Entry point; may be called again on the same panel, so it first tears down any running
    /// refresh from a previous flight.
    /// </summary>
    public void Init(FlightHandler flightHandler)
    {
        // Must run first, since the response handler and both coroutines use the references filled
        // here.
        SetParameters();

        AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 0);

        // Stopping the stored enumerators ends the previous chains, because each chain continues
        // only by starting its own replacement.
        if(SecondUpdate != null)
            StopCoroutine(SecondUpdate);
        if(MinuteUpdate != null)
            StopCoroutine(MinuteUpdate);
        // Resetting these makes the first tick of each new chain run without waiting.
        firstRunSeconds = true;
        firstRunMinute = true;
        this.flightHandler = flightHandler;
        // Slides the panel to x = -304, or -608 when AMTools.isHD is set.
        transform.localPosition = new Vector3(-304, 0, 0) * (!AMTools.isHD ? 1 : 2);
        // Removing before adding keeps exactly one subscription even when Init runs several times.
        AM.API.Aircrafts.OnCurrentFlight -= OnMoreFlightInfoFinished;
        AM.API.Aircrafts.OnCurrentFlight += OnMoreFlightInfoFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        // The result is delivered asynchronously through OnCurrentFlight to
        // OnMoreFlightInfoFinished, not returned here.
        AM.API.Aircrafts.CurrentFlight(flightHandler.flight.aircraftId, flightHandler.idDetail.ToString(), flightHandler.isPlanningId);
        // Passing loadingContainer places the indicator under this panel's own GameObject.
        if (indicator == null)
            indicator = AMTools.SpawnLoadingPrefab(prefabLoading, loadingContainer, 1, 11000);
    }

    /// <summary>
    /// Handles the CurrentFlight response: picks which leg to show, fills labels, computes time
    /// offsets, draws the first values and starts both refresh coroutines.
    /// </summary>
    private void OnMoreFlightInfoFinished (APIJSON.AIRCRAFTS.CurrentFlightInfo currentFlightInfo) {
        Debug.Log(currentFlightInfo);
        // Stored before any branch so the refresh methods and later ticks can read the flight
        // windows.
        tempInfo = currentFlightInfo;
        // Status 0 stops here with only the error label shown, so no dates are parsed and no
        // coroutine is started.
        if (currentFlightInfo.status == 0) {
            if (indicator != null)
                AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
            error.SetActive(true);
            return;
        }
        bottom.transform.Find("Aircraft/Name").GetComponent<UILabel>().text = flightHandler.flight.immat;
        bottom.transform.Find("Aircraft/Type").GetComponent<UILabel>().text = flightHandler.flight.model;
        latitudeLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Bot/Position/Type").Replace("#VALUE", flightHandler.actualCoord.north.ToString());
        longitudeLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Bot/Position/Name").Replace("#VALUE", flightHandler.actualCoord.east.ToString());

        // Unsubscribed on success so a later CurrentFlight response for another panel does not
        // rebuild this one.
        AM.API.Aircrafts.OnCurrentFlight -= OnMoreFlightInfoFinished;
        // altitudeMax, distance and vitesseMax must be set before UpdateCurrentAltitudeAndSpeed
        // below, which divides by nothing but scales by all three.
        actualTime = currentFlightInfo.GetInGameDateTime();
        altitudeMax = currentFlightInfo.currentFlightInfo.model.altitudeMax;
        distance = currentFlightInfo.currentFlightInfo.line.distance;
        vitesseMax = currentFlightInfo.currentFlightInfo.model.speed;

        // Parses the outbound landing end and return boarding and take-off first, because the leg
        // choice just below compares actualTime with endOfLanding.
        AMTools.CallBackFunction<FormatException>("OneMoreFlight-FirstDates", loadingContainer, new System.Collections.Generic.Dictionary<string, object>{{"endOfLanding", currentFlightInfo.currentFlightInfo.flight.endOfLanding1.date}, {"boarding2", currentFlightInfo.currentFlightInfo.flight.boarding2}, {"takeOff2", currentFlightInfo.currentFlightInfo.flight.takeOff2.date}}, () => {
            endOfLanding = AMTools.GetDateTime(currentFlightInfo.currentFlightInfo.flight.endOfLanding1.date);
            boarding2 = AMTools.GetDateTime(currentFlightInfo.currentFlightInfo.flight.boarding2.date);
            takeOff2 = AMTools.GetDateTime(currentFlightInfo.currentFlightInfo.flight.takeOff2.date);
        });
        
        // The second leg is shown when direction is 1, or when direction is 0, fracComplete is 1
        // and the outbound landing has ended; otherwise direction 0 shows the first leg.
        if (flightHandler.direction == 1 || (flightHandler.direction == 0 && flightHandler.fracComplete == 1 && AMTools.TimeStamp(actualTime) >= AMTools.TimeStamp(endOfLanding))) {
            // For the second leg the window runs from boarding2 to endOfLanding2.
            AMTools.CallBackFunction<FormatException>("OneMoreFlight-SecondDates", loadingContainer, new System.Collections.Generic.Dictionary<string, object>{{"startDate", currentFlightInfo.currentFlightInfo.flight.boarding2.date}, {"endDate", currentFlightInfo.currentFlightInfo.flight.endOfLanding2.date}}, () => {
                startDate = AMTools.GetDateTime(currentFlightInfo.currentFlightInfo.flight.boarding2.date);
                endDate = AMTools.GetDateTime(currentFlightInfo.currentFlightInfo.flight.endOfLanding2.date);
            });

            // Left corresponds to departure
            if (flightHandler.direction == 0 && flightHandler.fracComplete == 1 && AMTools.TimeStamp(actualTime) >= AMTools.TimeStamp(endOfLanding)) {
                // In the finished-outbound case the IATA codes are swapped so the return airport
                // appears on the left.
                middle.transform.Find("AirportStart/IATA").GetComponent<UILabel>().text = flightHandler.line.arrival.IATA;
                middle.transform.Find("AirportEnd/IATA").GetComponent<UILabel>().text = flightHandler.line.departure.IATA;
            } else {
                middle.transform.Find("AirportStart/IATA").GetComponent<UILabel>().text = flightHandler.line.departure.IATA;
                middle.transform.Find("AirportEnd/IATA").GetComponent<UILabel>().text = flightHandler.line.arrival.IATA;
            }

            // Second-leg city names put the destination on the left and the hub on the right,
            // independent of the IATA swap above.
            middle.transform.Find("AirportStart/Name").GetComponent<UILabel>().text = currentFlightInfo.currentFlightInfo.line.destinationAirport.city;
            middle.transform.Find("AirportEnd/Name").GetComponent<UILabel>().text = currentFlightInfo.currentFlightInfo.line.hubAirport.city;
        } else if (flightHandler.direction == 0) {
            // First leg: the window runs from boarding1 to endOfLanding1, with hub on the left and
            // destination on the right.
            AMTools.CallBackFunction<FormatException>("OneMoreFlight-LastDates", loadingContainer, new System.Collections.Generic.Dictionary<string, object>{{"startDate", currentFlightInfo.currentFlightInfo.flight.boarding1.date}, {"endDate", currentFlightInfo.currentFlightInfo.flight.endOfLanding1.date}}, () => {
                startDate = AMTools.GetDateTime(currentFlightInfo.currentFlightInfo.flight.boarding1.date);
                endDate = AMTools.GetDateTime(currentFlightInfo.currentFlightInfo.flight.endOfLanding1.date);
            });

            middle.transform.Find("AirportStart/IATA").GetComponent<UILabel>().text = flightHandler.line.departure.IATA;
            middle.transform.Find("AirportEnd/IATA").GetComponent<UILabel>().text = flightHandler.line.arrival.IATA;
            middle.transform.Find("AirportStart/Name").GetComponent<UILabel>().text = currentFlightInfo.currentFlightInfo.line.hubAirport.city;
            middle.transform.Find("AirportEnd/Name").GetComponent<UILabel>().text = currentFlightInfo.currentFlightInfo.line.destinationAirport.city;
        }
        // ToShortTimeString drops the date, so the day offsets below are appended to show when the
        // times fall on another day.
        middle.transform.Find("AirportStart/Date").GetComponent<UILabel>().text = startDate.ToShortTimeString();
        middle.transform.Find("AirportEnd/Date").GetComponent<UILabel>().text = endDate.ToShortTimeString();

        // A positive day count between endDate and now adds a suffix such as " (+1" followed by
        // the localized day letter and ")".
        Int32 nbrDays = (Int32)AMTools.TimeBetweenTwoDateTimeDays(endDate, actualTime);
        if (nbrDays > 0) {
            var tmp = middle.transform.Find("AirportEnd/Date").GetComponent<UILabel>();
            tmp.text = tmp.text + " (+" + nbrDays + ScriptLocalization.Get("WeekDays/D") + ")";
        }

        // The same check in the other direction marks a start time on an earlier day with a "-"
        // count.
        nbrDays = (Int32)AMTools.TimeBetweenTwoDateTimeDays(actualTime, startDate);
        if (nbrDays > 0) {
            var tmp = middle.transform.Find("AirportStart/Date").GetComponent<UILabel>();
            tmp.text = tmp.text + " (-" + nbrDays + ScriptLocalization.Get("WeekDays/D") + ")";
        }

        // Raw seconds from now; the per-second routine later recomputes both with a 1200 s offset.
        nbrSecondsSinceTakeOff = (Single)AMTools.TimeBetweenTwoDateTimeSeconds(actualTime, startDate);
        nbrSecondsUntilArrival = (Single)AMTools.TimeBetweenTwoDateTimeSeconds(endDate, actualTime);
        // Runs once directly so the panel is filled before the first coroutine tick.
        UpdateDistanceValuesWithSound();
        UpdateCurrentAltitudeAndSpeed();
        LoadTexture(currentFlightInfo.currentFlightInfo.picturePath);

        // Removed only after all labels are set, so the spinner covers the loading panel until
        // then.
        if (indicator != null)
            AMTools.DestroyIndicator(indicator.transform.parent.gameObject);

        // New enumerators are created and stored before starting so Close and Init can stop
        // exactly these instances.
        SecondUpdate = UpdateSecondsRoutine();
        MinuteUpdate = UpdateMinutesRoutine();

        StartCoroutine(SecondUpdate);
        StartCoroutine(MinuteUpdate);
    }

    /// <summary>
    /// Same work as UpdateDistanceValues, plus setting detailAnnounce to 0.5 in the airborne
    /// branch; it is called once from the response handler.
    /// </summary>
    void UpdateDistanceValuesWithSound()
    {
        // The response's time windows override fracComplete on the shared handler: 0 between first
        // boarding and take-off, 1 between first landing and second take-off, otherwise left as
        // is.
        if(actualTime < tempInfo.currentFlightInfo.flight.SystemTakeOff1 && actualTime > tempInfo.currentFlightInfo.flight.SystemBoarding1){
            flightHandler.fracComplete = 0;
        }else if(actualTime < tempInfo.currentFlightInfo.flight.SystemTakeOff2 && actualTime > tempInfo.currentFlightInfo.flight.SystemLanding1){
            flightHandler.fracComplete = 1;
        }

        // On the ground the distance labels are filled but hidden and only planeInfoLabel shows,
        // with the bar at 0 unless a branch below sets it to 1.
        if (flightHandler.fracComplete == 1 || flightHandler.fracComplete == 0) {
            state = State.Ground;
            AudioManager.Instance.SetCurrentThemeParamValue("transition", 1);
            AudioManager.Instance.SetLobbyMusicMode(true);
            distanceStartLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/Start").Replace("#TIME","00:00").Replace("#DISTANCE","0");
            // Total duration of the leg, hours from AMTools and minutes from the TimeSpan, with
            // the whole line distance remaining.
            distanceEndLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/End").Replace("#TIME", (AMTools.TimeBetweenTwoDateHours(endDate, startDate)).ToString("00") + ":" + (endDate - startDate).Minutes.ToString("00")).Replace("#DISTANCE", AMTools.FormatNumberWithSpace(distance,false,false));
            distanceProgressBar.value = 0;
            nbrSecondsSinceTakeOff = 0;
            distanceStartLabel.gameObject.SetActive(false);
            distanceEndLabel.gameObject.SetActive(false);
            planeInfoLabel.gameObject.SetActive(true);

            // Outbound before take-off: the first status text with detailAnnounce 1.
            if (flightHandler.fracComplete == 0 && flightHandler.direction == 0) {
                planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos");
                AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 1);
            } else if (flightHandler.fracComplete == 1) {
                // Once actualTime is past endDate, PlaneInfos4 wins over every direction-based
                // case and the bar is full.
                if(AMTools.ConvertToUnixTimestampSeconds(actualTime) > AMTools.ConvertToUnixTimestampSeconds(endDate))
                {
                    planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos4");
                    AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 3);
                    distanceProgressBar.value = 1;
                }
                else if (flightHandler.direction == 1) {
                    planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos2");
                    AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 3);
                    distanceProgressBar.value = 1;
                } else if (flightHandler.direction == 0) {
                    // For direction 0 the status follows the turnaround: before endOfLanding it is
                    // PlaneInfos2, then PlaneInfos3 until boarding2, then PlaneInfos with
                    // detailAnnounce 1.
                    if (AMTools.ConvertToUnixTimestampSeconds(actualTime) < AMTools.ConvertToUnixTimestampSeconds(endOfLanding)) {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos2");
                        AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 3);
                        distanceProgressBar.value = 1;
                    } else if (AMTools.ConvertToUnixTimestampSeconds(actualTime) < AMTools.ConvertToUnixTimestampSeconds(boarding2)) {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos3");
                    } else if (AMTools.ConvertToUnixTimestampSeconds(actualTime) < AMTools.ConvertToUnixTimestampSeconds(takeOff2)) {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos");
                        AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 1);
                    } else {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos");
                        AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 1);
                    }
                }
            }
        } else {
            // Airborne: progress is measured on a window trimmed by 20 minutes at each end, which
            // matches the 1200-second offsets used by the per-second routine.
            state = State.Air;
            AudioManager.Instance.SetCurrentThemeParamValue("transition", 2);
            AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 0.5f);
            AudioManager.Instance.SetLobbyMusicMode(true);


            // Fraction of the trimmed window elapsed; with startDate 10:00, endDate 12:00 and now
            // 11:00 it is (11:00 - 10:20) / (11:40 - 10:20) = 40 / 80 = 0.5.
            Double tempDouble = (AMTools.ConvertToUnixTimestampSeconds(actualTime) - AMTools.ConvertToUnixTimestampSeconds(startDate.AddMinutes(20))) / (AMTools.ConvertToUnixTimestampSeconds(endDate.AddMinutes(- 20)) - AMTools.ConvertToUnixTimestampSeconds(startDate.AddMinutes(20)));
            // Clamped to 0..1 so the bar and the distances stay in range before the window opens
            // and after it closes.
            tempDouble = Mathf.Min(1, (Single)tempDouble);
            tempDouble = Mathf.Max(0, (Single)tempDouble);
            // Flown distance is proportional to the fraction; with distance 1000 and fraction 0.5
            // both labels read 500.
            Double tempDistance = distance * tempDouble;
            distanceStartLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/Start").Replace("#TIME", (AMTools.TimeBetweenTwoDateHours(actualTime, startDate.AddMinutes(20))).ToString("00") + ":" + (actualTime - startDate.AddMinutes(20)).Minutes.ToString("00")).Replace("#DISTANCE", AMTools.FormatNumberWithSpace((int)tempDistance,false,false));
            distanceEndLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/End").Replace("#TIME", (AMTools.TimeBetweenTwoDateHours(endDate.AddMinutes(-20), actualTime)).ToString("00") + ":" + (endDate.AddMinutes(-20) - actualTime).Minutes.ToString("00")).Replace("#DISTANCE", AMTools.FormatNumberWithSpace((int)(distance - tempDistance),false,false));
            distanceProgressBar.value = (Single)tempDouble;
            nbrSecondsSinceTakeOff = (Single)AMTools.TimeBetweenTwoDateTimeSeconds(actualTime, startDate);
            distanceStartLabel.gameObject.SetActive(true);
            distanceEndLabel.gameObject.SetActive(true);
            planeInfoLabel.gameObject.SetActive(false);

            // A fraction of exactly 1 marks the handler's startPercentage as complete.
            if (tempDouble == 1) flightHandler.startPercentage = 1;
        }
    }

    /// <summary>
    /// Periodic refresh called by UpdateMinutesRoutine; same rules as
    /// UpdateDistanceValuesWithSound, except detailAnnounce is not set in the airborne branch.
    /// </summary>
    void UpdateDistanceValues() {

        // Re-applies the time-window override to fracComplete on every tick, since actualTime
        // keeps advancing.
        if(actualTime < tempInfo.currentFlightInfo.flight.SystemTakeOff1 && actualTime > tempInfo.currentFlightInfo.flight.SystemBoarding1){
            flightHandler.fracComplete = 0;
        }else if(actualTime < tempInfo.currentFlightInfo.flight.SystemTakeOff2 && actualTime > tempInfo.currentFlightInfo.flight.SystemLanding1){
            flightHandler.fracComplete = 1;
        }

        if (flightHandler.fracComplete == 1 || flightHandler.fracComplete == 0) {
            state = State.Ground;
            AudioManager.Instance.SetCurrentThemeParamValue("transition", 1);
            AudioManager.Instance.SetLobbyMusicMode(true);
            distanceStartLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/Start").Replace("#TIME","00:00").Replace("#DISTANCE","0");
            distanceEndLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/End").Replace("#TIME", (AMTools.TimeBetweenTwoDateHours(endDate, startDate)).ToString("00") + ":" + (endDate - startDate).Minutes.ToString("00")).Replace("#DISTANCE", AMTools.FormatNumberWithSpace(distance,false,false));
            distanceProgressBar.value = 0;
            nbrSecondsSinceTakeOff = 0;
            distanceStartLabel.gameObject.SetActive(false);
            distanceEndLabel.gameObject.SetActive(false);
            planeInfoLabel.gameObject.SetActive(true);

            if (flightHandler.fracComplete == 0 && flightHandler.direction == 0) {
                planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos");
                AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 1);
            } else if (flightHandler.fracComplete == 1) {
                if(AMTools.ConvertToUnixTimestampSeconds(actualTime) > AMTools.ConvertToUnixTimestampSeconds(endDate))
                {
                    planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos4");
                    AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 3);
                    distanceProgressBar.value = 1;
                }
                else if (flightHandler.direction == 1) {
                    planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos2");
                    AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 3);
                    distanceProgressBar.value = 1;
                } else if (flightHandler.direction == 0) {
                    if (AMTools.ConvertToUnixTimestampSeconds(actualTime) < AMTools.ConvertToUnixTimestampSeconds(endOfLanding)) {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos2");
                        AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 3);
                        distanceProgressBar.value = 1;
                    } else if (AMTools.ConvertToUnixTimestampSeconds(actualTime) < AMTools.ConvertToUnixTimestampSeconds(boarding2)) {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos3");
                    } else if (AMTools.ConvertToUnixTimestampSeconds(actualTime) < AMTools.ConvertToUnixTimestampSeconds(takeOff2)) {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos");
                        AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 1);
                    } else {
                        planeInfoLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/PlaneInfos");
                        AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 1);
                    }
                }
            }
        } else {
            // Only "transition" is set here, so detailAnnounce keeps whatever value it last had.
            state = State.Air;
            AudioManager.Instance.SetCurrentThemeParamValue("transition", 2);
            AudioManager.Instance.SetLobbyMusicMode(true);
            Double tempDouble = (AMTools.ConvertToUnixTimestampSeconds(actualTime) - AMTools.ConvertToUnixTimestampSeconds(startDate.AddMinutes(20))) / (AMTools.ConvertToUnixTimestampSeconds(endDate.AddMinutes(-20)) - AMTools.ConvertToUnixTimestampSeconds(startDate.AddMinutes(20)));
            tempDouble = Mathf.Min(1, (Single)tempDouble);
            tempDouble = Mathf.Max(0, (Single)tempDouble);
            Double tempDistance = distance * tempDouble;
            distanceStartLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/Start").Replace("#TIME", (AMTools.TimeBetweenTwoDateHours(actualTime, startDate.AddMinutes(20))).ToString("00") + ":" + (actualTime - startDate.AddMinutes(20)).Minutes.ToString("00")).Replace("#DISTANCE", AMTools.FormatNumberWithSpace((int)tempDistance,false,false));
            distanceEndLabel.text = ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Middle/FlightProgress/End").Replace("#TIME", (AMTools.TimeBetweenTwoDateHours(endDate.AddMinutes(-20), actualTime)).ToString("00") + ":" + (endDate.AddMinutes(-20) - actualTime).Minutes.ToString("00")).Replace("#DISTANCE", AMTools.FormatNumberWithSpace((int)(distance - tempDistance),false,false));
            distanceProgressBar.value = (Single)tempDouble;
            nbrSecondsSinceTakeOff = (Single)AMTools.TimeBetweenTwoDateTimeSeconds(actualTime, startDate);
            distanceStartLabel.gameObject.SetActive(true);
            distanceEndLabel.gameObject.SetActive(true);
            planeInfoLabel.gameObject.SetActive(false);

            if (tempDouble == 1) flightHandler.startPercentage = 1;
        }
    }

    /// <summary>
    /// One tick of the in-game clock: waits, advances actualTime, refreshes coordinates and
    /// altitude/speed, then starts its own replacement.
    /// </summary>
    private IEnumerator UpdateSecondsRoutine() {
        // The wait shrinks as the multiplier grows, so the local clock keeps pace with accelerated
        // game time.
        if (!firstRunSeconds)
            yield return new WaitForSeconds((Single)secondsBetweenSecondsUpdate / (Single)APIJSON.USER.AuthenticatedUser.Instance.multiplier);
        else
            firstRunSeconds = false;
        // Adding secondsBetweenSecondsUpdate each tick is the only place actualTime moves after
        // the response seeds it.
        actualTime = actualTime.AddSeconds(secondsBetweenSecondsUpdate);
        // Subtracting 1200 s counts from 20 minutes after startDate, the same start the progress
        // window uses; the value is negative before that point.
        nbrSecondsSinceTakeOff = (Single)AMTools.TimeBetweenTwoDateTimeSeconds(actualTime, startDate) - 1200;
        nbrSecondsUntilArrival = (Single)AMTools.TimeBetweenTwoDateTimeSeconds(endDate, actualTime) - 1200;
        // Only the arrival count is clamped at 0, so the descent curve never receives negative
        // seconds.
        nbrSecondsUntilArrival = Mathf.Max(0, nbrSecondsUntilArrival);
        // Coordinates are read from the handler each tick but only refreshed while airborne,
        // leaving the values set by the response on the ground.
        if (state == State.Air) {
            latitudeLabel.text = I2.Loc.ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Bot/Position/Type").Replace("#VALUE", flightHandler.actualCoord.north.ToString());
            longitudeLabel.text = I2.Loc.ScriptLocalization.Get("Prefab/DetailsAircraftFlight/Panel/Bot/Position/Name").Replace("#VALUE", flightHandler.actualCoord.east.ToString());
        }
        UpdateCurrentAltitudeAndSpeed();

        // The chain continues by storing and starting a new enumerator, so stopping the stored one
        // ends it.
        SecondUpdate = UpdateSecondsRoutine();
        StartCoroutine(SecondUpdate);
    }

    /// <summary>
    /// Chooses a descent curve, a climb curve, cruise values or zeros from fracComplete and the
    /// time to endDate or since startDate, and toggles the airport icon fades to match.
    /// </summary>
    private void UpdateCurrentAltitudeAndSpeed() {

        //Alt : y = ax² + bx + c

        //Speed : y = ax² + bx + c

        if(actualTime < tempInfo.currentFlightInfo.flight.SystemTakeOff1 && actualTime > tempInfo.currentFlightInfo.flight.SystemBoarding1){
            flightHandler.fracComplete = 0;
        }else if(actualTime < tempInfo.currentFlightInfo.flight.SystemTakeOff2 && actualTime > tempInfo.currentFlightInfo.flight.SystemLanding1){
            flightHandler.fracComplete = 1;
        }

        // Any fracComplete other than 0 or 1 counts as airborne here, the same rule as the State
        // choice.
        if (flightHandler.fracComplete != 1 && flightHandler.fracComplete != 0) {
            // The arrival check comes first, so on a leg shorter than 90 minutes where both
            // conditions hold the descent curve is used.
            if ((endDate - actualTime).TotalMinutes < 50) {
                altitudeFtLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentAltitude(0.0052f,11.747f,994.37f, nbrSecondsUntilArrival), false, false) + " ft";
                // Metres are feet times 0.3048, and knots below are km/h times 0.539957.
                altitudeMLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentAltitude(0.0052f, 11.747f, 994.37f, nbrSecondsUntilArrival) * 0.3048f, false, false) + " m";
                vitesseKmLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentSpeed(-0.0001f, 0.6088f, 241.59f, nbrSecondsUntilArrival), false, false) + " km/h";
                vitesseKtsLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentSpeed(-0.0001f, 0.6088f, 241.59f, nbrSecondsUntilArrival) * 0.539957f, false, false) + " kts";

                // The fade starts only when not already running, so repeated ticks do not restart
                // it; the other icon is stopped and left fully opaque.
                if (!endAlpha.enabled) {
                    startAlpha.enabled = false;
                    startAlpha.GetComponent<UIWidget>().alpha = 1;
                    endAlpha.ResetToBeginning();
                    endAlpha.enabled = true;
                    endAlpha.PlayForward();
                }
            } else if ((actualTime - startDate).TotalMinutes < 40) {
                altitudeFtLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentAltitude(-0.0111f, 42.324f, 935.36f, nbrSecondsSinceTakeOff), false, false) + " ft";
                altitudeMLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentAltitude(-0.0111f, 42.324f, 935.36f, nbrSecondsSinceTakeOff) * 0.3048f, false, false) + " m";
                vitesseKmLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentSpeed(-0.0002f,0.6767f,327.32f, nbrSecondsSinceTakeOff), false, false) + " km/h";
                vitesseKtsLabel.text = AMTools.FormatNumberWithSpace(CalculateCurrentSpeed(-0.0002f, 0.6767f, 327.32f, nbrSecondsSinceTakeOff) * 0.539957f, false, false) + " kts";
                if (!startAlpha.enabled) {
                    endAlpha.enabled = false;
                    endAlpha.GetComponent<UIWidget>().alpha = 1;
                    startAlpha.ResetToBeginning();
                    startAlpha.enabled = true;
                    startAlpha.PlayForward();
                }
            } else {
                // Cruise: both fades stop with icons opaque and the model's maximum altitude and
                // speed are shown as they stand.
                startAlpha.enabled = false;
                endAlpha.enabled = false;
                endAlpha.GetComponent<UIWidget>().alpha = 1;
                startAlpha.GetComponent<UIWidget>().alpha = 1;
                altitudeFtLabel.text = AMTools.FormatNumberWithSpace(altitudeMax, false, false) + " ft";
                altitudeMLabel.text = AMTools.FormatNumberWithSpace((int)(altitudeMax * 0.3048f), false, false) + " m";
                vitesseKmLabel.text = AMTools.FormatNumberWithSpace(vitesseMax, false, false) + " km/h";
                vitesseKtsLabel.text = AMTools.FormatNumberWithSpace((Int32)(vitesseMax * 0.539957f), false, false) + " kts";
            }
        } else {
            // On the ground all four readings show zero and both icons are opaque.
            endAlpha.enabled = false;
            startAlpha.enabled = false;
            endAlpha.GetComponent<UIWidget>().alpha = 1;
            startAlpha.GetComponent<UIWidget>().alpha = 1;
            altitudeMLabel.text = "0" + " m";
            altitudeFtLabel.text = "0" + " ft";
            vitesseKmLabel.text = "0" + " km/h";
            vitesseKtsLabel.text = "0" + " kts";
        }

    }

    /// <summary>
    /// Evaluates a quadratic in seconds scaled to 90% of altitudeMax and caps the result there;
    /// with altitudeMax 40000 the cap is 36000 and the scale factor is 1, so the climb curve gives
    /// 935 ft at 0 s and 22333 ft at 600 s.
    /// </summary>
    private int CalculateCurrentAltitude(float v1, float v2, float v3, float seconds)
    {
        int total = (int)(this.altitudeMax * (90f / 100f));
        int alt = (int)(v1 / 36000f * total * seconds * seconds + v2 / 36000f * total * seconds + v3 / 36000f * total);
        // The cap is applied only from above, so a curve that goes negative yields a negative
        // altitude.
        alt = Mathf.Min(alt, total);
        return alt;
    }

    /// <summary>
    /// Same shape for speed, scaled by vitesseMax / 834 and capped at vitesseMax; with vitesseMax
    /// 834 the descent curve at 0 s gives 241 km/h.
    /// </summary>
    private int CalculateCurrentSpeed(float v1, float v2, float v3, float seconds) {
        Int32 speed = (Int32)(v1 / 834f * vitesseMax * seconds * seconds + v2 / 834f * vitesseMax * seconds + v3 / 834f * vitesseMax);
        speed = Mathf.Min(speed, (Int32)vitesseMax);
        return speed;
    }

    /// <summary>
    /// Keypad keys 1 to 5 set detailAnnounce to 0, 0.5, 1, 2 and 3, overriding the value the
    /// refresh logic set until it sets it again.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 0);
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 0.5f);
        }
        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 1);
        }
        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 2);
        }
        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 3);
        }
    }

    /// <summary>
    /// Periodic refresh of the distance section, chained like UpdateSecondsRoutine.
    /// </summary>
    private IEnumerator UpdateMinutesRoutine() {
        if (!firstRunMinute) {
            // At a multiplier of 1 or less the wait is 20 s divided by it; any faster multiplier
            // refreshes every real second.
            if (APIJSON.USER.AuthenticatedUser.Instance.multiplier <= 1)
                yield return new WaitForSeconds((Single)secondsBetweenMinuteUpdate / (Single)APIJSON.USER.AuthenticatedUser.Instance.multiplier);
            else
                yield return new WaitForSeconds(1);
        } else
            firstRunMinute = false;
        // Runs once immediately after Init because firstRunMinute skips the first wait.
        UpdateDistanceValues();
        MinuteUpdate = UpdateMinutesRoutine();
        StartCoroutine(MinuteUpdate);
    }

    /// <summary>
    /// Shows the aircraft picture from the cache, or requests it and waits for a cache event
    /// carrying the same name.
    /// </summary>
    public void LoadTexture (string url) {
        string name = AMTools.GetAircraftNameFromURL(url);
        planeImageName = name;

        Texture2D texture;

        // A cache hit assigns the texture at once and no event handlers are added.
        if (CacheHandler.IsItemExisting(name, out texture)) {
            _texture.GetComponent<UITexture>().mainTexture = texture;
        }
        else {
            // Both handlers are added before the request so neither outcome is missed; each
            // removes both when its name matches.
            CacheHandler.OnTextureCached += CheckForTexture;
            CacheHandler.OnTextureFailedToCache += OnTextureFailedToCache;
            CacheHandler.AddToCache(url, name, false, true);
        }
    }

    /// <summary>
    /// On failure for this image the handlers are removed and the plane texture is left as it was.
    /// </summary>
    void OnTextureFailedToCache(string name) {
        if(name == planeImageName)
        {
            CacheHandler.OnTextureCached -= CheckForTexture;
            CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
        }
    }

    /// <summary>
    /// Ignores textures cached for other names, since the event is shared by every listener of
    /// CacheHandler.
    /// </summary>
    public void CheckForTexture(string name, Texture2D texture) {
        if (name == planeImageName) {
            _texture.GetComponent<UITexture>().mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForTexture;
            CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
        }
    }

    /// <summary>
    /// Passes the same aircraft id, detail id and planning flag used by the CurrentFlight request
    /// in Init to the shared error handler, tagged with the request name.
    /// </summary>
    private void HandleOnBadConnection()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable aircraftCurrentFlightParam = new Hashtable();
        aircraftCurrentFlightParam.Add("Request", "CurrentFlight");
        aircraftCurrentFlightParam.Add("aircraftId",flightHandler.flight.aircraftId);
        aircraftCurrentFlightParam.Add("idDetail", flightHandler.idDetail);
        aircraftCurrentFlightParam.Add("isPlanningId", flightHandler.isPlanningId);
        errorHandler.OpenError(aircraftCurrentFlightParam);
    }

    /// <summary>
    /// Removes both API handlers so events raised after this object is destroyed do not reach its
    /// components.
    /// </summary>
    private void OnDestroy()
    {
        AM.API.Aircrafts.OnCurrentFlight -= OnMoreFlightInfoFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }

    /// <summary>
    /// Stops both refresh chains through their stored enumerators and drops the bad-connection
    /// handler; the flight-response handler is removed on a successful response or in OnDestroy.
    /// </summary>
    public void Close()
    {
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        if(SecondUpdate != null)
            StopCoroutine(SecondUpdate);
        if(MinuteUpdate != null)
            StopCoroutine(MinuteUpdate);
    }
}
