/*
 * Fills one hub row from a hub record, showing its flag, IATA code with city, airport name,
 * category and per-flight tax. It also wires the row's button so that a click stores the hub id
 * and opens the aircraft selection popup for that hub. EndLoading is called by the owning list
 * once its grid has repositioned, to reveal the widgets.
 */
using System.Collections;
using APIJSON.BFA_HUBS;
using I2.Loc;
using UnityEngine;

public class PlanningHubElement : MonoBehaviour
{
    public UITexture flag;

    public UILabel hubName;

    public UILabel airportName;

    public UILabel category;

    public UILabel tax;

    public UIButton button;

    public LoadWithoutClippingHelper loadWithoutClippingHelper;

    public void Init(Hub hub)
    {
        // A null hub leaves the row's widgets untouched and adds no click handler.
        if (hub == null)
        {
            return;
        }

        Helper.WebTextureHelper.Instantiate(hub.airport.country.flagPath, flag).Load(0.25f);
        GetComponent<HubAndLineCategoryTextureAdapter>().SetCategoryTexture(hub.airport.category);
        hubName.text = hub.airport.iata;
        
        // The city is appended only when present, giving for example "IATA - City" instead of just
        // the code.
        if (!string.IsNullOrEmpty(hub.airport.city))
            hubName.text += " - " +  hub.airport.city;
        airportName.text = hub.airport.name;
        category.text = hub.airport.category.ToString();
        tax.text = AMTools.FormatNumberWithSeparator(hub.airport.tax) + " :dollars: " +
                   LocalizationManager.GetTermTranslation("BaseTranslation/PerFlight");
        button.onClick.Add(new EventDelegate(() => { SelectHub(hub); }));
    }

    private static void SelectHub(Hub hub)
    {
        FooterSelectLineButton.referenceHubID = hub.id;
        var tempHash = new Hashtable();
        tempHash.Add("hub", hub);

        PopupOpener.HashOpenPlanningAircraftSelection(tempHash);
    }

    public void EndLoading()
    {
        loadWithoutClippingHelper.ShowWidgets();
    }
}
