/*
 * Confirmation popup for reporting another airline, where the player ticks reasons before sending.
 * Prepare stores the company id, binds the buttons and close action, and fills the reason slots
 * from the profile's reporting options. It also builds the header text with the company name.
 * ConfirmReport subscribes to the API's success and failure events, sends the report and shows a
 * full-screen loader. The close action unsubscribes, ends the loader and raises the static
 * OnReportFinished with the outcome.
 */
using System;
using UnityEngine;
using I2.Loc;

public class ReportPlayer : ConfirmationPopup
{
    [SerializeField] private ReportReason[] reportReasonsList;

    private int _companyId;

    public delegate void OnReportFinishedHandler(bool success);

    public static OnReportFinishedHandler OnReportFinished;

    /// <summary>
    /// Set true when the report is sent and back to false on cancel or failure; OnReportFinished
    /// receives it on close.
    /// </summary>
    private bool reportSuccess = false;

    private void ReportFinished(bool success)
    {
        if (OnReportFinished != null) OnReportFinished(success);
    }

    public void Prepare(APIJSON.AIRLINE.Airline node)
    {
        _companyId = node.profile.id;

        SetAction2(CancelReport);
        SetAction2(Close);
        AddCloseAction(OnCloseReportWindow);
        SetAction1(ConfirmReport);

        if (node.profile.reporting != null)
        {
            for (int i = 0; i < node.profile.reporting.options.Length; i++)
            {
                // Each option initializes the reason slot at the same index.
                reportReasonsList[i].Init(node.profile.reporting.options[i]);
            }

            HeaderInfo.HeaderTitleTranslationKey =
                LocalizationManager.GetTermTranslation("MicroPopup/ReportPlayer/Desc").Replace(
                    "#COMPANY", node.profile.name);
        }
    }

    private void CancelReport()
    {
        reportSuccess = false;
    }

    public void OnCloseReportWindow()
    {
        AM.API.Airline.OnReportSuccess -= ReportSuccessHandler;
        AM.API.Airline.OnReportFailure -= ReportFailureHandler;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        ReportFinished(reportSuccess);
    }

    /// <summary>
    /// Ends the report flow itself, then shows the server's message.
    /// </summary>
    private void ReportFailureHandler(string responseMessage, int reportsLeft)
    {
        reportSuccess = false;
        OnCloseReportWindow();
        ErrorPopup.DisplayErrorWithContent(responseMessage);
    }

    /// <summary>
    /// reportSuccess stays true, as ConfirmReport set it.
    /// </summary>
    void ReportSuccessHandler(int reportsLeft)
    {
        Close();
    }

    public void ConfirmReport()
    {
        reportSuccess = true;

        // These handlers are added on each confirm and removed in OnCloseReportWindow.
        AM.API.Airline.OnReportSuccess += ReportSuccessHandler;
        AM.API.Airline.OnReportFailure += ReportFailureHandler;
        // The first three reason slots are sent in order as separate flags.
        AM.API.Airline.Report(_companyId, reportReasonsList[0].isChecked, reportReasonsList[1].isChecked,
            reportReasonsList[2].isChecked);
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
    }
}
