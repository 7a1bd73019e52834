/*
 * Popup for a skin the player already owns. Open stores the skin and updater, resets the panel to
 * its pre-loading state and replays the entry tweens. ApplyToAll subscribes to the apply result,
 * sends the request and shows the loading state. The result handler then shows a colored message,
 * unsubscribes and closes the popup after two seconds. DisplayAircraftSelector hands the skin's
 * aircraft list to the plane selector instead, and ZoomAircraft shows the picture in a large
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.GLOBAL;
using APIJSON.SKINSSHOP;
using UnityEngine;

public class SkinsShopAlreadyOwned : MonoBehaviour
{
    [SerializeField]
    private TweenScale PopupTweenScale;

    [SerializeField]
    private TweenScale AircraftTweenScale;

    [SerializeField]
    private UITexture AircraftUITexture;

    [SerializeField]
    private UILabel PopupTitle;

    [SerializeField]
    private TweenAlpha PanelBigTweenAlpha;

    [SerializeField]
    private TweenScale PanelBigAircraftTextureTweenScale;

    [SerializeField]
    private UITexture PanelBigAircraftTexture;

    private Skin m_skin;

    private SkinsShopUpdater m_shopUpdater;

    [SerializeField]
    private SkinsShopChoseSkinForPlane PlaneSelectorPopup;

    [SerializeField]
    private GameObject ApplyToAllButton;

    [SerializeField]
    private GameObject ChooseAircraftsButton;

    [SerializeField]
    private GameObject BeforeLoadingObject;

    [SerializeField]
    private GameObject DuringLoadingObject;

    [SerializeField]
    private GameObject AfterLoadingObject;

    [SerializeField]
    private GameObject Close;

    [SerializeField]
    private UILabel ErrorLabel;

    /// <summary>
    /// Stores the skin and updater without touching any UI, so DisplayAircraftSelector and
    /// ZoomAircraft work without Open being called.
    /// </summary>
    public void SetSilently(SkinsShopUpdater shopUpdater, Skin skin)
    {
        m_skin = skin;
        m_shopUpdater = shopUpdater;
    }

    public void Open(SkinsShopUpdater shopUpdater, Skin skin)
    {
        m_skin = skin;
        m_shopUpdater = shopUpdater;
        AMTools.LoadTexture(skin.picture.GetDefaultResolution(), AircraftUITexture, true);
        PopupTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/AlreadyOwned/Title").Replace("#SKIN_NAME#", skin.name);
        Close.SetActive(true);
        BeforeLoadingObject.SetActive(true);
        DuringLoadingObject.SetActive(false);
        AfterLoadingObject.SetActive(false);
        ApplyToAllButton.SetActive(true);
        ChooseAircraftsButton.SetActive(true);
        // Resetting before PlayForward makes every Open replay the tweens from the start, even if
        // the popup was left open or half-closed.
        PopupTweenScale.ResetToBeginning();
        AircraftTweenScale.ResetToBeginning();
        PopupTweenScale.PlayForward();
        AircraftTweenScale.PlayForward();
    }

    public void ApplyToAll()
    {
        // Hiding both buttons keeps a second request from being sent while this one is pending.
        ApplyToAllButton.SetActive(false);
        ChooseAircraftsButton.SetActive(false);
        AM.API.SkinsShop.OnApplySkinRequestFinished += SkinsShop_OnApplySkinRequestFinished;
        // Asks to apply m_skin with the flag set to true and no explicit aircraft ids.
        AM.API.SkinsShop.RequestApplySkin(m_skin.id, true, new List<int>());
        BeforeLoadingObject.SetActive(false);
        DuringLoadingObject.SetActive(true);
        AfterLoadingObject.SetActive(false);
    }

    private void SkinsShop_OnApplySkinRequestFinished(BaseMessage message)
    {
        BeforeLoadingObject.SetActive(false);
        DuringLoadingObject.SetActive(false);
        AfterLoadingObject.SetActive(true);
        // Status 0 means failure and shows the server's full error in the negative color.
        // Otherwise the localized success text is shown in the positive color.
        if (message.status == 0)
        {
            ErrorLabel.color = API_AM_Info._negativeFigureColor;
            ErrorLabel.text = message.fullErrorMessage;
        }
        else
        {
            ErrorLabel.color = API_AM_Info._positiveFigureColor;
            ErrorLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/AlreadyOwned/Applied");
        }
        StartCoroutine(LateClose());
        // Unsubscribing keeps this handler from firing again on a later request; each ApplyToAll
        // adds exactly one subscription.
        AM.API.SkinsShop.OnApplySkinRequestFinished -= SkinsShop_OnApplySkinRequestFinished;
    }

    private IEnumerator LateClose()
    {
        // The close control is hidden at once, so the message stays on screen for the full 2
        // seconds before the popup shrinks away.
        Close.SetActive(false);
        yield return new WaitForSeconds(2f);
        PopupTweenScale.PlayReverse();
    }

    public void DisplayAircraftSelector(bool isChecked = false)
    {
        PlaneSelectorPopup.Open(m_shopUpdater, m_skin.aircraftListId);
        // The toggle is set after Open, which overrides whatever Open left it at. This popup then
        // closes as the selector takes over.
        PlaneSelectorPopup.selectAllToggle.value = isChecked;
        PopupTweenScale.PlayReverse();
    }

    public void ZoomAircraft()
    {
        // Loads the same picture into the large panel and replays both its fade and scale tweens
        // from the start.
        AMTools.LoadTexture(m_skin.picture.GetDefaultResolution(), PanelBigAircraftTexture, true);
        PanelBigTweenAlpha.ResetToBeginning();
        PanelBigAircraftTextureTweenScale.ResetToBeginning();
        PanelBigTweenAlpha.PlayForward();
        PanelBigAircraftTextureTweenScale.PlayForward();
    }
}
