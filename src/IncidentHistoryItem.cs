/*
 * Fills one row of an incidents history list from an Incident: a severity colour on the level
 * sprite, the route as two IATA codes, a localized take-off date and hour, the incident label, and
 * the aircraft wear as a percentage with a colour band. Init is virtual, so subclasses call it
 * first and then fill their own widgets, and the Incident property keeps the record for them.
 */
using UnityEngine;
using Helper;
using APIJSON.MAINTENANCE;

public class IncidentHistoryItem : MonoBehaviour
{
    #region SerializeField

    [SerializeField]
    protected UISprite IncidentLevelSprite;
    [SerializeField]
    private UILabel _lineLabel;
    [SerializeField]
    private UILabel _takeOffTimeLabel;
    [SerializeField]
    private UILabel _incidentDescriptionLabel;
    [SerializeField]
    protected UILabel IncidentPriceLabel;
    [SerializeField]
    protected UISprite wearSprite;
    [SerializeField]
    protected UILabel wearLabel;
    #endregion

    public Incident Incident { get; private set; }

    #region Public Methods
    public virtual void Init(Incident incident)
    {
        Incident = incident;
        // Levels 0 and 1 both count as Minor; a level outside 0 to 3 leaves the sprite as it was.
        if (incident.incidentModel.lvl == 0 || incident.incidentModel.lvl == 1)
            MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, MaintenanceColors.IncidentState.Minor);
        else if (incident.incidentModel.lvl == 2)
            MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, MaintenanceColors.IncidentState.Heavy);
        else if (incident.incidentModel.lvl == 3)
            MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, MaintenanceColors.IncidentState.Fatal);
        _lineLabel.text = incident.flight.line.airportOne.iata + " / " + incident.flight.line.airportTwo.iata;
        System.DateTime takeOffDate = AMTools.GetDateTime(incident.flight.takeOffTime.date);
        // The translated term carries #DATE# and #HOUR# tokens; a 14:05 take-off gives the hour
        // part "14H05".
        _takeOffTimeLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/MaintenanceBookPopup/IncidentsHistory/TakeOffDate").Replace("#DATE#", AMTools.GetStringFormatedFromDateWithFormat("d", takeOffDate)).Replace("#HOUR#", takeOffDate.Hour.ToString("00") + "H" + takeOffDate.Minute.ToString("00"));
        _incidentDescriptionLabel.text = incident.incidentModel.label;
        // Wear is read as a percent value, so 25 becomes 0.25 and prints in the culture's percent
        // format, such as 25.00 %.
        wearLabel.text = ((double)incident.flight.aircraft.wear * 0.01).ToString("P");
        // Bands: 0–9 Low, 10–39 Medium, 40–79 High; 80 and above, and negative values, fall
        // through to Ultra.
        if (incident.flight.aircraft.wear >= 0 && incident.flight.aircraft.wear < 10) {
            wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Low);
        }
        else if (incident.flight.aircraft.wear >= 10 && incident.flight.aircraft.wear < 40) {
            wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Medium);
        }
        else if (incident.flight.aircraft.wear >= 40 && incident.flight.aircraft.wear < 80) {
            wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.High);
        }
        else {
            wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Ultra);
        }
    }
    #endregion
}
