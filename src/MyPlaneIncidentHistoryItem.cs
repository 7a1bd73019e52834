/*
 * Adds to the base incident row a localized incident-type label, the cost shown as a negative
 * currency amount, and a category picture loaded from the web.
 */
using UnityEngine;
using APIJSON.MAINTENANCE;
using Helper;

public class MyPlaneIncidentHistoryItem : IncidentHistoryItem
{
    #region SerializeField

    [SerializeField]
    protected UITexture _incidentTexture;
    [SerializeField]
    private UILabel _incidentTypeLabel;
    [SerializeField]
    private TweenPosition _detailPosition;
    #endregion

    #region Public Methods
    public override void Init(Incident incident)
    {
        base.Init(incident);
        // Level 2 maps to type 1, giving the key suffix "IncidentType1".
        _incidentTypeLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/MaintenanceBookPopup/IncidentsHistory/IncidentType" + GetIncidentType(incident));
        // Cost is negated, so a cost of 500 is shown as -500 in the :dollars: currency.
        IncidentPriceLabel.text = AMTools.AddCurrencyAndFormat(incident.cost * -1, ":dollars:");
        SetIncidentTexture(incident);
    }

    private static int GetIncidentType(Incident incident)
    {
        switch (incident.incidentModel.lvl)
        {
            case 0:
            case 1:
                return 0;
            case 2:
                return 1;
            default:
                // Level 3 and any other value outside 0 to 2 map to type 2.
                return 2;
        }
    }

    private void SetIncidentTexture(Incident incident)
    {
        Helper.WebTextureHelper.Instantiate(incident.incidentModel.category.picture, _incidentTexture).Load();
    }
    #endregion

}
