/*
 * A category panel for a transition popup that links five buttons to the aircraft screens: own
 * fleet, purchase, rental, maintenance log and livery management. SetParams binds the handlers and
 * Display plays the aircraft menu sound. OnPositionChanged re-anchors every button after the base
 * moves the popup. Purchase and rental open the same popup and differ only in the "type" entry of
 * the hashtable they pass.
 */
using System.Collections;
using UnityEngine;

public class AvionsCat : TransitionAMPopupCat
{
    public UIButton MesAvionsButton, AchatAvionButton, LocationAvionButton, CarnetEntretienButton, GestionLivreesButton;

    public override void SetParams()
    {
        base.SetParams();

		// Clearing the livery button's list first means its Count check below always passes. Its
		// handler is therefore rebound on every SetParams call, while the other buttons are bound
		// only once.
		GestionLivreesButton.onClick.Clear();

        // A handler is added only to an empty click list, so repeated SetParams calls don't stack
        // duplicate handlers.
        if (MesAvionsButton.onClick.Count == 0)
            EventDelegate.Add(MesAvionsButton.onClick, OpenMesAvions);

        if (AchatAvionButton.onClick.Count == 0)
            EventDelegate.Add(AchatAvionButton.onClick, OpenAchatAvion);

        if (LocationAvionButton.onClick.Count == 0)
            EventDelegate.Add(LocationAvionButton.onClick, () =>
            {
                // "rental" makes the shared purchase popup open in its rental mode instead of
                // "buy".
                Hashtable hashtable = new Hashtable {{"type", "rental"}};
                PopupOpener.HashOpenAircraftPurchaseTransitionPopup(hashtable);
            });

        if (CarnetEntretienButton.onClick.Count == 0)
            EventDelegate.Add(CarnetEntretienButton.onClick, OpenCarnetEntretien);

        if (GestionLivreesButton.onClick.Count == 0)
            EventDelegate.Add(GestionLivreesButton.onClick, OpenGestionLivrees);
    }

    public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
	    AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_aircraft");
        return base.Display(parent, catParams, withLoading);
    }

	protected override void OnPositionChanged(AMPopup.Position position)
	{
		base.OnPositionChanged(position);

		UpdateButtonAnchor(MesAvionsButton);
		UpdateButtonAnchor(AchatAvionButton);
		UpdateButtonAnchor(LocationAvionButton);
		UpdateButtonAnchor(CarnetEntretienButton);
		UpdateButtonAnchor(GestionLivreesButton);
	}

    void OpenMesAvions()
    {
        // The two flags are passed straight to the aircraft list opener.
        PopupOpener.OpenAircraftsList(false, true);
    }

    void OpenAchatAvion()
    {
        Hashtable hashtable = new Hashtable {{"type", "buy"}};
        PopupOpener.HashOpenAircraftPurchaseTransitionPopup(hashtable);
    }

    void OpenCarnetEntretien()
    {
        PopupOpener.OpenCarnetMaintenance();
    }

    void OpenGestionLivrees()
    {
        // The "catName" entry tells the livery transition popup which category to show.
        Hashtable hashtable = new Hashtable {{"catName", "Livery Manager"}};
        PopupOpener.HashOpenLiveryManagerTransition(hashtable);
    }
}
