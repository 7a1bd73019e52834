/*
 * Sets up one clickable gazette list entry from a company event: title, subtitle, and publish
 * window. The dates are formatted with the user's language culture into the same localized date
 * template that the detail panel uses.
 */
using System.Globalization;
using APIJSON.GAZETTE;
using I2.Loc;
using UnityEngine;

public class GazetteElement : MonoBehaviour
{
    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _subtitle;
    [SerializeField] private UILabel _durationDate;
    [SerializeField] private UIButton _button;
    private CompanyEvent _event;

    public void Init(CompanyEvent companyEvent, EventDelegate.Callback action)
    {
        _event = companyEvent;
        _title.text = companyEvent.title;
        _subtitle.text = companyEvent.subtitle;
        // The delegate is added to the existing onClick list without clearing it, so calling Init
        // twice on one element makes a single click run both actions.
        _button.onClick.Add(new EventDelegate(action));

        string localPref = AMTools.GetUserLanguagePreference();
        CultureInfo ci = CultureInfo.CreateSpecificCulture(localPref);

        _durationDate.text = LocalizationManager.GetTermTranslation("Popup/Gazette/Date")
            .Replace("#STARTDATE", companyEvent.startPublishDate.GetDateTime().ToString("d", ci))
            .Replace("#STARTTIME", companyEvent.startPublishDate.GetDateTime().ToString("HH:mm", ci))
            .Replace("#ENDDATE", companyEvent.endPublishDate.GetDateTime().ToString("d", ci))
            .Replace("#ENDTIME", companyEvent.endPublishDate.GetDateTime().ToString("HH:mm", ci));
    }
}
