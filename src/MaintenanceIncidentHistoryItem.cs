/*
 * Extends the my-plane incident row with the aircraft's skin image, model and name, a button
 * toggler enabled only while the aircraft is not sold, a swap between main and details views, and
 * opening the aircraft's details popup by id.
 */
using UnityEngine;
using APIJSON.MAINTENANCE;
using Helper;
using System.Collections;

public class MaintenanceIncidentHistoryItem : MyPlaneIncidentHistoryItem
{
    #region SerializeField

    [SerializeField]
    private UITexture _aircraftTexture;
    [SerializeField]
    private UILabel _aircraftModelAndNameLabel;
    [SerializeField]
    private GameObject _incidentMainObject;
    [SerializeField]
    private GameObject _incidentDetailsObject;
    [SerializeField]
    private UIElementToggler AircraftButtonToggler;
    #endregion

    #region Public Methods
    public override void Init(Incident incident)
    {
        base.Init(incident);
        GetAircraftTexture(incident);
        AircraftButtonToggler.Enable(!incident.flight.aircraft.isSold);
        _aircraftModelAndNameLabel.text = incident.flight.aircraft.model.name + "\n" + incident.flight.aircraft.name;
    }

    private void GetAircraftTexture(Incident incident)
    {
        WebTextureHelper.Instantiate(incident.flight.aircraft.skins.image, _aircraftTexture).Load();
    }

    public void OpenIncidentDetails()
    {
        ShowIncidentDetails(true);
    }

    public void CloseIncidentDetails()
    {
        ShowIncidentDetails(false);
    }

    private void ShowIncidentDetails(bool show)
    {
        _incidentDetailsObject.SetActive(show);
        // The two objects are always set opposite each other, so exactly one view is visible.
        _incidentMainObject.SetActive(!show);
    }

    public void OpenAircraftDetails()
    {
        Hashtable hash = new Hashtable();
        // Incident is set by Init, so this must run only after Init.
        hash.Add("id", Incident.flight.aircraft.id);
        PopupOpener.HashOpenAircraftDetails(hash);
    }
    #endregion

}
