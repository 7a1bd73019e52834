/*
 * A closing tutorial popup that plays hand, sprite and bubble tweens over the agenda. It closes on
 * the return button or as soon as the agenda drawer opens.
 */
using APIJSON.GLOBAL;
using UnityEngine;

public class TutoEnd : AMPopupStandard
{
    public TweenAlpha handTween;
    public TweenAlpha spriteTween;
    public TweenPosition bubbleTween;

    private AgendaLegacy _agendaLegacy;
    public override void ReturnButtonUse()
    {
        AMPopupManager.ClosePopup();
    }

    public override void Init()
    {
        base.Init();
        transform.position = Vector3.zero;
        // Init needs an AgendaLegacy in the scene, and the hand is moved onto its handAnchor
        // before the tweens start.
        _agendaLegacy = FindObjectOfType<AgendaLegacy>();
        
        handTween.transform.position = _agendaLegacy.handAnchor.position;
        StartAnims();

        _agendaLegacy.DrawerOpened += AgendaLegacyDrawerOpened;
    }

    private void AgendaLegacyDrawerOpened(object sender, System.EventArgs e)
    {
        AMPopupManager.ClosePopup();
    }

    public override void Close()
    {
        base.Close();
        // Unsubscribing here keeps a closed popup from reacting to later drawer openings.
        _agendaLegacy.DrawerOpened -= AgendaLegacyDrawerOpened;
    }

    public void StartAnims()
    {
        handTween.PlayForward();
        spriteTween.PlayForward();
        bubbleTween.PlayForward();
    }
}
