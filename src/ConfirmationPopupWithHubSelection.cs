/*
 * A confirmation popup that makes the player pick one hub before buying a workshop aircraft offer.
 * SetParameters fills the dropdown and preselects the first hub. NewHubSelected then keeps the
 * static HubChosen, the label and the flag in step with the dropdown. SetConfirmationCallback
 * wires the first action button to check travel cards and close the popup. It then either sends
 * the purchase for HubChosen or asks the player to confirm through an incompatibility warning
 * first. SetParameters has to run before confirming, because HubChosen is unset until then.
 */
using AircraftConfigurationConstants;
using APIJSON.SHOP.WORKSHOP;
using static AM; // AM is the API root class
using static AM; // AM is the API root class
using DG.Tweening;
using APIJSON.BFA_HUBS;
using UnityEngine;

public class ConfirmationPopupWithHubSelection : ConfirmationPopup
{
    //Header
    [Header("Hub Selection")]
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField] private UIPopupListCustom _hubList;
    [SerializeField] private UILabel _selectedHubLabel;
    [SerializeField] private UITexture _selectedHubFlagtexture;
    
    private Helper.WebTextureHelper _webTextureHelper;

    private Hub[] _hubsArrayRef;
    
    /// <summary>
    /// Static, so one choice is shared by every instance of this popup, and it is the hub id sent
    /// with the purchase.
    /// </summary>
    public static Hub HubChosen;

    #region META_DATA

    public void UpdatePopupTitleLabel(string titleLabel)
    {
        _titleLabel.text = titleLabel;
    }

    #endregion META_DATA

    public void SetParameters(Hub[] hubsArray)
    {
        _hubsArrayRef = hubsArray;
        // Index 0 is read without a length check, so an empty array throws here, and the first hub
        // is the default selection.
        HubChosen = _hubsArrayRef[0];
        _selectedHubLabel.text = _hubsArrayRef[0].airport.iata;
        _webTextureHelper = Helper.WebTextureHelper.Instantiate(_hubsArrayRef[0].airport.country.flagPath,_selectedHubFlagtexture);
        // When the popup is inactive the flag is not loaded now, and OnEnable loads the stored
        // helper once the popup is shown.
        if (gameObject.activeInHierarchy)
        {
            _webTextureHelper?.Load(useCustomBehaviourToHoldCoroutine: this);
        }
        
        // Items are added in array order, so the dropdown's index maps straight back into
        // _hubsArrayRef in NewHubSelected.
        _hubList.items.Clear();
        for (int i = 0; i < _hubsArrayRef.Length; i++)
        {
            _hubList.items.Add(_hubsArrayRef[i].airport.iata);
        }
        
        // Clearing first stops repeated SetParameters calls from stacking duplicate handlers.
        _hubList.onChange.Clear();
        _hubList.onChange.Add(new EventDelegate(NewHubSelected));
    }

    public void SetConfirmationCallback(WorkshopBonus workshopAircraftOffer)
    {
        Action1Button.onClick.Clear();
        SetAction1(() =>
        {
            //Test if player have enough Resources
            if (ResourcesUpdater.travelCards >= workshopAircraftOffer.amount)
            {
                Action1Button.onClick.Clear();
                
                Close();

                // A hub whose airport category is below the aircraft's category sends the request
                // only from the warning popup's confirm callback.
                if (HubChosen.airport.category < workshopAircraftOffer.aircraftDetails.category)
                {
                    Utils.OpenHubIncompatibleWarningPopup(() =>
                    {
                        SendWorkshopOfferRequest(workshopAircraftOffer);
                    });
                }
                else
                {
                    SendWorkshopOfferRequest(workshopAircraftOffer);
                }

            }
            else
            {
                Action1Button.onClick.Clear();
                
                Close();

                MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.TravelCards,
                    workshopAircraftOffer.amount - ResourcesUpdater.travelCards);
                
                AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            }
        });
    }

    private void OnEnable()
    {
        _webTextureHelper?.Load(useCustomBehaviourToHoldCoroutine: this);
    }

    private void NewHubSelected()
    {
        HubChosen = _hubsArrayRef[_hubList.indexValue];
        _selectedHubLabel.text = HubChosen.airport.iata;
        _webTextureHelper = Helper.WebTextureHelper.Instantiate(HubChosen.airport.country.flagPath,_selectedHubFlagtexture);
        if (gameObject.activeInHierarchy)
        {
            _webTextureHelper?.Load(useCustomBehaviourToHoldCoroutine: this);
        }
    }
    
    private void SendWorkshopOfferRequest(WorkshopBonus workshopAircraftOffer)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();

        // The hub id comes from the static HubChosen, not from a parameter, so it reflects the
        // last dropdown selection.
        API.Shop.SendWorkshopOfferPurchase(workshopAircraftOffer.id.ToString(),
            workshopAircraftOffer.isSpecialBonus, HubChosen.id.ToString());
    }
}
