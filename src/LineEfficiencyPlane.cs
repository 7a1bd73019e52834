/*
 * Shows one aircraft card for a line: its name, model, a row of seven per-day flight toggles and a
 * picture loaded through CacheHandler. Clicking the card fades between a plane panel and a buttons
 * panel with two TweenAlpha components, and returns every other card under the same parent to its
 * plane panel. No switch starts while any of those cards is mid-animation. The buttons open the
 * line agenda popup with this plane's data, or open the aircraft list and then select this plane
 * in it. Initialize must run first, since it sets the ids and hooks up the click handlers.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class LineEfficiencyPlane : MonoBehaviour
{
    public UILabel planeName;
    public UILabel planeType;
    public UITexture planeTexture;

    [SerializeField] private UIEventTrigger eventTrigger;

    public TweenAlpha buttonsPanelAlpha;
    public TweenAlpha planePanelAlpha;

    public UIButton scheduleButton;
    public UIButton detailButton;

    /// <summary>
    /// Both ids are set only by Initialize. OpenPlanning passes them to the agenda popup, and
    /// OpenAircraftDetails matches planeId against the list entries.
    /// </summary>
    int planeId;
    int lineId;

    [System.Serializable]
    public class WeekData
    {
        public string name;
        public UIToggle toggle;
        public UILabel dayLabel;
    }

    public WeekData[] weekData;

    /// <summary>
    /// panelDisplayed is true while the plane panel shows. canSwitchPanel is false for the whole
    /// length of a switch coroutine.
    /// </summary>
    public bool panelDisplayed = true;
    public bool canSwitchPanel = true;

    /// <summary>
    /// This is the cache key for this card's picture. The shared CacheHandler events fire for every
    /// image, so the handlers compare against this key.
    /// </summary>
    private string planeImageName = string.Empty;

    private APIJSON.LINE.Aircraft aircraft;

    public void Initialize(APIJSON.LINE.Aircraft aircraft, int lineId)
    {
        planeName.text = aircraft.name;
        planeType.text = aircraft.model.name;
        planeId = aircraft.id;
        this.aircraft = aircraft;
        this.lineId = lineId;

        // Index i pairs toggle i with day i, so weekData and flightByDay each need at least seven
        // entries.
        for (int i = 0; i < 7; i++)
        {
            weekData[i].toggle.Set(aircraft.flightByDay[i].hasFlight, false);
            weekData[i].dayLabel.text = aircraft.flightByDay[i].day;
        }

        LoadTexture(aircraft.skin.picturePath);

        EventDelegate.Add(eventTrigger.onClick, changePanel);
        EventDelegate.Add(scheduleButton.onClick, OpenPlanning);
        EventDelegate.Add(detailButton.onClick, OpenAircraftList);
    }

    public void LoadTexture(string url)
    {
        planeImageName = AMTools.GetImageNameFromURL(url);
        Texture2D loadedTex;

        // On a cache hit the texture is applied at once. Otherwise both handlers are subscribed
        // before AddToCache, so a result raised during that call still reaches them.
        if (CacheHandler.IsItemExisting(planeImageName, out loadedTex))
        {
            planeTexture.GetComponent<UITexture>().mainTexture = loadedTex;
        }
        else
        {
            CacheHandler.OnTextureCached += CheckForTexture;
            CacheHandler.OnTextureFailedToCache += OnTextureFailedToCache;
            CacheHandler.AddToCache(url, planeImageName);
        }
    }

    void OnTextureFailedToCache(string name)
    {
        // Only this card's image detaches the handlers; results for other names leave them
        // subscribed.
        if (name == planeImageName)
        {
            CacheHandler.OnTextureCached -= CheckForTexture;
            CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
        }
    }

    public void CheckForTexture(string name, Texture2D texture)
    {
        if (name == planeImageName)
        {
            planeTexture.GetComponent<UITexture>().mainTexture = texture;

            CacheHandler.OnTextureCached -= CheckForTexture;
            CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
        }
    }
    
    /// <summary>
    /// If the load never reported back, this unsubscribes so the static events stop calling into a
    /// destroyed card.
    /// </summary>
    void OnDestroy()
    {
        CacheHandler.OnTextureCached -= CheckForTexture;
        CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
    }

    void OpenPlanning()
    {
        Hashtable args = new Hashtable();
        args.Add("planeId", planeId);
        args.Add("lineId", lineId);
        args.Add("aircraft", aircraft);

        PopupOpener.HashOpenLineAgenda(args);
    }

    void OpenAircraftList()
    {
        PopupOpener.OpenAircraftsList();
        StartCoroutine(OpenAircraftDetails());
    }

    IEnumerator OpenAircraftDetails()
    {
        // Waits a fixed two seconds for the list popup before finding it under the root. It then
        // waits until processing is false, so the planes list is complete before the scan.
        yield return new WaitForSeconds(2f);

        AircraftsListUpdater aircraftsListUpdaterTmp = transform.root.Find("Camera/PopupListeAvions")
            .GetComponent<AircraftsListUpdater>();

        yield return new WaitUntil(() => !aircraftsListUpdaterTmp.processing);

        int nbPlanes = aircraftsListUpdaterTmp.planes.Count;
        // Selects the first entry whose idPlane equals planeId; if none matches, nothing is
        // selected.
        for (int i = 0; i < nbPlanes; i++)
        {
            AircraftInTheList planeInList = aircraftsListUpdaterTmp.planes[i].GetComponent<AircraftInTheList>();
            if (planeInList.idPlane == planeId)
            {
                planeInList.SelectPlane();
                break;
            }
        }
    }

    /// <summary>
    /// Called by UIEventTrigger (OnClick) // Change the UIPanel to display bouton or plane information
    /// </summary>
    public void changePanel()
    {

        // This blocks the click while any card under the parent is animating. For example, if card
        // A shows buttons and card B is clicked, B fades to buttons while A's ResetPanel fades it
        // back to the plane.
        if (IsAllAvailable())
        {
            if (panelDisplayed && canSwitchPanel)
            {
                StartCoroutine(switchToButtons());
            }
            else if (!panelDisplayed && canSwitchPanel)
            {
                StartCoroutine(switchToPlane());
            }

            LineEfficiencyPlane[] planes =
                transform.parent.GetComponentsInChildren<LineEfficiencyPlane>();
            for (int i = 0; i < planes.Length; i++)
            {
                if (planes[i] != this)
                {
                    planes[i].ResetPanel();
                }
            }
        }
    }

    /// <summary>
    /// This acts only on a card that shows buttons and is idle; otherwise it does nothing.
    /// </summary>
    public void ResetPanel()
    {
        if (!panelDisplayed && canSwitchPanel)
        {
            StartCoroutine(switchToPlane());
        }
    }

    bool IsAllAvailable()
    {
        LineEfficiencyPlane[] planes = transform.parent.GetComponentsInChildren<LineEfficiencyPlane>();

        for (int i = 0; i < planes.Length; i++)
        {
            if (!planes[i].canSwitchPanel)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Switch animation routine
    /// </summary>
    IEnumerator switchToButtons()
    {
        // The state is re-checked so a stale call does nothing. The two fades run one after the
        // other, and switching stays locked for the sum of both durations.
        if (panelDisplayed)
        {
            canSwitchPanel = false;
            planePanelAlpha.Toggle();

            yield return new WaitForSeconds(planePanelAlpha.duration);

            buttonsPanelAlpha.Toggle();

            yield return new WaitForSeconds(buttonsPanelAlpha.duration);

            panelDisplayed = false;
            canSwitchPanel = true;
        }
    }

    /// <summary>
    /// Switch animation routine
    /// </summary>
    IEnumerator switchToPlane()
    {
        // Mirrors switchToButtons: the buttons fade out before the plane panel fades in, then
        // panelDisplayed and the lock are restored.
        if (!panelDisplayed)
        {
            canSwitchPanel = false;
            buttonsPanelAlpha.Toggle();
            yield return new WaitForSeconds(buttonsPanelAlpha.duration);
            planePanelAlpha.Toggle();
            yield return new WaitForSeconds(planePanelAlpha.duration);
            panelDisplayed = true;
            canSwitchPanel = true;
        }
    }
}
