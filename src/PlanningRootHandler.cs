/*
 * Opens the planning view from the hub: the plane agenda normally, or the hub agenda while the
 * legacy guided visit is running.
 */
using UnityEngine;
using System.Collections;

[System.Obsolete]
public class PlanningRootHandler : MonoBehaviour {

    public void OpenPlanning()
    {
        if(!GuidedTourManagerLegacy.instance.isGuidedVisiteInProgress)
        {
            // Cleared only on the normal path; the guided-visit branch leaves it untouched.
            PlaneAgendaProgUpdater.changingHub = false;
            PopupOpener.HashOpenPlaneAgenda(new Hashtable(), false);
        }
        else
        {
            PopupOpener.OpenHubAgenda(false, true);
        }
    }
}
