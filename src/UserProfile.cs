/*
 * Fills a side panel with an airline's profile: company facts, alliance, passenger and cargo bonus
 * gauges, badges, fleet and a small route map. The airline is cached by
 * AirlineOnAirlineInfoRequestFinished and drawn when Toggle opens the panel. SetValues clears old
 * map lines and then runs each Init step; badges, planes and flight lines are built over several
 * frames by coroutines so large profiles don't stall one frame. LoadFlights feeds each line both
 * to the small map and to the big map popup, and stores the line and hub counts that OpenBigMap
 * later passes on.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using static AM; // AM is the API root class
using APIJSON;
using DG.Tweening;
using System.Collections.Generic;
using I2.Loc;
using Helper;
using Airline = APIJSON.AIRLINE.Airline;
using Badge = APIJSON.AIRLINE.Badge;
using Fleet = APIJSON.AIRLINE.Fleet;
using AircraftProfile = APIJSON.AIRLINE.AircraftProfile;
using CargoStats = APIJSON.AIRLINE.CargoStats;
using PassengerStats = APIJSON.AIRLINE.PassengerStats;
using Flights = APIJSON.AIRLINE.Flights;

public class UserProfile : SideOverlayCat
{
    /// <summary>
    /// The translated term has a #DATE token that InitCompany replaces with the short-format
    /// creation date.
    /// </summary>
    const string AirlineCreationKey = "MenuRoot/Overlay/SidePanel/MyProfile/CreationDate";

    [Header("Main Panel")] [SerializeField]
    private UIScrollView _uiScrollView;

    [SerializeField] UITable _mainTable;

    [Header("Company Informations")] [SerializeField]
    ProfilePicture profilePicture;

    [SerializeField] UILabel companyName;
    [SerializeField] UILabel _creationDateLabel;
    [SerializeField] UILabel userName;
    [SerializeField] UILabel ranking;
    [SerializeField] UIWidget allianceParent;
    [SerializeField] UILabel allianceName;
    [SerializeField] UILabel allianceRanking;
    [SerializeField] UILabel hubCount;
    [SerializeField] UILabel lineCount;
    [SerializeField] UILabel aircraftCount;
    [SerializeField] UILabel balance;
    [SerializeField] UILabel valorization;
    [SerializeField] UITexture _badgeTexture;

    [Header("Passenger Bonus")] [SerializeField]
    private UIGauge distraction;

    [SerializeField] private UIGauge priceAttractiveness;
    [SerializeField] private UIGauge punctuality;
    [SerializeField] private UIGauge security;
    [SerializeField] private UIGauge comfort;
    [SerializeField] private UIGauge ancRevenue;
    [SerializeField] private UIGauge expenses;
    [SerializeField] private UIDoubleGauge _paxDemand;
    /// <summary>
    /// Gauge scales: the bonuses run against 1000 and expenses against -500, so a negative fee
    /// gives a positive fill; demand uses 5 above zero and -101 below.
    /// </summary>
    private const float MaxBonus = 1000;
    private const float MaxExpenses = -500;
    private const float MaxDemand = 5;
    private const float MinDemand = -101;

    [Header("Cargo Bonus")] [SerializeField]
    private UIGauge cargoSpeed;

    [SerializeField] private UIGauge cargoOffer;

    [Header("Badges")] [SerializeField] private GameObject _badgePanel;
    [SerializeField] private GameObject _badgeItemPrefab;
    [SerializeField] private Helper.Grid _badgesGrid;

    [Header("Planes")] [SerializeField] private GameObject planePrefab;
    [SerializeField] private Helper.Grid planesGrid;

    [Header("Map")] [SerializeField] private UITexture earthMap;
    [SerializeField] protected LinesHandler linesHandler;
    /// <summary>
    /// Set only by AirlineOnAirlineInfoRequestFinished; Toggle draws from whatever was cached last.
    /// </summary>
    protected Airline _airline;
    /// <summary>
    /// Written at the end of LoadFlights and read by OpenBigMap.
    /// </summary>
    private int _lineCount;
    private int _hubCount;

    public override void Toggle(bool isActive)
    {
        base.Toggle(isActive);
        // Opening rebuilds everything from the cached airline; closing clears both maps' lines.
        if (isActive)
            SetValues(_airline);
        else
            DestroyLines();
    }

    /// <summary>
    /// Clears the lines on the panel map and the lines held by the big map popup.
    /// </summary>
    private void DestroyLines()
    {
        linesHandler.ClearLines();
        HomePopupManager.BigMapPopup().Clear();
    }

    private void SetValues(Airline airline)
    {
        if (_uiScrollView != null) _uiScrollView.ResetPosition();
        APIJSON.AIRLINE.Profile profile = airline.profile;

        // Old lines are cleared before LoadFlights adds new ones, so reopening the panel does not
        // stack routes from the previous airline.
        DestroyLines();

        InitCompany(profile);
        InitAlliance(profile);
        InitPassengerBonus(profile.passengerStats);
        InitCargoBonus(profile.cargoStats);
        InitPlanes(profile.fleet);
        StartCoroutine(LoadFlights(profile));
        SetProfilePicture(profile);
        InitBadges(profile.badges, profile.badgeId);
        // Runs before the badge and plane coroutines finish, so it places the table using the rows
        // already present.
        if (_mainTable != null) _mainTable.Reposition();
    }

    public void DisplayProfilePicture()
    {
        SetProfilePicture(_airline.profile);
    }

    public string GetCompanyName()
    {
        return companyName.text;
    }

    void SetProfilePicture(APIJSON.AIRLINE.Profile profile)
    {
        profilePicture.Initialize(profile.stars, profile.picture);
    }

    protected virtual void AirlineOnAirlineInfoRequestFinished(Airline airline)
    {
        _airline = airline;
    }

    private void InitBadges(Badge[] badges, int currentBadge)
    {
        _badgesGrid.Clear();
        // A null or empty badge list hides both the current badge image and the badge panel, and
        // no badge items are created.
        bool isActive = !AMTools.IsNullEmpty(badges);
        _badgeTexture.gameObject.SetActive(isActive);
        _badgePanel.gameObject.SetActive(isActive);
        if (isActive)
        {
            InitCurrentBadgeTexture(badges, currentBadge);
            StartCoroutine(CreateBadges(badges, currentBadge));
        }
    }

    private void InitCurrentBadgeTexture(Badge[] badges, int currentBadge)
    {
        // If the selected badge id is not in the list, only the current badge image is hidden; the
        // grid is still filled.
        Badge badge = badges.FirstOrDefault(x => x.id == currentBadge);
        if (badge == null)
        {
            _badgeTexture.gameObject.SetActive(false);
            return;
        }

        WebTextureHelper.Instantiate(badge.picture, _badgeTexture).Load();
    }

    /// <summary>
    /// One badge item per frame; sorting waits until every item is added.
    /// </summary>
    IEnumerator CreateBadges(Badge[] badges, int currentBadgeId)
    {
        for (int i = 0; i < badges.Length; i++)
        {
            Badge badge = badges[i];
            _badgesGrid.AddGameObject<BadgeElement>(_badgeItemPrefab).Key.Init(badge, badge.id == currentBadgeId,
                _uiScrollView);
            yield return null;
        }

        _badgesGrid.Sort();
    }

    private void InitPlanes(Fleet fleet)
    {
        planesGrid.Clear();
        StartCoroutine(CreatePlanes(fleet));
    }

    /// <summary>
    /// One aircraft item per frame; after sorting, every item found under the grid gets EndLoading.
    /// </summary>
    IEnumerator CreatePlanes(Fleet fleet)
    {
        for (int i = 0; i < fleet.profile.Length; i++)
        {
            AircraftProfile aircraftProfile = fleet.profile[i];
            planesGrid.AddGameObject<ProfileAircraft>(planePrefab).Key.Init(aircraftProfile.filePath,
                aircraftProfile.aircraft.model, aircraftProfile.aircraft.category.ToString(),
                "x" + aircraftProfile.aircraft.count);
            yield return null;
        }

        planesGrid.Sort();
        ShowPlanesItemsAfterLoading();
    }

    private void ShowPlanesItemsAfterLoading()
    {
        foreach (var planeItem in planesGrid.G_Grid.transform.GetComponentsInChildren<ProfileAircraft>())
        {
            planeItem.EndLoading();
        }
    }

    private void InitCargoBonus(CargoStats cargoStats)
    {
        FillGauge(cargoSpeed, cargoStats.delivery, MaxBonus);
        FillGauge(cargoOffer, cargoStats.attractivity, MaxBonus);
    }

    void InitPassengerBonus(PassengerStats passengerStats)
    {
        FillGauge(distraction, passengerStats.fun, MaxBonus);
        FillGauge(priceAttractiveness, passengerStats.attractivity, MaxBonus);
        FillGauge(punctuality, passengerStats.punctuality, MaxBonus);
        FillGauge(security, passengerStats.security, MaxBonus);
        FillGauge(comfort, passengerStats.comfort, MaxBonus);
        FillGauge(ancRevenue, passengerStats.auxiliary, MaxBonus);
        FillGauge(expenses, passengerStats.fee, MaxExpenses);
        FillPaxDemandGauge(passengerStats.paxDemand);
    }

    private void FillGauge(UIGauge gauge, float value, float max)
    {
        // Fill is a percentage of the scale: a fee of -250 against -500 gives 50 with the text
        // "-250 / -500".
        gauge.SetGaugeFill(Mathf.Abs(value / max) * 100, value + " / " + max);
    }

    private void FillPaxDemandGauge(int value)
    {
        // The sign picks both the scale and the side: 3 gives 3 / 5 = 60%, and -50 gives about
        // 49.5% against -101.
        bool isPositive = value >= 0;
        float max = isPositive ? MaxDemand : MinDemand;
        // Passes a fill of 0 with the inverted sign flag before the real fill, for the side
        // opposite to this value.
        _paxDemand.SetGaugeFill(0, !isPositive);
        _paxDemand.SetGaugeFill(Mathf.Abs(value / max) * 100, isPositive, value + "% / " + max + "%");
    }

    private void InitAlliance(APIJSON.AIRLINE.Profile profile)
    {
        // A missing alliance or id -1 counts as no alliance: the block is dimmed to a quarter
        // alpha and shows dashes.
        if (profile.alliance != null && profile.alliance.id != -1)
        {
            allianceParent.alpha = 1;
            allianceName.text = profile.alliance.name;
            allianceRanking.text = profile.alliance.rank.ToString();
        }
        else
        {
            allianceParent.alpha = 0.25f;
            allianceName.text = "-";
            allianceRanking.text = "-";
        }
    }

    private void InitCompany(APIJSON.AIRLINE.Profile profile)
    {
        companyName.text = profile.name;
        userName.text = profile.pseudo;
        ranking.text = profile.rank.ToString();
        hubCount.text = profile.network.hub.count.ToString();
        lineCount.text = profile.network.line.count.ToString();
        aircraftCount.text = profile.fleet.count.ToString();
        balance.text = AMTools.AddCurrencyAndFormat(profile.money);
        valorization.text = AMTools.AddCurrencyAndFormat(profile.valorization);
        // The "d" format gives the short date, put in place of #DATE in the translated term.
        _creationDateLabel.text = LocalizationManager.GetTermTranslation(AirlineCreationKey)
            .Replace("#DATE", AMTools.GetStringFormatedFromDateWithFormat("d", profile.createdAt.GetDateTime()));
    }

    public IEnumerator LoadFlights(APIJSON.AIRLINE.Profile profile)
    {
        Flights[] linesInfo = profile.lines;
        // Ratio between the full planisphere and this map: a 2048-wide planisphere on a 512-wide
        // map gives coef 4 and precision 60 / 4 = 15.
        float coef = (float) FlightsInit.planisphereStatic.width / earthMap.width;
        float precision = 60 / coef;
        // Coordinates are parsed with en-US number rules so a point decimal separator reads the
        // same on every device locale.
        System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
        System.Globalization.NumberFormatInfo pointNumberFormat = culture.NumberFormat;
        BigMapPopup bigMapPopup = HomePopupManager.BigMapPopup();
        bigMapPopup.ResetData();
        linesHandler.ResetData();

        for (int i = 0; i < linesInfo.Length; i++)
        {
            //Read coordinates
            float latitudeStart = float.Parse(linesInfo[i].airports.start.latitude, pointNumberFormat);
            float longitudeStart = float.Parse(linesInfo[i].airports.start.longitude, pointNumberFormat);
            float latitudeEnd = float.Parse(linesInfo[i].airports.end.latitude, pointNumberFormat);
            float longitudeEnd = float.Parse(linesInfo[i].airports.end.longitude, pointNumberFormat);
            string airportStartIATA = linesInfo[i].airports.start.iata;
            string airportEndIATA = linesInfo[i].airports.end.iata;

            Airport startAirport = new Airport(linesInfo[i].airports.start.id,
                new WorldCoordinate(latitudeStart, longitudeStart));
            startAirport.IATA = airportStartIATA;
            Airport endAirport = new Airport(linesInfo[i].airports.end.id,
                new WorldCoordinate(latitudeEnd, longitudeEnd));
            endAirport.IATA = airportEndIATA;
            linesHandler.AddLine(startAirport, endAirport, startAirport.coord, endAirport.coord, precision);
            bigMapPopup.AddLine(startAirport, endAirport);
            if (i % 10 == 0)
                yield return null;
        }

        _hubCount = profile.network.hub.count;
        _lineCount = linesInfo.Length;
        // Drawing happens once, after all lines are added, using the counts just stored.
        linesHandler.DrawLine(coef, earthMap, earthMap.gameObject, false, _lineCount, _hubCount);
    }

    public void OpenBigMap()
    {
        BigMapPopup bigMapPopup = HomePopupManager.BigMapPopup();
        // The panel's lines are hidden while the big map is open; the close action shows them
        // again.
        bigMapPopup.AddCloseAction(ShowLines);
        linesHandler.gameObject.SetActive(false);
        bigMapPopup.Open(_lineCount, _hubCount);
    }

    private void ShowLines()
    {
        linesHandler.gameObject.SetActive(true);
    }
}
