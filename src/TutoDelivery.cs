/*
 * Tutorial step that opens the delivery overlay for the aircraft bought earlier. It uses a
 * snapshot of the purchase kept in PlayerPrefs, so entering the step again replays the same event.
 * The first click on either delivery button shows Sophia's explanation with the current coin
 * amount.
 */
using UnityEngine;

public class TutoDelivery : ATutoElement
{
    /// <summary>
    /// Empty; this step does not move itself forward.
    /// </summary>
    public override void Advance()
    {
    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.BottomBig, "");
    }

    public override void Init()
    {
        base.Init();

        // The snapshot is written only when neither key exists; if just one of them exists,
        // neither is rewritten.
        if (!PlayerPrefs.HasKey("lastEventNodeTuto") && !PlayerPrefs.HasKey("lastEventServerDateTuto"))
        {
            try
            {
                PlayerPrefs.SetString("lastEventNodeTuto", JsonUtility.ToJson(_myManager._boughtAircraft));
                PlayerPrefs.SetString("lastEventServerDateTuto", _myManager._dt.ToString(AMTools.Cult));
            }
            catch (System.Exception)
            {
            }
        }

        try
        {

            // Always reads the stored snapshot rather than the live manager data, then writes it
            // back into the manager. Any exception, such as an empty events array at index 0,
            // silently skips the rest of this block.
            APIJSON.AIRCRAFTS.BoughtAircraft boughtAircraft = JsonUtility.FromJson<APIJSON.AIRCRAFTS.BoughtAircraft>(PlayerPrefs.GetString("lastEventNodeTuto"));

            API_AM_Info.lastEventNode = boughtAircraft.events;
            API_AM_Info.lastEventServerDate = AMTools.GetDateTime(PlayerPrefs.GetString("lastEventServerDateTuto"));

            _myManager._boughtAircraft = boughtAircraft;
            HomePage.SideOverlay.WaitingList.OpenDeliveryOverlayWithEvent(API_AM_Info.lastEventNode[0], API_AM_Info.lastEventServerDate, _myManager._boughtAircraft.modelName);
            HomePage.SideOverlay.WaitingList.EnableUI(false, true);
        }
        catch (System.Exception)
        {
        }

        // Both buttons call ShowSophiaExplanation, which removes itself from both, so a later
        // click of either one does not show the explanation again.
        HomePage.SideOverlay.WaitingList.Instance.deliveryOverlay.DeliverButton.onClick.Add(new EventDelegate(ShowSophiaExplanation));
        HomePage.SideOverlay.WaitingList.Instance.deliveryOverlay.GoToDeliveryButton.onClick.Add(new EventDelegate(ShowSophiaExplanation));
        ResourcesUpdater.UpdateResources();
    }

    private void ShowSophiaExplanation()
    {
        HomePage.SideOverlay.WaitingList.Instance.deliveryOverlay.GoToDeliveryButton.onClick.Remove(new EventDelegate(ShowSophiaExplanation));
        HomePage.SideOverlay.WaitingList.Instance.deliveryOverlay.DeliverButton.onClick.Remove(new EventDelegate(ShowSophiaExplanation));

        // #AMOUNT is replaced with the coin label's text as it reads at click time.
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.BottomBig, I2.Loc.LocalizationManager.GetTermTranslation("Popup/Tuto/Delivery/Sophia").Replace("#AMOUNT", ResourcesUpdater.Instance.AMCoins.label.text), null, 80f);
        ResourcesUpdater.Instance.AMCoins.Display();
        AMTools.AnalyticsTrackEvent("step15_2");
    }
}
