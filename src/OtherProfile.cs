/*
 * Shows another player's airline profile. Open stores the airline id and shows a full-screen
 * loader, then subscribes to both the info-result and bad-connection events before requesting.
 * Whichever event fires first unsubscribes both handlers, so retries never stack them. On a good
 * result the base class handles the airline, the parent Profile switches to its competitor tab,
 * and the report button and help text are set. Reporting hides the map lines while its popup is
 * open, and a successful report updates the local counters so the button refreshes without another
 * request.
 */
using System;
using APIJSON.AIRLINE;
using Helper;
using I2.Loc;
using UnityEngine;

public class OtherProfile : UserProfile
{
    [SerializeField] private UIWidget _root;
    [Header("Reporting")]
    [SerializeField] private UIElementToggler _reportToggler;
    [SerializeField] private UILabel _reportLabel;
    /// <summary>
    /// Airline id kept from Open so a retry from the connection error popup requests the same
    /// airline.
    /// </summary>
    private int _id;

    public void Open(int id)
    {
        _id = id;
        _root.alpha = 1;
        RequestAirlineInfos();
    }

    private void RequestAirlineInfos()
    {
        // Loader request
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        AM.API.User.OnBadConnection += OnBadConnection;
        AM.API.Airline.OnAirlineInfoRequestFinished += AirlineOnAirlineInfoRequestFinished;
        AM.API.Airline.RequestAirlineInfo(_id);
    }

    private void OnBadConnection()
    {
        // Removing both handlers here means the retry, which calls RequestAirlineInfos again, adds
        // each handler only once.
        AM.API.Airline.OnAirlineInfoRequestFinished -= AirlineOnAirlineInfoRequestFinished;
        AM.API.User.OnBadConnection -= OnBadConnection;

        // Close loader request
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        //Internet
        ErrorPopup.DisplayConnectionError(RequestAirlineInfos);
    }

    public void OpenReport()
    {
        ReportPlayer.OnReportFinished += OnReportFinished;
        linesHandler.gameObject.SetActive(false);
        // The map lines come back through this close action even when the popup is closed without
        // finishing a report.
        HomePopupManager.ReportPlayer().AddCloseAction(DisplayMap);
        StartCoroutine(OpenReportPlayer());
    }

    private void DisplayMap()
    {
        linesHandler.gameObject.SetActive(true);
    }
    private void OnReportFinished(bool success)
    {
        DisplayMap();
        if (success)
        {
            // Counters are changed locally to mirror the report; for example, reportsLeft 1
            // becomes 0, so SetReport below disables the button.
            _airline.profile.reporting.reportsLeft--;
            _airline.profile.reporting.alreadyReported = true;
        }
        SetReport(_airline);
    }
    private System.Collections.IEnumerator OpenReportPlayer()
    {
        ReportPlayer popup = HomePopupManager.ReportPlayer();
        popup.Prepare(_airline);
        yield return null;
        popup.Open("");
    }
    protected override void AirlineOnAirlineInfoRequestFinished(Airline airline)
    {
        AM.API.Airline.OnAirlineInfoRequestFinished -= AirlineOnAirlineInfoRequestFinished;
        AM.API.User.OnBadConnection -= OnBadConnection;

        // Loader exit
        if (airline.status == 0)
        {
            // A status of 0 is treated as a server error and the profile is not shown, but the
            // loader is still ended below.
            ErrorPopup.DisplayErrorFromServer(airline);
        }
        else
        {
            base.AirlineOnAirlineInfoRequestFinished(airline);
            ((Profile)Parent).OpenCompetitor();

            SetReport(airline);
            SetHelp(airline.profile.name);
        }
        // Runs on both branches, so the loader never stays up after a result.
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    private void SetHelp(string name)
    {
        var helpTranslationKeys = new System.Collections.Generic.List<string> { LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/OtherPlayer/Help").Replace("#USER", name) };
        SimpleHeaderInfo.SetHelpTranslationKeys(helpTranslationKeys);
    }

    public void OpenMail()
    {
        LeftOverlayPanelManager.Instance.CloseIfOpened();
        MailManager.Instance.ContactCompetitor(_airline.profile.id, _airline.profile.pseudo, GetCompanyName());
    }

    private void SetReport(Airline airline)
    {
        // Reporting is allowed only if the player is not banned from reporting, has not already
        // reported this airline and has reports left.
        var isAvailable = !airline.profile.reporting.isBannedReporting &&
                     !airline.profile.reporting.alreadyReported && airline.profile.reporting.reportsLeft > 0;
        _reportToggler.Enable(isAvailable);

        // The label shows the remaining count even when the button is disabled.
        _reportLabel.text = LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/OtherPlayer/Report/Button").Replace("#COUNT", airline.profile.reporting.reportsLeft.ToString());
    }
}
