/*
 * Shows a one-time daily message popup: it fades and scales the bubble in, shows the given content
 * and wires the buttons. OK always closes the popup. When a link key is given, a second Go button
 * is shown, and clicking it opens a named popup, a shop category, a mini game or an in-app browser
 * page, chosen by that key. OpenNotif also hides or re-shows the StartupNotif buttons depending on
 * whether a link is present. Close plays the tweens backwards and sets a flag that makes every
 * later OpenNotif call return at once. DisablePopup then hides the popup and mask only if it is
 * not open again.
 */
using System.Collections;
using UnityEngine;

public class DayNotif : MonoBehaviour 
{
    public GameObject dayPopup;
    public GameObject buttonOk;
    public GameObject buttonGo;
    public GameObject maskBackground;
    public UILabel popupText;
    public TweenScale popupTweenBulle;
    bool isOpen;
    bool alreadyOpen;
    GameObject root;
    public void OpenNotif(string title, string content, string link) 
    {
        // alreadyOpen is set by Close and never cleared, so this component shows the popup at most
        // once.
        if (alreadyOpen)
            return;

        root = transform.root.gameObject;
  
        dayPopup.GetComponent<TweenAlpha>().PlayForward();
        dayPopup.SetActive(true);
  
        popupText.text = content;
        popupTweenBulle.PlayForward();
  
        isOpen = true;
        // OK closes the popup in every case, whether or not a link is given.
        EventDelegate.Add(buttonOk.GetComponent<UIEventTrigger>().onClick, () => { Close(); });
        // With a link, both buttons show, the StartupNotif buttons are hidden, and the Go label
        // comes from localization.
        if(!string.IsNullOrEmpty(link))
        {
            buttonOk.SetActive(true);        
            buttonGo.SetActive(true);        
            FindObjectOfType<StartupNotif>().HideButtons();
            buttonGo.GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/PromoPanel/Panel/ValidationButton/Label");
           
        }

        // Without a link, only OK shows, with the label "OK", and the StartupNotif buttons come
        // back (all but the last one, see DisplayButtons).
        if (string.IsNullOrEmpty(link))
        {
            buttonOk.SetActive(true);
            buttonOk.GetComponentInChildren<UILabel>().text = "OK";
            buttonGo.SetActive(false);
            FindObjectOfType<StartupNotif>().DisplayButtons();
        }

        else if (link == "gazette")
        {

            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => { AMPopupManager.instance.OpenPopup("Gazette"); });
        }
        else if (link == "cockpitasous")
        {

            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => { AMPopupManager.instance.OpenPopup("Cockpit A Sous"); });
        }
        else if (link == "workshop")
        {
            // This case and "workshop2" differ only in the ChosenWorkshop value, 1 or 2, passed to
            // the Shop popup.
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => { AMPopupManager.instance.OpenPopupWithParams("Shop", new Hashtable(){{"catName","Atelier"},{"ChosenWorkshop",1}}); });
        }

        else if (link == "workshop2")
        {
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => {AMPopupManager.instance.OpenPopupWithParams("Shop", new Hashtable(){{"catName","Atelier"},{"ChosenWorkshop",2}}); });
        }
        else if (link == "shoptc")
        {
            // The Hashtable is built once and captured by the lambda, so every click passes the
            // same instance.
            Hashtable hash = new Hashtable();
            hash.Add("catName","tc");
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => {AMPopupManager.instance.OpenPopupWithParams("Shop",hash);});
        }
        else if (link == "shopamc")
        {
            Hashtable hash = new Hashtable();
            hash.Add("catName","amcoins");
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => {AMPopupManager.instance.OpenPopupWithParams("Shop",hash);});
        }
        else if (link == "minigame")
        {
            // The GameCreator is looked up now, when the popup opens, not when Go is clicked.
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, FindObjectOfType<GameCreator>().LaunchMiniGame);
        }
        else if (link.StartsWith("http")){
            InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
            options.displayURLAsPageTitle = false;
            options.backButtonText = "Back";
            options.pageTitle = "Word of the day";
            options.barBackgroundColor = "#BFCBE9";
            options.textColor = "#000000";
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => {InAppBrowser.OpenURL(link, options);});
        }
        else if (link == "sponsorship")
        {
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => { AMPopupManager.instance.OpenPopup("Sponsorship"); });
        }
        else if (link == "cadeau")
        {
            Hashtable hash = new Hashtable();
            hash.Add("catName","cadeau");
            EventDelegate.Add(buttonGo.GetComponent<UIEventTrigger>().onClick, () => { AMPopupManager.instance.OpenPopupWithParams("Shop",hash); });
        }

    }

    /// <summary>
    /// dayPopup stays active after this and is only deactivated by DisablePopup.
    /// </summary>
    public void Close()
    {
        // Fermer la popup dayPopup
        dayPopup.GetComponent<TweenAlpha>().PlayReverse();
        popupTweenBulle.PlayReverse();
        buttonOk.SetActive(false);
        isOpen = false;
        alreadyOpen = true;
    }

    /// <summary>
    /// If the popup was reopened before this runs, isOpen is true and only the OK button is
    /// restored.
    /// </summary>
    public void DisablePopup()
    {
        if (!isOpen)
        {
            dayPopup.SetActive(false);
            maskBackground.SetActive(false);
        }
        
        else
            buttonOk.SetActive(true);
    }
}
