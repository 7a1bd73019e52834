/*
 * Shows a live detail panel for one selected aircraft on the map, driven by a locally advanced
 * clock. Init marks the flight handler as selected, fills the name and position labels, and asks
 * the API for the current flight. The response handler stores the schedule and performance values,
 * fills every label and background, starts two coroutines and fades the panel in. The flight phase
 * is never stored: CurrentState recomputes it from _actualTime and eight timestamps covering an
 * outbound and a return leg. A per-second routine advances the clock and refreshes position,
 * altitude, speed and phase visuals, while a slower routine refreshes the progress gauge and the
 * day/night tint. Close unsubscribes, stops both routines, resets audio and fades the panel out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Helper;
using I2.Loc;
// using DTUnityHelper; (no such namespace in this version)
using UnityEngine;
using APIJSON.USER;
using Screen = AMTools.Screen;

public class AircraftOnTheMap : MonoBehaviour
{
  /// <summary>
  /// Phases of the two-leg rotation, listed in the order CurrentState tests them.
  /// PreparationForSecondFlight covers the gap between the end of the first landing and the second
  /// boarding.
  /// </summary>
  public enum FlightState
  {
    Parking,
    Boarding,
    TakeOff,
    Flying,
    Landing,
    Disembark,
    PreparationForSecondFlight
  }
  
  [Header("Display")]
  [SerializeField
  , Tooltip("FlightRadar panel tween")]
  private TweenAlpha tween;  
  
  [Header("Aircraft")]
  [SerializeField]
  private UITexture _planeTexture;
  [SerializeField]
  private UIWidget _aircraftTextureContainer;

  [Header("Landed Aircraft State")]
  [SerializeField]
  private FlightRadarTexture _aircraftLandedTexture;
  [SerializeField]
  private UIWidget _aircraftLandedBackground;
  [SerializeField]
  private UITexture _aircraftLandedNightTexture;
  
  [Header("Other states background (refueling, disembark,...)")]
  [SerializeField, Tooltip("List of flight states textures")]
  private FlightRadarTextures _backgroundTextures;
  [SerializeField]
  private GameObject _groundedStatesBackgroundObject;
  [SerializeField, Tooltip("Container of the fight state textures (night and day)")]
  private UIWidget _flightStateBackground;
  [SerializeField]
  private UITexture _flightStateDayTexture;
  [SerializeField]
  private UITexture _flightStateNightTexture;

  [Header("Departure")]
  [SerializeField]
  private UILabel departureCode;
  [SerializeField]
  private UILabel departureName;
  [SerializeField]
  private UILabel departureTime;
  [SerializeField]
  private TweenAlpha departureAlpha;
  
  [Header("Arrival")]
  [SerializeField]
  private UILabel arrivalCode;
  [SerializeField]
  private UILabel arrivalName;
  [SerializeField]
  private UILabel arrivalTime;
  [SerializeField]
  private TweenAlpha arrivalAlpha;
    
  [Header("Distance")]
  [SerializeField]
  private UILabel distanceEndLabel;
  [SerializeField]
  private UILabel distanceStartLabel;
  [SerializeField]
  private UIGauge distanceGauge;

  [Header("Flight")]
  [SerializeField]
  private UILabel _flightStateLabel;
  [SerializeField]
  private UILabel _waitingForNextFlightLabel;
    
  [Header("Aircraft")]
  [SerializeField]
  private UILabel model;
  [SerializeField]
  private UILabel aircraftName;

  [Header("Position")]
  [SerializeField]
  private UILabel latitudeLabel;
  [SerializeField]
  private UILabel longitudeLabel;

  [Header("Altitude")]
  [SerializeField]
  private UILabel altitudeMLabel;
  [SerializeField]
  private UILabel altitudeFtLabel;
    
  [Header("Vitesse")]
  [SerializeField]
  private UILabel vitesseKmLabel;
  [SerializeField]
  private UILabel vitesseKtsLabel;

  [Header("Animation")]
  [SerializeField]
  private TweenPosition _cloudFrontTweener;
  [SerializeField]
  private TweenPosition _cloudBackTweener;
        
  [SerializeField]
  private Gradient topGradient;
  [SerializeField]
  private Gradient bottomGradient;
  [SerializeField]
  private Gradient _aircraftAndCloudsColor;

  [SerializeField]
  private UISprite _skyBackgroundSprite;
  [SerializeField]
  private UITexture _cloudFront;
  [SerializeField]
  private UITexture _cloudBack;

  private FlightHandler _flightHandler;
  private DateTime _actualTime;

  /// <summary>
  /// Outbound leg schedule, copied from the server flight by InitFlightTimeInfo. CurrentState tests
  /// these times in sequence with "&lt;", so each phase appears only when boarding, take-off,
  /// landing and end of landing increase in that order.
  /// </summary>
  private DateTime _boarding1;
  private DateTime _takeOff1;
  private DateTime _landing1;
  private DateTime _endOfLanding1;
    
  /// <summary>
  /// Return leg schedule, tested after the outbound leg, so each of these times should be later
  /// than _endOfLanding1.
  /// </summary>
  private DateTime _boarding2;
  private DateTime _takeOff2;
  private DateTime _landing2;
  private DateTime _endOfLanding2;

  /// <summary>
  /// Speed in km/h and altitude in feet, matching the unit suffixes the panel labels print.
  /// </summary>
  private float _maxSpeed;
  private int _distance;
  private float _altitudeMax;
  private float _previousAltitude;
  /// <summary>
  /// Night-map alpha at the aircraft's current position. SetBackgroundColor compares it with
  /// _previousAlpha to decide between a tween and a direct set.
  /// </summary>
  private float _currentAlpha;
  private float _previousAlpha;
  /// <summary>
  /// Tilt code: -1 descending, 0 level, 1 climbing. It starts at 0, so a first SetAircraftAngle(0)
  /// returns early and leaves the cloud tweeners at their inspector values.
  /// </summary>
  private int _aircraftAngle;

  /// <summary>
  /// The iterators are kept so StopUpdateRoutines can stop exactly the routines that
  /// StartUpdateRoutines launched.
  /// </summary>
  private IEnumerator _minuteUpdateRoutine;
  private IEnumerator _secondUpdateRoutine;
  /// <summary>
  /// Lets each routine run its first update immediately instead of waiting. Nothing sets these
  /// flags back to true, so only the first start on this component skips the wait.
  /// </summary>
  private bool _firstRunSeconds = true;
  private bool _firstRunMinute = true;

  private APIJSON.BFA_MODEL.Model _model;
  private bool IsCargo;
  private string _hubOriginIATA;
  private string _routeDestinationIATA;
  private FlightState _previousState;
  private Coroutine _backgroundStateAnimation;
  /// <summary>
  /// Cleared by Init and set after the first grounded crossfade. Once set, later grounded phases
  /// swap their background without animation.
  /// </summary>
  private bool _alreadyShownPlaneGroundedTransition;

  /// <summary>
  /// Derived on every read from _actualTime. Worked example with take-off at 10:00 and landing at
  /// 13:00: TakeOff lasts until 10:20 (1200 s climb), Flying until 12:30 (1800 s descent), and
  /// Landing until 13:00. For a 40-minute flight the Flying test never passes, so the phase goes
  /// straight from TakeOff to Landing at 10:20. Times before the first boarding or after the second
  /// end of landing give Parking.
  /// </summary>
  private FlightState CurrentState
  {
    get
    {
      // Computed once per read, because the climb and descent bounds need second arithmetic that
      // DateTime comparison alone can't do.
      double secsSinceEpoch = GetSecs(_actualTime);
      if (_actualTime < _boarding1)
      {
        return FlightState.Parking;
      }

      if (_actualTime < _takeOff1)
      {
        return FlightState.Boarding;
      }

      if (secsSinceEpoch < GetSecs(_takeOff1) + ClimbingDurationSec)
      {
        return FlightState.TakeOff;
      }

      if (secsSinceEpoch < GetSecs(_landing1) - DescentDurationSec)
      {
        return FlightState.Flying;
      }

      if (_actualTime < _landing1)
      {
        return FlightState.Landing;
      }

      if (_actualTime < _endOfLanding1)
      {
        return FlightState.Disembark;
      }

      if (_actualTime < _boarding2)
      {
        return FlightState.PreparationForSecondFlight;
      }

      if (_actualTime < _takeOff2)
      {
        return FlightState.Boarding;
      }

      if (secsSinceEpoch < GetSecs(_takeOff2) + ClimbingDurationSec)
      {
        return FlightState.TakeOff;
      }

      if (secsSinceEpoch < GetSecs(_landing2) - DescentDurationSec)
      {
        return FlightState.Flying;
      }

      if (_actualTime < _landing2)
      {
        return FlightState.Landing;
      }

      if (_actualTime < _endOfLanding2)
      {
        return FlightState.Disembark;
      }

      return FlightState.Parking;
    }
  }
  /// <summary>
  /// These properties choose the leg whose times apply. The outbound leg is used until
  /// _endOfLanding1 is reached, and the return leg after that.
  /// </summary>
  private DateTime BoardingTime => IsGoingFlight() ? _boarding1 : _boarding2;
  private DateTime EndOfLandingTime => IsGoingFlight() ? _endOfLanding1 : _endOfLanding2;
  private DateTime TakeOffTime => IsGoingFlight() ? _takeOff1 : _takeOff2;
  private DateTime LandingTime => IsGoingFlight() ? _landing1 : _landing2;
  /// <summary>
  /// Both values are clamped to 0, so altitude and speed curves never get a negative time.
  /// </summary>
  private float SecondsSinceTakeOff => Math.Max(0, (float)AMTools.TimeBetweenTwoDateTimeSeconds(_actualTime, TakeOffTime));
  private float SecondsUntilArrival => Math.Max(0, (float) AMTools.TimeBetweenTwoDateTimeSeconds(LandingTime, _actualTime));

  /// <summary>
  /// Pixel data of the night overlay's "_AlphaMap". GetAlphaOnAircraftPosition samples it with
  /// GetPixel, so the texture must be readable on the CPU.
  /// </summary>
  private Texture2D NightMapAlphaTexture => NightShiftHandler.instance.NightTexture.drawCall.dynamicMaterial.GetTexture("_AlphaMap") as Texture2D;
  private int PlanisphereWidth => NightShiftHandler.instance.NightTexture.width;
  private int PlanisphereHeight => NightShiftHandler.instance.NightTexture.height;
  
  private string AircraftId => _flightHandler.flight.aircraftId;

  /// <summary>
  /// Duration in seconds of the DOTween colour tweens and the grounded background crossfades.
  /// </summary>
  private const float TransitionToStateBackgroundSec = 1f;
  private const float FadeTransitionToStateBackgroundSec = 1f;

  /// <summary>
  /// Values written to the "detailAnnounce" audio theme parameter by PlaySound.
  /// </summary>
  private const float PreparingForDepartureSound = 0;
  private const float FlyingSound = 0.5f;
  private const float PrepareTakeOffSound = 1;
  private const float TurnOffPhoneSound = 2;
  private const float ReachedDestinationSound = 3;

  private const int SecondsBetweenSecondsUpdate = 1;
  private const int SecondsBetweenMinuteUpdate = 20;

  /// <summary>
  /// Climb and descent curves top out at 90% of the model's maximum altitude, while the Flying
  /// phase shows the full maximum.
  /// </summary>
  private const float CruisingAltitudeCoeff = 0.9f;

  /// <summary>
  /// Quadratic term of the altitude curve. Climbing is negative, so altitude rises fast at first.
  /// Descent is positive, and its curve is driven by the seconds left until landing.
  /// </summary>
  private const float A2CoeffAltitudeDescent = 0.0052f;
  private const float A2CoeffAltitudeClimbing = -0.0111f;

  /// <summary>
  /// Exponent scale for the speed curve. A larger magnitude means the speed nears its maximum
  /// sooner within the phase.
  /// </summary>
  private const float ExpCoeffSpeedDescent = -10;
  private const float ExpCoeffSpeedClimbing = -20;

  /// <summary>
  /// Descent starts 30 minutes before landing, and climbing ends 20 minutes after take-off.
  /// </summary>
  private const float DescentDurationSec = 30 * 60;
  private const float ClimbingDurationSec = 20 * 60;

  private const float FeetToMeter = 0.3048f;
  private const float KmhToKts = 0.539957f;


  /// <summary>
  /// Colour given to the flight handler while this panel is showing its flight.
  /// </summary>
  private static readonly Color32 SelectedFlightColor = new Color32(255, 0, 0, 255);
  

  /// <summary>
  /// Cloud tween endpoints for level flight. SetAircraftAngle offsets their y by 20 in opposite
  /// directions to suggest a climb or a descent.
  /// </summary>
  private static readonly Vector3 CloudFrontTweenerFromOrigin = new Vector3(466, 150, 0);
  private static readonly Vector3 CloudFrontTweenerToOrigin = new Vector3(-466, 150, 0);

  private static readonly Vector3 CloudBackTweenerFromOrigin = new Vector3(516, 261, 0);
  private static readonly Vector3 CloudBackTweenerToOrigin = new Vector3(-516, 261, 0);

  /// <summary>
  /// Translations carry a "#VALUE" placeholder that is replaced with the coordinate.
  /// </summary>
  private const string LatitudeTransKey = "MenuRoot/HomePage/MapAircraftDetail/Latitude";
  private const string LongitudeTransKey = "MenuRoot/HomePage/MapAircraftDetail/Longitude";

  /// <summary>
  /// Translations carry "#TIME" and "#DISTANCE" placeholders, filled by UpdateDelayGauge.
  /// </summary>
  private const string FlightProgressStartTransKey = "MenuRoot/HomePage/MapAircraftDetail/FlightProgress/Start";
  private const string FlightProgressEndTransKey = "MenuRoot/HomePage/MapAircraftDetail/FlightProgress/End";

  /// <summary>
  /// Suffix appended after the day count in UpdateTimeInfoLabel.
  /// </summary>
  private const string WeekDayTransKey = "WeekDays/D";
  private const string TimeLeftTransKey = "BaseTranslation/TimeLeft";

  private const string BoardingTransKey = "Popup/FlightRadar/FlightState/Boarding";
  private const string DisembarkTransKey = "Popup/FlightRadar/FlightState/Disembarking";
  private const string TakeOffTransKey = "Popup/FlightRadar/FlightState/TakeOff";
  private const string GoingFlightTransKey = "Popup/FlightRadar/FlightState/GoingFlight";
  private const string LandingTransKey = "Popup/FlightRadar/FlightState/Landing";
  private const string CleaningTransKey = "Popup/FlightRadar/FlightState/Cleaning";
  private const string ReturnFlightTransKey = "Popup/FlightRadar/FlightState/ReturnFlight";
  private const string ParkingTransKey = "Popup/FlightRadar/FlightState/Parking";
  private const string RefuelingTransKey = "Popup/FlightRadar/FlightState/Refueling";

  /// <summary>
  /// Set only by ShowPanel, so it follows the fade direction rather than the end of the tween.
  /// </summary>
  public bool IsOpened { get; private set; }

  /// <summary>
  /// Open the Manager
  /// </summary>
  public void Init(FlightHandler flightHandler)
  {
    // Flags the handler so it runs and is drawn in the selected colour while this panel is open.
    _flightHandler = flightHandler;
    _flightHandler.selected = true;
    _flightHandler.run = true;
    _flightHandler.currentColor = SelectedFlightColor;
    
    AM.API.User.OnBadConnection += HandleOnBadConnection;

    _alreadyShownPlaneGroundedTransition = false;

    InitAircraftNamePanel();
    RefreshAircraftPosition();
    // Stops routines left from an earlier opening before the new response restarts them. The panel
    // itself stays hidden until OnMoreFlightInfoFinished calls ShowPanel(true).
    StopUpdateRoutines();
    RequestCurrentFlight();
  }

  private void InitAircraftNamePanel()
  {
    aircraftName.text = _flightHandler.flight.immat;
    model.text = _flightHandler.flight.model;
  }

  /// <summary>
  /// Plays the panel's alpha tween forward to show it and in reverse to hide it.
  /// </summary>
  private void ShowPanel(bool show)
  {
    if (show) tween.PlayForward();
    else tween.PlayReverse();

    IsOpened = show;
  }

  /// <summary>
  /// Close this panel then unregister the request;
  /// </summary>
  public void Close()
  {
    // Unsubscribes first, so a late API response or connection error can't reopen or refill the
    // panel while it closes.
    CleanRequests();
    // Undoes the "transition" value and lobby music mode that PlaySound may have set.
    AudioManager.Instance.SetCurrentThemeParamValue("transition", 0);
    AudioManager.Instance.SetLobbyMusicMode(false);
    StopUpdateRoutines();
    FlightsInit.ResetAllFlights();
    ShowPanel(false);
  }

  private void CleanRequests()
  {
    AM.API.User.OnBadConnection -= HandleOnBadConnection;
    
    AM.API.Aircrafts.OnCurrentFlight -= OnMoreFlightInfoFinished;
  }

  private void RequestCurrentFlight()
  {
    // Removing before adding keeps a single subscription when a request is repeated, for example
    // through the retry in HandleOnBadConnection.
    AM.API.Aircrafts.OnCurrentFlight -= OnMoreFlightInfoFinished;
    AM.API.Aircrafts.OnCurrentFlight += OnMoreFlightInfoFinished;
    AM.API.Aircrafts.CurrentFlight(_flightHandler.flight.aircraftId, _flightHandler.idDetail.ToString(), _flightHandler.isPlanningId);
  }

  private void HandleOnBadConnection()
  {
    // Shows the connection error popup with RequestCurrentFlight as its retry action.
    ErrorPopup.DisplayConnectionError(RequestCurrentFlight);
  }

  /// <summary>
  /// One-shot response handler. It turns the server snapshot into local state, and its order
  /// matters because later steps read CurrentState.
  /// </summary>
  private void OnMoreFlightInfoFinished(APIJSON.AIRCRAFTS.CurrentFlightInfo currentFlightInfo)
  {
    // Unsubscribes right away, so only the answer to this request is handled.
    AM.API.Aircrafts.OnCurrentFlight -= OnMoreFlightInfoFinished;
    // A status of 0 is handled as a server error: the popup is shown and closing it also closes
    // this panel.
    if (currentFlightInfo.status == 0)
    {
      ErrorPopup.DisplayErrorFromServer(currentFlightInfo);
      ErrorPopup.Instance.AddCloseAction(Close);
      return;
    }
    
    AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", 0);
    // The server's in-game time seeds the clock, which UpdateSecondsRoutine then advances locally.
    _actualTime = currentFlightInfo.GetInGameDateTime();
    _distance = currentFlightInfo.currentFlightInfo.line.distance;
    _altitudeMax = currentFlightInfo.currentFlightInfo.model.altitudeMax;
    _maxSpeed = currentFlightInfo.currentFlightInfo.model.speed;

    int modelId = currentFlightInfo.currentFlightInfo.model.id;
    _model = LoadingHandler.Models.GetModelWithId(modelId).Target as APIJSON.BFA_MODEL.Model;
    IsCargo = currentFlightInfo.currentFlightInfo.isCargo;
    // The IATA codes and schedule must be set before the label, gauge, sound and background
    // updates below, because those read IsGoingFlight and CurrentState.
    InitIATACodes(_flightHandler);
    InitFlightTimeInfo(currentFlightInfo.currentFlightInfo.flight);
    UpdateArrivalAndDepartureInfos(currentFlightInfo);
    UpdateFlightStateLabel();
    WebTextureHelper.Instantiate(currentFlightInfo.currentFlightInfo.picturePath, _planeTexture, null).Load();

    RefreshFlightHandlerStatus(currentFlightInfo);
    UpdateDistanceValuesWithSound(currentFlightInfo);
    UpdateCurrentAltitudeAndSpeed(currentFlightInfo);
    RefreshFlightStateBackground();
    RefreshDayNightBackground();
    
    StartUpdateRoutines(currentFlightInfo);
    
    ShowPanel(true);
  }

  /// <summary>
  /// Both routines receive the same flight snapshot. Previous routines are stopped first so a
  /// second response can't double the tick rate.
  /// </summary>
  private void StartUpdateRoutines(APIJSON.AIRCRAFTS.CurrentFlightInfo currentFlightInfo)
  {
    StopUpdateRoutines();
    _secondUpdateRoutine = UpdateSecondsRoutine(currentFlightInfo);
    _minuteUpdateRoutine = UpdateMinutesRoutine(currentFlightInfo);
    
    StartCoroutine(_secondUpdateRoutine);
    StartCoroutine(_minuteUpdateRoutine);
  }

  private void InitFlightTimeInfo(APIJSON.AIRCRAFTS.Flight flight)
  {
    _boarding1 = flight.SystemBoarding1;
		_takeOff1 = flight.SystemTakeOff1;
		_landing1 = flight.SystemLanding1;
		_endOfLanding1 = flight.SystemEndOfLanding1;
		
		_boarding2 = flight.SystemBoarding2;
		_takeOff2 = flight.SystemTakeOff2;
		_landing2 = flight.SystemLanding2;
		_endOfLanding2 = flight.SystemEndOfLanding2;
  }

  /// <summary>
  /// Direction 0 keeps the line's own departure and arrival codes. Any other value swaps them, so
  /// the hub is always the origin of the outbound leg.
  /// </summary>
  private void InitIATACodes(FlightHandler flightHandler)
  {
    bool routeInOrder = flightHandler.direction == 0;
    _hubOriginIATA = routeInOrder ? flightHandler.line.departure.IATA : flightHandler.line.arrival.IATA;
    _routeDestinationIATA = routeInOrder ? flightHandler.line.arrival.IATA : flightHandler.line.departure.IATA;
  }

  /// <summary>
  /// Maps the current phase to a translation key. During Flying the key also depends on the leg:
  /// outbound flight or return flight.
  /// </summary>
  private void UpdateFlightStateLabel()
  {
    string flightStateTransKey = "";
    
    switch (CurrentState)
    {
      case FlightState.Parking:
        flightStateTransKey = ParkingTransKey;
        break;
      case FlightState.Boarding:
        flightStateTransKey = BoardingTransKey;
        break;
      case FlightState.TakeOff:
        flightStateTransKey = TakeOffTransKey;
        break;
      case FlightState.Landing:
        flightStateTransKey = LandingTransKey;
        break;
      case FlightState.Disembark:
        flightStateTransKey = DisembarkTransKey;
        break;
      case FlightState.Flying:
        flightStateTransKey = IsGoingFlight() ? GoingFlightTransKey : ReturnFlightTransKey;
        break;
      case FlightState.PreparationForSecondFlight:
        flightStateTransKey = RefuelingTransKey;
        break;
    }

    _flightStateLabel.text = LocalizationManager.GetTermTranslation(flightStateTransKey);
  }

  /// <summary>
  /// Fills the progress gauge and its two caption labels for the current phase. The tempInfo
  /// argument is not read.
  /// </summary>
  private void UpdateDelayGauge(APIJSON.AIRCRAFTS.CurrentFlightInfo tempInfo)
  {
    float delayPercentage = 0;
    
    // is Flying
    if (!IsGrounded())
    {
      // Airborne case: the gauge shows flight progress. With a 6000 km line at progress 0.25, the
      // labels show 1500 travelled and 4500 remaining. Hours come from AMTools, while minutes are
      // the TimeSpan's Minutes part (0–59).
      float flightProgressPercent = (float) GetFlightProgressPercent();
      delayPercentage = flightProgressPercent;

      double travelledDistance = _distance * flightProgressPercent;

      distanceStartLabel.text = LocalizationManager.GetTermTranslation(FlightProgressStartTransKey)
                                                   .Replace("#TIME", AMTools.TimeBetweenTwoDateHours(_actualTime, TakeOffTime).ToString("00") + ":" + (_actualTime-TakeOffTime).Minutes.ToString("00"))
                                                   .Replace("#DISTANCE", AMTools.FormatNumberWithSeparator((int)travelledDistance, false, false));
      distanceEndLabel.text = LocalizationManager.GetTermTranslation(FlightProgressEndTransKey)
                                                 .Replace("#TIME", AMTools.TimeBetweenTwoDateHours(LandingTime, _actualTime).ToString("00") + ":" + (LandingTime-_actualTime).Minutes.ToString("00"))
                                                 .Replace("#DISTANCE", AMTools.FormatNumberWithSeparator((int)(_distance - travelledDistance), false, false));
    }
    // is boarding or disembarking
    else if (CurrentState == FlightState.Boarding || CurrentState == FlightState.Disembark || CurrentState == FlightState.PreparationForSecondFlight)
    {
      // Timed ground phases: the gauge shows the elapsed fraction of the phase. Boarding from 9:00
      // to 9:40, read at 9:10, gives 1 - 2400/... more precisely 1 - 1800/2400 = 0.25.
      DateTime startTime;
      DateTime endTime;
      if (CurrentState == FlightState.Boarding)
      {
        startTime = BoardingTime;
        endTime = TakeOffTime;
      }
      else if (CurrentState == FlightState.Disembark)
      {
        startTime = LandingTime;
        endTime = EndOfLandingTime;
      }
      else
      {
        // PreparationForSecondFlight spans from the first leg's end of landing to the second
        // boarding. These fields are named directly because IsGoingFlight is already false in this
        // phase.
        startTime = _endOfLanding1;
        endTime = _boarding2;
      }
      
      delayPercentage = 1 - (float) ((GetSecs(endTime) - GetSecs(_actualTime)) / (GetSecs(endTime) - GetSecs(startTime)));
      
      distanceStartLabel.text = AMTools.GetStringFormatedFromDateWithFormat("g", startTime);
      distanceEndLabel.text = AMTools.GetStringFormatedFromDateWithFormat("g", endTime);
    }
    // is preparing for take off
    else
    {
      // Reached only in Parking, because every other grounded phase is handled above.
      distanceStartLabel.text = "";
      distanceEndLabel.text = "";
    }
    
    distanceGauge.gameObject.SetActive(CurrentState != FlightState.Parking);
    _waitingForNextFlightLabel.gameObject.SetActive(CurrentState == FlightState.Parking);
    
    distanceGauge.SetGaugeFill(delayPercentage);
  }

  /// <summary>
  /// Once the aircraft is grounded and the current leg's progress is clamped at 1 (after its
  /// landing), the handler's start percentage is pinned to 1. While parked before the first
  /// boarding, progress is 0 and nothing changes.
  /// </summary>
  private void RefreshFlightHandlerStatus(APIJSON.AIRCRAFTS.CurrentFlightInfo tempInfo)
  {
    if (IsGrounded() && GetFlightProgressPercent() == 1)
    {
      _flightHandler.startPercentage = 1;
    }
  }

  private void UpdateDistanceValuesWithSound(APIJSON.AIRCRAFTS.CurrentFlightInfo tempInfo)
  {
    UpdateDelayGauge(tempInfo);
    UpdateSounds(tempInfo);
  }

  /// <summary>
  /// Picks altitude, speed, tilt and the climb or descent indicator for the current phase, then
  /// prints the altitude truncated to an int. On the ground the altitude stays 0.
  /// </summary>
  private void UpdateCurrentAltitudeAndSpeed(APIJSON.AIRCRAFTS.CurrentFlightInfo tempInfo)
  {
    float currentAltitude = 0;
    // not on ground
    if (!IsGrounded())
    {
      if (CurrentState == FlightState.Landing)
      {
        // SecondsUntilArrival counts down to 0 at touchdown, so the same rising curve read
        // backwards brings altitude and speed down to 0.
        currentAltitude = ComputeCurrentAltitude(A2CoeffAltitudeDescent, SecondsUntilArrival, DescentDurationSec);
        UpdateSpeedPanel(ComputeCurrentSpeed(ExpCoeffSpeedDescent, SecondsUntilArrival, DescentDurationSec));
        SetAircraftAngle(-1);
        ActivateClimbingOrDescentIconAnimation(arrivalAlpha);
      }
      else if (CurrentState == FlightState.TakeOff)
      {
        currentAltitude = ComputeCurrentAltitude(A2CoeffAltitudeClimbing, SecondsSinceTakeOff, ClimbingDurationSec);
        UpdateSpeedPanel(ComputeCurrentSpeed(ExpCoeffSpeedClimbing, SecondsSinceTakeOff, ClimbingDurationSec));
        SetAircraftAngle(1);
        ActivateClimbingOrDescentIconAnimation(departureAlpha);
      }
      else 
      {
        ResetAlphaAnimation(arrivalAlpha);
        ResetAlphaAnimation(departureAlpha);
        currentAltitude = _altitudeMax;
        UpdateSpeedPanel(_maxSpeed);
        SetAircraftAngle(0);
      }
    }
    else // on ground
    {
      ResetAlphaAnimation(arrivalAlpha);
      ResetAlphaAnimation(departureAlpha);
      SetAircraftAngle(0);
      UpdateSpeedPanel(0);
    }

    _previousAltitude = (int) currentAltitude;
    UpdateAltitudePanel(_previousAltitude);
  }

  /// <summary>
  /// Starts the climb or descent indicator only if it is not already running, so calling this every
  /// second doesn't restart it. Starting one indicator resets the other.
  /// </summary>
  private void ActivateClimbingOrDescentIconAnimation(TweenAlpha tweenAlpha)
  {
    TweenAlpha otherTweenAlpha = tweenAlpha == departureAlpha ? arrivalAlpha : departureAlpha;
    if (!tweenAlpha.enabled)
    {
      ResetAlphaAnimation(otherTweenAlpha);
      tweenAlpha.ResetToBeginning();
      tweenAlpha.enabled = true;
      tweenAlpha.PlayForward();
    }
  }

  /// <summary>
  /// Leaves the indicator fully visible and stops its tween.
  /// </summary>
  private void ResetAlphaAnimation(TweenAlpha tweenAlpha)
  {
    tweenAlpha.value = 1;
    tweenAlpha.enabled = false;
  }

  /// <summary>
  /// Altitude is taken as feet. For example, 36000 ft prints as 10972 m after truncation.
  /// </summary>
  private void UpdateAltitudePanel(float altitude)
  {
    altitudeFtLabel.text = AMTools.FormatNumberWithSeparator(altitude) + " ft";
    altitudeMLabel.text = AMTools.FormatNumberWithSeparator((int) (altitude * FeetToMeter)) + " m";
  }

  private void UpdateSpeedPanel(float speed)
  {
    vitesseKmLabel.text = AMTools.FormatNumberWithSeparator(speed) + " km/h";
    vitesseKtsLabel.text = AMTools.FormatNumberWithSeparator((int) (speed * KmhToKts)) + " kts";
  }

  private void UpdateArrivalAndDepartureInfos(APIJSON.AIRCRAFTS.CurrentFlightInfo currentFlightInfo)
  {
    UpdateArrivalAndDepartureAirportTexts(currentFlightInfo.currentFlightInfo.line);
    UpdateArrivalAndDepartureTimeTexts();
  }

  /// <summary>
  /// On the outbound leg the hub city is the departure. On the return leg the two cities are
  /// swapped, and so are the IATA codes.
  /// </summary>
  private void UpdateArrivalAndDepartureAirportTexts(APIJSON.LINE.CurrentFlightLine line)
  {
    if (IsGoingFlight())
    {
      departureName.text = line.hubAirport.city;
      arrivalName.text = line.destinationAirport.city;
    }
    else
    {
      departureName.text = line.destinationAirport.city;
      arrivalName.text = line.hubAirport.city;
    }
    
    arrivalCode.text = IsGoingFlight() ? _routeDestinationIATA : _hubOriginIATA;
    departureCode.text = IsGoingFlight() ? _hubOriginIATA : _routeDestinationIATA;
  }

  private void UpdateArrivalAndDepartureTimeTexts()
  {
    // Departure shows the leg's boarding time and arrival shows its end of landing, each with a
    // day count that UpdateTimeInfoLabel appends only when it is positive.
    UpdateTimeInfoLabel(departureTime, BoardingTime, (int) AMTools.TimeBetweenTwoDateTimeDays(_actualTime, BoardingTime));
    UpdateTimeInfoLabel(arrivalTime, EndOfLandingTime, (int) AMTools.TimeBetweenTwoDateTimeDays(EndOfLandingTime, _actualTime));
  }

  /// <summary>
  /// For example, dayCount 2 gives "&lt;short time&gt; (-2" followed by the WeekDays/D translation
  /// and ")".
  /// </summary>
  private void UpdateTimeInfoLabel(UILabel label, DateTime time, int dayCount)
  {
    label.text = time.ToShortTimeString();
    if ( dayCount > 0 )
    {
      label.text += " (-" + dayCount + LocalizationManager.GetTermTranslation(WeekDayTransKey) + ")";
    }
  }

  private void RefreshAircraftPosition()
  {
    latitudeLabel.text = LocalizationManager.GetTermTranslation(LatitudeTransKey).Replace("#VALUE", _flightHandler.actualCoord.north.ToString());
    longitudeLabel.text = LocalizationManager.GetTermTranslation(LongitudeTransKey).Replace("#VALUE", _flightHandler.actualCoord.east.ToString());
  }


  /// <summary>
  /// Each tick adds one simulated second and waits 1/multiplier real seconds, so multiplier 4 gives
  /// 0.25 s per tick. Phase visuals refresh only when the phase changes. _previousState starts at
  /// Parking, the enum default, so the first tick refreshes again unless the aircraft is parked.
  /// </summary>
  private IEnumerator UpdateSecondsRoutine(APIJSON.AIRCRAFTS.CurrentFlightInfo tempInfo)
  {
    while (true)
    {
      if (_firstRunSeconds)
      {
        _firstRunSeconds = false;
      }
      else
      {
        yield return new WaitForSeconds(1f / AuthenticatedUser.Instance.multiplier);
      }

      _actualTime = _actualTime.AddSeconds(1);

      if (!IsGrounded())
      {
        // Position labels change only while airborne.
        RefreshAircraftPosition();
      }

      RefreshFlightHandlerStatus(tempInfo);
      UpdateCurrentAltitudeAndSpeed(tempInfo);

      if (CurrentState != _previousState)
      {
        UpdateFlightStateLabel();
        RefreshFlightStateBackground();
        _previousState = CurrentState;
      }
    }
  }

  /// <summary>
  /// Slower refresh of the gauge and the day/night tint. With multiplier 1 or less it waits
  /// 20/multiplier seconds, so 0.5 gives 40 s. Above 1 it waits a fixed 1 s.
  /// </summary>
  private IEnumerator UpdateMinutesRoutine(APIJSON.AIRCRAFTS.CurrentFlightInfo tempFlightinfo)
  {
    while(true)
    {
      if (_firstRunMinute)
      {
        _firstRunMinute = false;
      }
      else if (AuthenticatedUser.Instance.multiplier <= 1)
      {
        yield return new WaitForSeconds(20f / AuthenticatedUser.Instance.multiplier);
      }
      else
      {
        yield return new WaitForSeconds(1f);
      }
      
      UpdateDelayGauge(tempFlightinfo);
      RefreshDayNightBackground();
    }
  }

  /// <summary>
  /// The iterator fields are not cleared after stopping, so calling this again only re-stops
  /// routines that have already ended.
  /// </summary>
  private void StopUpdateRoutines()
  {
    if (_secondUpdateRoutine != null)
    {
      StopCoroutine(_secondUpdateRoutine);
    }

    if (_minuteUpdateRoutine != null)
    {
      StopCoroutine(_minuteUpdateRoutine);
    }
  }

  /// <summary>
  /// Unix-epoch seconds, used wherever the code needs fractional ratios or second offsets between
  /// times.
  /// </summary>
  private static double GetSecs(DateTime date)
  {
    return AMTools.ConvertToUnixTimestampSeconds(date);
  }

  /// <summary>
  /// Ratio of time since take-off to the leg's total flight time, clamped to 0..1. For a leg from
  /// 10:00 to 14:00, a read at 11:00 gives 0.25.
  /// </summary>
  private double GetFlightProgressPercent()
  {
    double a = GetSecs(_actualTime);
    double departureSecs = GetSecs(TakeOffTime);
    double arrivalSecs = GetSecs(LandingTime);

    return Mathf.Clamp((float) ((a - departureSecs) / (arrivalSecs - departureSecs)), 0, 1);
  }

  /// <summary>
  /// Quadratic from 0 at seconds 0 to the cruise altitude at seconds == phaseDurationSec, because
  /// a1 is chosen so that a2·T² + a1·T = 36000. Climbing with T = 1200 gives a1 = 43.32, and at t =
  /// 600 the result is 21996/36000 ≈ 0.61 of cruise. With a 40000 ft maximum (36000 cruise) that is
  /// 21996 ft.
  /// </summary>
  private int ComputeCurrentAltitude(float a2, float seconds, float phaseDurationSec)
  {
    int altitude = (int) (_altitudeMax * CruisingAltitudeCoeff);
    float a1 = (36000 / phaseDurationSec) - (a2 * phaseDurationSec);
    float a0 = 0;

    return (int) ((a2 * seconds * seconds + a1 * seconds + a0) * altitude / 36000);
  }

  /// <summary>
  /// Speed is maxSpeed·(1 − e^(a·s/T)). While climbing (a = −20) it reaches about 86% of maxSpeed
  /// after a tenth of the phase and about 100% at the end. The value is 0 when s is 0.
  /// </summary>
  private int ComputeCurrentSpeed(float a, float seconds, float phaseDurationSec)
  {
    float exp = a * seconds / phaseDurationSec;
    return (int) ((int) _maxSpeed * (1 - Math.Exp(exp)));
  }

  /// <summary>
  /// The instant equal to _endOfLanding1 still counts as outbound. Parking before the first
  /// boarding also counts as outbound, and everything from PreparationForSecondFlight on counts as
  /// return.
  /// </summary>
  private bool IsGoingFlight()
  {
    return _actualTime <= _endOfLanding1;
  }
  
  /// <summary>
  /// Grounded means Parking, Boarding, Disembark or PreparationForSecondFlight.
  /// </summary>
  private bool IsGrounded()
  {
    FlightState state = CurrentState;
    return state != FlightState.Flying && state != FlightState.TakeOff && state != FlightState.Landing;
  }

  /// <summary>
  /// Called only from the response handler, so the announcement follows the phase at opening time.
  /// Parking and PreparationForSecondFlight set nothing.
  /// </summary>
  private void UpdateSounds(APIJSON.AIRCRAFTS.CurrentFlightInfo tempInfo)
  {
    switch (CurrentState)
    {
      case FlightState.Boarding:
        PlaySound(PreparingForDepartureSound);
        return;
      case FlightState.Flying:
        PlaySound(FlyingSound, false);
        return;
      case FlightState.TakeOff:
      case FlightState.Landing:
        PlaySound(TurnOffPhoneSound);
        return;
      case FlightState.Disembark:
        PlaySound(ReachedDestinationSound);
        return;
    }
  }

  /// <summary>
  /// Switches the audio manager to lobby music mode and sets the announcement parameter.
  /// "transition" is set to 1 first unless transition is false, as it is for Flying.
  /// </summary>
  private void PlaySound(float param, bool transition = true)
  {
    AudioManager.Instance.SetLobbyMusicMode(true);
    if (transition)
    {
      AudioManager.Instance.SetCurrentThemeParamValue("transition", 1);
    }
    AudioManager.Instance.SetCurrentThemeParamValue("detailAnnounce", param);
  }

  /// <summary>
  /// When the sampled alpha differs from the last tweened one, the sky gradients, aircraft and
  /// cloud colours, and both night textures tween over one second. Otherwise only the night
  /// textures are set directly. _previousAlpha starts at 0, so a first reading of 0 sets the
  /// textures without a tween.
  /// </summary>
  private void SetBackgroundColor(float currentAlphaPosition)
  {
    if (_currentAlpha != _previousAlpha)
    {
      DOTween.To(() => _skyBackgroundSprite.gradientTop, 
                 x => _skyBackgroundSprite.gradientTop = x, 
                 topGradient.Evaluate(currentAlphaPosition), 
                 TransitionToStateBackgroundSec);
      
      DOTween.To(() => _skyBackgroundSprite.gradientBottom, 
                 x => _skyBackgroundSprite.gradientBottom = x, 
                 bottomGradient.Evaluate(currentAlphaPosition), 
                 TransitionToStateBackgroundSec);
      
      DOTween.To(() => _planeTexture.color, 
                 x => _planeTexture.color = x,
                 _aircraftAndCloudsColor.Evaluate(currentAlphaPosition), 
                 TransitionToStateBackgroundSec);


      DOTween.To(() => _cloudBack.color,
                 x => _cloudBack.color = x,
                 _aircraftAndCloudsColor.Evaluate(currentAlphaPosition),
                 TransitionToStateBackgroundSec);

      DOTween.To(() => _cloudFront.color,
                 x => _cloudFront.color = x,
                 _aircraftAndCloudsColor.Evaluate(currentAlphaPosition),
                 TransitionToStateBackgroundSec);
      
      DOTween.To(() => _flightStateNightTexture.alpha, 
                 x => _flightStateNightTexture.alpha = x, 
                 currentAlphaPosition, 
                 TransitionToStateBackgroundSec);
      
      DOTween.To(() => _aircraftLandedNightTexture.alpha, 
                 x => _aircraftLandedNightTexture.alpha = x, 
                 currentAlphaPosition, 
                 TransitionToStateBackgroundSec);

      _previousAlpha = _currentAlpha;
    }
    else
    {
      _flightStateNightTexture.alpha = currentAlphaPosition;
      _aircraftLandedNightTexture.alpha = currentAlphaPosition;
    }
  }

  private void RefreshDayNightBackground()
  {
    _currentAlpha = GetAlphaOnAircraftPosition();
    SetBackgroundColor(_currentAlpha);
  }
  
  /// <summary>
  /// Clouds move only while airborne. The background choice follows in RefreshBackgroundTexture.
  /// </summary>
  private void RefreshFlightStateBackground()
  {
    EnableCloudsAnimation(!IsGrounded());
    RefreshBackgroundTexture();
  }

  /// <summary>
  /// When grounded, both cloud tweens are also rewound to their start positions.
  /// </summary>
  private void EnableCloudsAnimation(bool isActive)
  {
    _cloudBackTweener.enabled = isActive;
    _cloudFrontTweener.enabled = isActive;

    if (IsGrounded())
    {
      _cloudBackTweener.ResetToBeginning();
      _cloudFrontTweener.ResetToBeginning();
    }
  }

  /// <summary>
  /// Any running background coroutine is stopped first, so two grounded animations never run at the
  /// same time. The sky shows while airborne and the ground object shows otherwise.
  /// </summary>
  private void RefreshBackgroundTexture()
  {
    if (_backgroundStateAnimation != null)
    {
      StopCoroutine(_backgroundStateAnimation);
    }
    
    ShowSky(!IsGrounded());
    
    if (IsGrounded())
    {
      _backgroundStateAnimation = StartCoroutine(ChangeFlightStateBackgroundAnimation());
    }
    else
    {
      ShowAircraft(true);
    }
  }

  private void ShowSky(bool show)
  {
    _skyBackgroundSprite.gameObject.SetActive(show);
    _groundedStatesBackgroundObject.SetActive(!show);
  }

  private void ShowAircraft(bool show)
  {
    _aircraftTextureContainer.alpha = show ? 1 : 0;
  }

  /// <summary>
  /// Landed picture fully visible, phase background hidden.
  /// </summary>
  private void ShowAircraftGrounded()
  {
    ShowAircraft(true);
    _aircraftLandedBackground.alpha = 1;
    _flightStateBackground.alpha = 0;
  }
  
  /// <summary>
  /// Immediate switch to the phase background, hiding the plane when the texture asks for that.
  /// </summary>
  private void ShowFlightStateBackground(FlightRadarTexture flightRadarTexture)
  {
    ApplyFlightRadarTextureOnBackground(flightRadarTexture);
    ShowAircraft(flightRadarTexture.ShowPlaneTexture);
    _aircraftLandedBackground.alpha = 0;
    _flightStateBackground.alpha = 1;
  }

  /// <summary>
  /// First grounded phase since Init: the landed picture is shown. If the phase texture differs, it
  /// is loaded behind the picture and the routine waits 1 s. Then it crossfades to the phase
  /// background over 1 s, fading the plane out when the texture hides it. Later grounded phases
  /// switch without animation.
  /// </summary>
  private IEnumerator ChangeFlightStateBackgroundAnimation()
  {
    FlightRadarTexture newBackgroundTexture = GetBackgroundTexture();
    if (!_alreadyShownPlaneGroundedTransition)
    {
      ShowAircraftGrounded();
      
      if (newBackgroundTexture != _aircraftLandedTexture)
      {
        ApplyFlightRadarTextureOnBackground(newBackgroundTexture);
        yield return new WaitForSeconds(1);
      }
    
      DOTween.To(() => _aircraftLandedBackground.alpha,
                 x => _aircraftLandedBackground.alpha = x,
                 0,
                 FadeTransitionToStateBackgroundSec);

      DOTween.To(() => _flightStateBackground.alpha,
                 x => _flightStateBackground.alpha = x,
                 1,
                 FadeTransitionToStateBackgroundSec);
      
      if (!newBackgroundTexture.ShowPlaneTexture)
      {
        DOTween.To(() => _aircraftTextureContainer.alpha,
                   x => _aircraftTextureContainer.alpha = x,
                   0,
                   FadeTransitionToStateBackgroundSec);
      }

      _alreadyShownPlaneGroundedTransition = true;
    }
    else
    {
      ShowFlightStateBackground(newBackgroundTexture);
    }
  }

  private void ApplyFlightRadarTextureOnBackground(FlightRadarTexture flightRadarTexture)
  {
    ApplyTextureOnBackground(flightRadarTexture.DayTexture, _flightStateDayTexture);
    ApplyTextureOnBackground(flightRadarTexture.NightTexture, _flightStateNightTexture);
  }

  /// <summary>
  /// Chooses the HD or SD version of a texture from AMTools.IsHd.
  /// </summary>
  private void ApplyTextureOnBackground(FlightRadarTexture.Texture2DSDHD texture2DSDHD, UITexture uiTexture)
  {
    uiTexture.mainTexture = AMTools.IsHd ? texture2DSDHD.HD : texture2DSDHD.SD;
  }

  /// <summary>
  /// Looks up the texture by phase and cargo flag, falling back to the landed texture when the
  /// lookup returns null.
  /// </summary>
  private FlightRadarTexture GetBackgroundTexture()
  {
    FlightRadarTexture backgroundTexture = _backgroundTextures.GetTexture(CurrentState, IsCargo);

    if (backgroundTexture != null)
    {
      return backgroundTexture;
    }
    
    return _aircraftLandedTexture;
  }

  /// <summary>
  /// Returns early when the tilt is unchanged, so the per-second call doesn't rewrite the tweeners.
  /// For a descent (-1), the front cloud runs from (466, 130) to (-466, 170) and the plane is
  /// rotated by -2°.
  /// </summary>
  private void SetAircraftAngle(int value)
  {
    if (value == _aircraftAngle) return;
    _aircraftAngle = value;
    
    switch (value)
    {
      case -1:
        _planeTexture.transform.localRotation = Quaternion.Euler(0, 0, -2);
        _cloudFrontTweener.from = new Vector3(CloudFrontTweenerFromOrigin.x, CloudFrontTweenerFromOrigin.y - 20, 0);
        _cloudFrontTweener.to = new Vector3(CloudFrontTweenerToOrigin.x, CloudFrontTweenerToOrigin.y + 20, 0);
        _cloudBackTweener.from = new Vector3(CloudBackTweenerFromOrigin.x, CloudBackTweenerFromOrigin.y - 20, 0);
        _cloudBackTweener.to = new Vector3(CloudBackTweenerToOrigin.x, CloudBackTweenerToOrigin.y + 20, 0);
        return;
      case 0:
        _planeTexture.transform.localRotation = Quaternion.Euler(0, 0, 0);
        _cloudFrontTweener.from = CloudFrontTweenerFromOrigin;
        _cloudFrontTweener.to = CloudFrontTweenerToOrigin;
        _cloudBackTweener.from = CloudBackTweenerFromOrigin;
        _cloudBackTweener.to = CloudBackTweenerToOrigin;
        return;
      case 1:
        _planeTexture.transform.localRotation = Quaternion.Euler(0, 0, 3);
        _cloudFrontTweener.from = new Vector3(CloudFrontTweenerFromOrigin.x, CloudFrontTweenerFromOrigin.y + 20, 0);
        _cloudFrontTweener.to = new Vector3(CloudFrontTweenerToOrigin.x, CloudFrontTweenerToOrigin.y - 20, 0);
        _cloudBackTweener.from = new Vector3(CloudBackTweenerFromOrigin.x, CloudBackTweenerFromOrigin.y + 20, 0);
        _cloudBackTweener.to = new Vector3(CloudBackTweenerToOrigin.x, CloudBackTweenerToOrigin.y - 20, 0);
        return;
    }
  }

  /// <summary>
  /// The handler's coordinate is mapped to planisphere pixels, shifted by half the planisphere
  /// size, and rescaled into alpha-map pixels. It is then offset horizontally by
  /// NightShiftHandler's division times the map width. Each axis is wrapped only once, by the fixed
  /// amounts 64 and 128, before the pixel's alpha is read. That alpha drives the gradients and the
  /// night texture opacity.
  /// </summary>
  private float GetAlphaOnAircraftPosition()
  {
    var pos = _flightHandler.actualCoord.GetTextureCoordinates(PlanisphereWidth, PlanisphereHeight);
    pos += new Vector2(PlanisphereWidth / 2, PlanisphereHeight / 2);

    pos.x = (0 + (pos.x - (PlanisphereWidth)) * NightMapAlphaTexture.width / PlanisphereWidth);
    pos.y = (0 + (pos.y - (PlanisphereHeight)) * NightMapAlphaTexture.height / PlanisphereHeight);

    pos.x = pos.x + NightShiftHandler.instance.division * NightMapAlphaTexture.width;

    if (pos.y > 64)
      pos.y -= 64;
    else if (pos.y < 0)
      pos.y += 64;

    if (pos.x > 128)
      pos.x -= 128;
    else if (pos.x < 0)
      pos.x += 128;

    return NightMapAlphaTexture.GetPixel((int) pos.x, (int) pos.y).a;
  }

  /// <summary>
  /// AircraftId must be a numeric string, because int.Parse throws a FormatException otherwise. The
  /// detail popup opens before this panel closes.
  /// </summary>
  public void GoToAircraftDetailPage()
  {
    Hashtable index = new Hashtable();
    index.Add("id", int.Parse(AircraftId));

    PopupOpener.HashOpenAircraftDetails(index);
    Close();
  }
}
