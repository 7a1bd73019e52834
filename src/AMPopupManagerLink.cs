/*
 * Forwards popup requests to a serialized AMPopupManager, to static popup helpers and to a
 * maintenance component, exposing them through I_AMPopupManager and a static Instance. Callers can
 * reach it through Instance once Start has run.
 */
using System.Collections;
using UnityEngine;

public class AMPopupManagerLink : MonoBehaviour, I_AMPopupManager
{
    public static AMPopupManagerLink Instance;
    public AMPopupManager manager;
    public EnableGameMaintenance EnableGameMaintenance;

    void Start ()
    {
        // The first instance to start is kept; a later one leaves Instance unchanged, though its
        // own methods still work if it is referenced directly.
        if (Instance != null)
            return;
        Instance = this;
	}

    public void OpenPopup(string name, bool closeAllBefore = false, bool withLoadingEnd = true)
    {
        manager.OpenPopup(name, closeAllBefore, withLoadingEnd);
    }

    public void OpenPopupWithParams(string name, Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
    {
        manager.OpenPopupWithParams(name, hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
    }

    public void OpenTransitionPopup(string catName)
    {
        // The transition popup receives the category under the "catName" key.
        Hashtable hashtable = new Hashtable();
        hashtable.Add("catName", catName);
        PopupOpener.HashOpenTransitionPopup(hashtable, false);
    }

    public void Close()
    {
        AMPopupManager.ClosePopup();
    }

    public void OpenMaintenanceGame()
    {
        EnableGameMaintenance.OpenGameMaintenance();
    }
}
