/*
 * Shows an animated details panel of dated amounts for maintenance or treasury data. Open sets the
 * title and description, writes dates and amounts into two parallel labels and plays the scale
 * tween forward. Close plays it in reverse and deactivates the object once the tween's duration
 * has passed. In the treasury state, clicking a link in the description opens it in an in-app
 * browser.
 */
using System;
using System.Collections;
// using DatabaseHandler;
using I2.Loc;
using UnityEngine;
using APIJSON.FINANCES;

public class ResumeFinancierDetailsPanelHandler : MonoBehaviour
{

    public UILabel title;
    public UILabel description;
    public UILabel dates;
    public UILabel values;
    public TweenScale tween;
    public enum State
    {
        MAINTENANCE,
        TRESORERIE
    }

    public void Open(State state, SummaryData[] datas, string infos)
    {
        if (state == State.MAINTENANCE)
        {
            title.text = LocalizationManager.GetTermTranslation("Popup/PopupResumeFinancier/DetailsPanel/Title/Maintenance");
        } else {
            title.text =  LocalizationManager.GetTermTranslation("Popup/PopupResumeFinancier/DetailsPanel/Title/TresoStruct");
            // Removing before adding keeps a single click handler when the panel is opened
            // repeatedly.
            description.GetComponent<UIEventListener>().onClick -= OnDescriptionClick;
            description.GetComponent<UIEventListener>().onClick += OnDescriptionClick;
        }
        description.text = infos;
        SetDatas(datas);
        gameObject.SetActive(true);
        tween.PlayForward();
        AM.API.Agenda.RequestAgendaEndedObjectives();
    }

    private void OnDescriptionClick(GameObject a)
    {
        string url = description.GetComponent<UILabel>().GetUrlAtPosition(UICamera.lastHit.point);
        if(!string.IsNullOrEmpty(url))
            OpenWebView(url);
    }

    private void SetDatas(SummaryData[] datas)
    {
        dates.text = string.Empty;
        values.text = string.Empty;
        for(int i = 0; i < datas.Length; i++)
        {
            SummaryData data = datas[i];
            string dateSeparator = string.Empty;
            string valueSeparator = string.Empty;
            // Newlines go only between entries, so line i of dates lines up with line i of values
            // and neither label ends with a blank line.
            if (i != 0)
            {
                dateSeparator += "\n";
                valueSeparator += "\n";
            }
            DateTime d = AMTools.GetDateTime(data.date.date);
            // Day/month/year without zero padding.
            dates.text += dateSeparator + d.Day + "/" + d.Month + "/" + d.Year;
            values.text += valueSeparator + AMTools.FormatNumberWithSeparator(data.amount) + " $";
        }
    }

    public void Close()
    {
        tween.PlayReverse();
        // Deactivation waits for the reverse tween so the closing animation can finish.
        StartCoroutine(CloseRoutine());
    }

    public IEnumerator CloseRoutine()
    {
        yield return new WaitForSeconds(tween.duration);
        gameObject.SetActive(false);
    }

    public void OpenWebView(string link)
    {
        // Configures the browser bar with a fixed title, back text and colours.
        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
        options.displayURLAsPageTitle = false;
        options.backButtonText = "Back";
        options.pageTitle = "Help";
        options.barBackgroundColor = "#BFCBE9";
        options.textColor = "#000000";
        var parameters = DatabaseHandler.Database.SelectAllFromTable("Parametres","key = 'access_token'");
        if(parameters.Count>0)
        {
            InAppBrowser.OpenURL(link,options);

        }else{

            InAppBrowser.OpenURL(link,options);

        }
    }
}
