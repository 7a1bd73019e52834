/*
 * Fills one row of the hub list from a Hub: SetHubProfile stores the hub, then sets its texts,
 * images, figures, select action and subsidiary visibility in turn. The select button depends on
 * the hub's status. Frozen hubs fetch their subsidiary details from the server behind a
 * full-screen loader and open them in a popup, and other hubs open the route list for the hub id.
 * The sell button is wired by the list menu.
 */
using System.Collections;
// using APIJSON.BFA;
using APIJSON.BFA_HUBS;
using UnityEngine;

public class NetworkHubListEntry : ListElement
{
    public UITexture CountryFlagUITexture;
    public UILabel IataCityLabel;
    public UILabel AirportNameLabel;

    public HubAndLineCategoryTextureAdapter HubIllustrationTextureAdapter;

    public UISprite PerformanceSprite;
    public UILabel CALabel;
    public UILabel BenefitsLabel;
    public UILabel LinesKm;

    public Helper.Button SelectButton;
    public Helper.Button SellButton;

    [Header("Frozen hubs")]
    [SerializeField] private GameObject SubsidiaryParent;
    [SerializeField] private Helper.Button CreateSubsidiary;
    
    private Hub _hub;

    /// <summary>
    /// Both button actions read _hub, so this must run before the row can be used.
    /// </summary>
    public void SetHubProfile(Hub hub)
    {
        _hub = hub;
        SetHubName();
        SetIllustration();
        SetFinancialDetails();
        SetSelectButton();
        SetFrozenStatus();
    }

    private void SetFrozenStatus()
    {
        // We want to display the subsidiary only on already unlocked hubs
        if (SubsidiaryParent != null)
            SubsidiaryParent.SetActive(_hub.status == HubStatus.OPEN && LoadingHandler.IsHubFreezingAvailable);
    }

    private void SetHubName()
    {
        Helper.WebTextureHelper.Instantiate(_hub.airport.country.flagPath, CountryFlagUITexture).Load();
        IataCityLabel.text = _hub.airport.iata + " - " + _hub.airport.city;
        AirportNameLabel.text = _hub.airport.name;
    }

    private void SetIllustration()
    {
        HubIllustrationTextureAdapter.SetCategoryTexture(_hub.airport.category);
    }

    private void SetFinancialDetails()
    {
        // Performance -1, 0 and 1 select the three value pictograms; any other value leaves the
        // sprite unchanged.
        switch (_hub.performance)
        {
            case -1:
                AMTools.ApplySprite(PerformanceSprite, "Picto_Value1");
                break;

            case 0:
                AMTools.ApplySprite(PerformanceSprite, "Picto_Value2");
                break;

            case 1:
                AMTools.ApplySprite(PerformanceSprite, "Picto_Value3");
                break;
        }

        CALabel.text = AMTools.AddCurrencyAndFormat(_hub.ca);
        BenefitsLabel.text = AMTools.AddCurrencyAndFormat(_hub.benefits);

        // LinesKm is optional, and the distance is shown only when the label is assigned.
        if (LinesKm != null)
            LinesKm.text = AMTools.FormatNumberWithSeparator(_hub.distance);
    }

    private void SetSelectButton()
    {
        // The cast gives the conditional operator one delegate type for the two method groups.
        SelectButton.AddEvent(_hub.status == HubStatus.FROZEN ? (EventDelegate.Callback)OpenSubsidiaryDetails : OpenRouteList);
    }

    // A frozen hub's row opens its subsidiary's details, once the server has sent them.
    private void OpenSubsidiaryDetails()
    {
        // Subscribes, shows the loader, then sends; OnFrozenHubFinished undoes the first two
        // whatever the result.
        AM.API.Hubs.OnFrozenHubFinished += OnFrozenHubFinished;
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Hubs.RequestFrozenHub(_hub.id);
    }

    private void OnFrozenHubFinished(APIJSON.HUBS.FrozenHub frozenHub)
    {
        AM.API.Hubs.OnFrozenHubFinished -= OnFrozenHubFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // A status of 0 marks a server error, which is shown instead of the details popup.
        if (frozenHub.status == 0)
            ErrorPopup.DisplayErrorFromServer(frozenHub);
        else
            PopupOpener.HashOpenSubsidiaryDetailsPopup(new Hashtable { { "hub", frozenHub } });
    }

    private void OpenRouteList()
    {
        Hashtable hash = new Hashtable();
        hash.Add("hubId", _hub.id);

        PopupOpener.HashOpenNetworkRouteList(hash);
    }
}
