/*
 * Shows one flight's incident: a background picture from the incident category, the incident label
 * and a localized cost line, plus a click that opens the aircraft's detail popup. SetInfos stores
 * the flight and turns the picture URL into a cache name. If that texture is already cached it is
 * applied at once. Otherwise the handler subscribes to CacheHandler.OnTextureCached and requests
 * the download. SetDatas runs only once the texture is set, so the text and the click stay unset
 * until the picture is available.
 */
using System.Collections;
using UnityEngine;
using I2.Loc;

public class IncidentDetailHandler : MonoBehaviour
{
    #region Inspector Variables Declaration
    [SerializeField] private UILabel infos;
    [SerializeField] private UILabel couts;
    [SerializeField] private UIEventTrigger detailsAvionTrigger;
    [SerializeField] private UITexture backgroundTexture;
    #endregion

    #region Private Variables Declaration
    private string incidentTextureName;
    private APIJSON.FLIGHT.FlightDetail.ComplexFlightDetail myFlight;
    #endregion

    #region Public Methods

    public void SetInfos(APIJSON.FLIGHT.FlightDetail.ComplexFlightDetail flight)
    {
        myFlight = flight;
        Texture2D tex;
        // The cache name kept here is what CheckForIncidentTexture compares against, so both paths
        // must use this same value.
        string itemName = AMTools.GetImageNameFromURL(flight.incidentModel.category.picture);

        incidentTextureName = itemName;
        if (CacheHandler.IsItemExisting(itemName, out tex))
        {
            backgroundTexture.mainTexture = tex;
            SetDatas();
        }
        else
        {
            // The handler is attached before the download is requested, so it is already listening
            // when the cache announces the item.
            CacheHandler.OnTextureCached += CheckForIncidentTexture;
            CacheHandler.AddToCache(flight.incidentModel.category.picture, itemName, false, true);
        }
    }

    private void SetDatas()
    {
        infos.text = myFlight.incidentModel.label;
        // The translated template carries a #PRICE token, which is replaced by the formatted
        // incident cost.
        couts.text = LocalizationManager.GetTranslation("Popup/PopupVolsLigne/IncidentPanel/Couts").Replace("#PRICE", AMTools.FormatNumberWithSeparator(myFlight.incidentCost));

        // Clearing first keeps repeated SetInfos calls from stacking handlers, which would open
        // several popups per click.
        detailsAvionTrigger.onClick.Clear();
        // The delegate reads myFlight when clicked, so it uses whichever flight was set last.
        EventDelegate.Add(detailsAvionTrigger.onClick, delegate { GoToDetailPlane(myFlight.aircraft.id); });
    }

    private void GoToDetailPlane(int id)
    {

        Hashtable tempHash = new Hashtable();
        tempHash.Add("intid", id);

        PopupOpener.HashOpenAircraftDetails(tempHash, false, false, true, true);
    }
    #endregion

    private void CheckForIncidentTexture(string itemName, Texture2D texture)
    {
        // Every texture cached anywhere raises this event, so only the matching name is applied,
        // and the subscription is dropped only then.
        if (itemName == incidentTextureName)
        {
            backgroundTexture.mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForIncidentTexture;
            SetDatas();
        }
    }
}
