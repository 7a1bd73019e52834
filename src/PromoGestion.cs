/*
 * Shows a promo panel for the word of the day: a downloaded image plus a button whose action
 * depends on a link keyword. Init resets the scale tween, starts loading the texture and wires the
 * button. The panel opens only once the texture is available, either straight from CacheHandler or
 * through its global cached and failed events. A failure destroys the panel, and ClosePanel
 * destroys it after the closing tween. The panel also toggles the StartupNotif buttons, hiding
 * them while it offers its own button and showing them again when there is no link or the image
 * fails.
 */
using UnityEngine;
using System.Collections;
using APIJSON.ALERTS;
using System;
using GameAnalyticsSDK;

public class PromoGestion : MonoBehaviour
{
    public GameObject goButton;
    public GameObject textureObj;

    private string texturename;
    private string baseUrl;
    private GameObject root;

    public void Init(WordOfTheDay wordOfTheDay)
    {
        root = transform.root.gameObject;

        // The tween is reset to its start so that OpenPanel later plays the full opening from the
        // beginning.
        this.gameObject.GetComponent<TweenScale>().ResetToBeginning();

        this.LoadTexture(wordOfTheDay.image);
        this.InitButton(wordOfTheDay.link);
    }

    private void InitButton(string link)
    {
        // With a link, this panel's button replaces the StartupNotif buttons. Without one, the
        // StartupNotif buttons stay available.
        if (!string.IsNullOrEmpty(link))
        {
            this.goButton.SetActive(true);

            FindObjectOfType<StartupNotif>().HideButtons();
        }

        if (string.IsNullOrEmpty(link))
        {
            this.goButton.SetActive(false);

            FindObjectOfType<StartupNotif>().DisplayButtons();
        }
        else if (link == "gazette")
        {
            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {
                AMPopupManager.instance.OpenPopup("Gazette", false);
            });
        }
        else if (link == "cockpitasous")
        {
            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {
                AMPopupManager.instance.OpenPopup("Cockpit A Sous", false);
            });
        }
        else if (link == "workshop")
        {
            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {

                // Both workshop keywords open the Shop on the Atelier category. They differ only
                // in ChosenWorkshop, which is 1 for "workshop" and 2 for "workshop2".
                Hashtable photoHash =
                            new Hashtable { { "catName", "Atelier" }, { "ChosenWorkshop", 1 } };
                AMPopupManager.instance.OpenPopupWithParams("Shop", photoHash, false);
            });
        }
        else if (link == "workshop2")
        {
            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {

                Hashtable photoHash =
                            new Hashtable { { "catName", "Atelier" }, { "ChosenWorkshop", 2 } };
                AMPopupManager.instance.OpenPopupWithParams("Shop", photoHash, false);
            });
        }
        else if (link == "shoptc")
        {
            Hashtable visitAppHash =
                    new Hashtable { { "catName", "tc" } };

            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {
                AMPopupManager.instance.OpenPopupWithParams("Shop", visitAppHash, false);
            });
        }
        else if (link == "shopamc")
        {
            Hashtable visitAppHash =
                    new Hashtable { { "catName", "amcoins" } };

            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {
                AMPopupManager.instance.OpenPopupWithParams("Shop", visitAppHash, false);
            });
        }
        else if (link == "minigame")
        {
            // FindObjectOfType runs now, not on click, so a GameCreator must exist when InitButton
            // runs.
            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(FindObjectOfType<GameCreator>().LaunchMiniGame));
        }
        else if (link.StartsWith("http"))
        {
            // The browser options are built once and captured by the lambda together with the
            // link, so each click opens the same URL with the same styling.
            InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
            options.displayURLAsPageTitle = false;
            options.backButtonText = "Back";
            options.pageTitle = "Word of the day";
            options.barBackgroundColor = "#BFCBE9";
            options.textColor = "#000000";


            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {
                InAppBrowser.OpenURL(link, options);
            });
        }
        else if (link == "sponshopship")
        {
            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {
                AMPopupManager.instance.OpenPopup("Sponsorship", false);
            });
        }
        else if (link == "cadeau")
        {
            Hashtable hash =
                new Hashtable { { "catName", "cadeau" } };
            EventDelegate.Add(this.goButton.GetComponent<UIEventTrigger>().onClick, () =>
            {
                AMPopupManager.instance.OpenPopupWithParams("Shop", hash, false);
            });
        }
    }

    public void OpenPanel()
    {
        Debug.Log("OPEN PROMO PANEL");
        MainRouter.Bars.PlayTweenForward();

        this.gameObject.GetComponent<TweenScale>().PlayForward();
    }

    public void ClosePanel()
    {
        // Sampling at 1 snaps the scale to fully open first, so the reverse plays its whole
        // duration even if the opening had not finished. The destroy waits that same duration.
        this.gameObject.GetComponent<TweenScale>().Sample(1f, false);
        this.gameObject.GetComponent<TweenScale>().PlayReverse();

        MainRouter.Bars.PlayTweenReverse(false);

        StartCoroutine(this.Destroy(this.gameObject.GetComponent<TweenScale>().duration));
    }

    public void LoadTexture(string url)
    {
        baseUrl = url;
        string file = url;
        file = WWW.UnEscapeURL(file);
        string[] p = file.Split('/');
        // The cache name is made from the last two path segments joined by '-', with the query
        // string removed and ".png" added unless "png" already appears. For example, a URL ending
        // in /promo/banner.jpg?v=3 gives "promo-banner.jpg.png". The URL needs at least two
        // '/'-separated parts.
        file = p[p.Length - 2] + '-' + p[p.Length - 1];
        string[] f = file.Split('?');

        if (f[0].Contains("png"))
        {
            file = f[0];
        }
        else
        {
            file = f[0] + ".png";
        }
        // CacheHandler's events are global and report the name of any texture. This stored name is
        // what CheckForTexture and OnTextureFailedToCache compare against to pick out this panel's
        // image.
        texturename = file;

        Texture2D tex;
        if (CacheHandler.IsItemExisting(file, out tex))
        {
            textureObj.GetComponent<UITexture>().mainTexture = tex;
            OpenPanel();
        }
        else
        {
            // Listeners are attached before AddToCache so that a completion raised during the call
            // is not missed.
            CacheHandler.OnTextureCached += this.CheckForTexture;
            CacheHandler.OnTextureFailedToCache += this.OnTextureFailedToCache;
            Debug.Log("URL:" + url);
            CacheHandler.AddToCache(url, file, false, false);
        }
    }

    private void OnTextureFailedToCache(string name)
    {
        // Failures for other textures are ignored. A failure for this texture logs an analytics
        // error, restores the startup buttons and removes the panel without ever opening it.
        if (name == texturename)
        {
            GameAnalytics.NewErrorEvent(GAErrorSeverity.Debug, "Error chargement image du jour. URL : " + baseUrl + ". Texture Name : " + texturename);

            CacheHandler.OnTextureCached -= this.CheckForTexture;
            CacheHandler.OnTextureFailedToCache -= this.OnTextureFailedToCache;

            FindObjectOfType<StartupNotif>().DisplayButtons();
            Destroy(this.gameObject);
        }
    }

    public void CheckForTexture(string name, Texture2D texture)
    {
        Debug.Log("Name:" + name + " Texture Name:" + texturename);
        if (name == texturename)
        {
            textureObj.GetComponent<UITexture>().mainTexture = texture;
            OpenPanel();

            // Delegates typed with the handler types are removed here, which detaches the same
            // methods that LoadTexture attached.
            CacheHandler.OnTextureCachedHandler cach = this.CheckForTexture;
            CacheHandler.OnTextureFailedToCacheHandler fac = this.OnTextureFailedToCache;
            CacheHandler.OnTextureCached -= cach;
            CacheHandler.OnTextureFailedToCache -= fac;
        }
    }

    IEnumerator Destroy(float timeToWait)
    {

        yield return new WaitForSeconds(timeToWait);

        // Both listeners are detached again before destruction, so the static events no longer
        // reference this object if a close happens while the texture is still loading.
        CacheHandler.OnTextureCachedHandler cach = this.CheckForTexture;
        CacheHandler.OnTextureFailedToCacheHandler fac = this.OnTextureFailedToCache;
        CacheHandler.OnTextureCached -= cach;
        CacheHandler.OnTextureFailedToCache -= fac;

        Destroy(this.gameObject);
    }
}
