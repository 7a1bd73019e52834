/*
 * A category panel for a transition popup that links four buttons to the staff, research, services
 * and finance screens. SetParams binds the click handlers and Display plays a sound before the
 * base display. OnPositionChanged re-anchors the buttons whenever the popup moves.
 */
using System.Collections;
using UnityEngine;

public class AdministrationCat : TransitionAMPopupCat
{
    public UIButton PersonnelButton, RechercheButton, ServicesButton, FinanceButton;

    public override void SetParams()
    {
        base.SetParams();

        // A handler is bound only when the button's click list is empty, so repeated SetParams
        // calls add no duplicate handlers. If a handler was already assigned in the inspector,
        // this one is never added.
        if (PersonnelButton.onClick.Count == 0)
            EventDelegate.Add(PersonnelButton.onClick, OpenPersonnel);

        if (RechercheButton.onClick.Count == 0)
            EventDelegate.Add(RechercheButton.onClick, OpenRecherche);

        if (ServicesButton.onClick.Count == 0)
            EventDelegate.Add(ServicesButton.onClick, OpenServices);

        if (FinanceButton.onClick.Count == 0)
            EventDelegate.Add(FinanceButton.onClick, OpenFinances);
    }

    public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
	    // The sound is queued before the base Display runs, so it plays even when the display is
	    // shown with loading.
	    AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_actionnaires");
        return base.Display(parent, catParams, withLoading);
    }

	protected override void OnPositionChanged(AMPopup.Position position)
	{
		base.OnPositionChanged(position);

		// Each button is re-anchored after the base has applied the new position, so the buttons
		// follow the moved popup.
		UpdateButtonAnchor(PersonnelButton);
		UpdateButtonAnchor(RechercheButton);
		UpdateButtonAnchor(ServicesButton);
		UpdateButtonAnchor(FinanceButton);
	}

    void OpenPersonnel()
    {
        PopupOpener.OpenStaffGeneralInformations();
    }

    void OpenServices()
    {
        PopupOpener.OpenServices();
	    // The confirm sound plays after the services popup has been asked to open.
	    AudioManager.Instance.PlayOneShot("event:/Feedbacks/bouton_confirme");
    }

    void OpenFinances()
    {
        // The finance popup reads its starting category from the "catName" key.
        Hashtable hashtable = new Hashtable {{"catName", "Finances"}};
        PopupOpener.HashOpenFinancesTransitionPopup(hashtable);
    }

    void OpenRecherche()
    {
        PopupOpener.OpenResearchCenter();
    }
}
