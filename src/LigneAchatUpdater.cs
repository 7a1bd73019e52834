/*
 * Popup that lists the player's hubs and leads to a world-map country pick for buying a line. Init
 * subscribes to the hub response and bad-connection events, then requests the hubs. The response
 * spawns one clickable row per hub, each bound to SelectHub with the hub id, the first word of its
 * name and its record. SelectHub stores the hub, shows a guide overlay built in SetParameters, and
 * hides this popup without destroying it. From the map, SelectCountry opens the country popup with
 * the stored hub, while the overlay's return button reopens this popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using I2.Loc;

public class LigneAchatUpdater : AMPopup {

    /// <summary>
    /// Set in Start and passed in the handler dictionary when the hub response arrives.
    /// </summary>
    private static LigneAchatUpdater _instance;

    [SerializeField]
    private GameObject _hubPrefab;

    [SerializeField]
    private GameObject _womanPrefab;

    [SerializeField]
    private GameObject _hubGrid;

    [HideInInspector]
    public GameObject _woman;

    private int _hubId;
    private string _hubName;
    /// <summary>
    /// Public and static, so the last selected hub record is reachable without an instance.
    /// </summary>
    public static APIJSON.HUBS.Hubs _hubInfos;
    private int _aircraftCount;

    private bool _isOpened;

    private static EventDelegate.Callback ate;

    public List<GameObject> hubs;

    void Start() {
        _instance = this;
        hubs = new List<GameObject>();
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    public override void SetParameters() {
        base.SetParameters();
        _loadingContainer = gameObject;
        // The overlay is parented under the UI camera object rather than this popup, so it stays
        // visible when SelectHub hides the popup; Close destroys it explicitly.
        _woman = NGUITools.AddChild(transform.root.GetComponentInChildren<UICamera>().gameObject, _womanPrefab);
        _woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLigne/Woman/Label");
        _woman.transform.Find("Woman/Sprite/Timer").GetComponent<UILabel>().text = string.Empty;
        // HD values are double the standard ones: font 52 against 26, label offset 84,12 against
        // 42,6, overlay at -400 against -200.
        _woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().fontSize = AMTools.isHD ? 52 : 26;
        _woman.transform.Find("Woman/Sprite/Label").localPosition = new Vector3(AMTools.isHD ? 84 : 42, AMTools.isHD ? 12 : 6, 0);
        _woman.transform.localPosition = new Vector3(0, AMTools.isHD ? -400 : -200, 0);

        // Hidden until a hub is chosen.
        _woman.SetActive(false);

        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate {
            AMPopupManager.ClosePopup();
        });

        // The overlay's return button leads back from the map to the hub list.
        EventDelegate.Add(_woman.transform.Find("Woman/ReturnButton").GetComponent<UIEventTrigger>().onClick, ReturnFromPlanisphere);
    }

    public override void Init() {
        base.Init();
        // The loading indicator stays until the hub response has built the rows, or until Close
        // runs.
        _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1.0f, 11000);
        BugHandler.SetCurrentPosition("Achat de ligne(Liste des hubs)");
        _loading = true;
        // Both handlers are attached before the request is sent; Close and OnDestroy detach them.
        AM.API.Hubs.OnHubsRequestFinished += OnHubsRequestFinished;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.Hubs.RequestHubs();
        _refresh = false;
    }

    void HandleOnBadConnection() {
        System.Collections.Hashtable errorParams = new System.Collections.Hashtable();
        // With _refresh false, as Init leaves it, the error parameters carry Request "AllHubs";
        // otherwise an empty table is passed.
        if (!_refresh) {
            errorParams.Add("Request", "AllHubs");
        }
        MainRouter.ErrorHandler.OpenError(errorParams);
    }

    void OnHubsRequestFinished(APIJSON.HUBS.HubsRequest hubsRequest) {

        APIJSON.HUBS.Hubs[] hubs = hubsRequest.hubs;
        // Collects the objects the row-building callback relies on and passes them to
        // AMTools.CallBackFunction with the lambda, using NullReferenceException as its type
        // argument.
        var handler = new Dictionary<string, object> { { "hubPrefab", _hubPrefab }, { "hubs", hubs }, { "hubGrid", _hubGrid }, { "instance", _instance } };

        AMTools.CallBackFunction<System.NullReferenceException>("OnHubsRequestFinished", gameObject, handler, () => {
            for (int i = 0; i < hubs.Length; ++i) {
                GameObject hub = NGUITools.AddChild(_hubGrid, _hubPrefab);
                hub.GetComponent<HubLigneElement>().UpdateHub(hubs[i]);
                hub.transform.Find("Categorie/Cat").GetComponent<UISprite>().spriteName = "cat" + hubs[i].category;
                hub.transform.Find("Taxe/Prix").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(hubs[i].tax, false, false) + " $" + ScriptLocalization.Get("Prefab/HubAchatLigne/Taxe/Prix");

                // The delegate is resolved by method name, and its three parameters are filled by
                // position to match SelectHub(hubId, name, hubInfos).
                EventDelegate ed = new EventDelegate(this, "SelectHub");
                ed.parameters[0].value = hubs[i].id;
                // Only the first space-separated word is kept, e.g. "Paris Charles de Gaulle"
                // gives "Paris".
                string[] splittedName = hubs[i].name.Split(' ');
                ed.parameters[1].value = splittedName[0];
                ed.parameters[2].value = hubs[i];
                EventDelegate.Add(hub.GetComponent<UIEventTrigger>().onClick, ed);
                this.hubs.Add(hub);
            }
            // Lays the rows out once all of them are added.
            _hubGrid.GetComponent<UIGrid>().Reposition();
            if (_indicator != null) {
                AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
            }
            // Connection errors after the list is built no longer open the hub-list error.
            AM.API.User.OnBadConnection -= HandleOnBadConnection;
            _loading = false;
        });
    }

    public void SelectHub(int hubId, string name, APIJSON.HUBS.Hubs hubInfos) {
        BugHandler.SetCurrentPosition("Achat de ligne(Carte)");
        Debug.Log("SelectHub");
        _hubId = hubId;
        _hubName = name;
        _hubInfos = hubInfos;
        Debug.Log("SELECTED HUB:" + _hubInfos.ToString());
        _aircraftCount = hubInfos.aircraftCount;
        EventDelegate ed = new EventDelegate(this, "SelectCountry");
        PlanisphereButtonManager.OpenButton(ed);
        _woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLigne/Woman/Label");
        // A hub with zero or fewer aircraft shows a localized timer message at HD-doubled size and
        // offset; otherwise the timer text is cleared.
        if (_aircraftCount <= 0) {
            _woman.transform.Find("Woman/Sprite/Timer").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLigne/Woman/Timer/Label");
            _woman.transform.Find("Woman/Sprite/Timer").GetComponent<UILabel>().fontSize = AMTools.isHD ? 44 : 22;
            _woman.transform.Find("Woman/Sprite/Timer").localPosition = new Vector3(AMTools.isHD ? 90 : 45, AMTools.isHD ? -40 : -20, 0);
        } else {
            _woman.transform.Find("Woman/Sprite/Timer").GetComponent<UILabel>().text = string.Empty;
        }
        _woman.SetActive(true);
        StartCoroutine(DesactivateTextureHD());
        _isOpened = false;
        Zoom.SetZoom(1);
        // The popup is hidden, not destroyed, so ReturnFromPlanisphere can reopen it with its rows
        // intact.
        AMPopupManager.ClosePopupWithoutDestroy();
    }

    /// <summary>
    /// Undoes Init by removing the indicator and both API subscriptions, then clears the row
    /// references and destroys the overlay.
    /// </summary>
    public override void Close() {
        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        hubs.Clear();
        Destroy(_woman);
    }

    IEnumerator DesactivateTextureHD() {
        // The wait is 0.01 s of scaled time, so the component is disabled on a later frame after
        // the overlay has been activated.
        yield return new WaitForSeconds(0.01f);
        _woman.transform.Find("Woman/Sprite").GetComponent<TextureHD>().enabled = false;
    }

    /// <summary>
    /// Called by the map button with the chosen country's slug, which is forwarded with the stored
    /// hub id, name and record.
    /// </summary>
    public void SelectCountry(string name) {
        Debug.Log("SLUG : " + name);
        _woman.SetActive(false);
        PlanisphereButtonManager.CloseButton();
        Hashtable hash = new Hashtable {
            { "hubId", _hubId },
            { "slug", name },
            { "hubName", _hubName },
            { "hub", _hubInfos }
        };
        AMPopupManager.instance.OpenPopupWithParams("Ligne Achat Country", hash, false);
    }

    public void ReturnFromPlanisphere() {
        BugHandler.SetCurrentPosition("Achat de ligne(Liste des hubs)");
        PlanisphereButtonManager.CloseButton();
        AMPopupManager.OpenPopupNotDestroyed();
        _woman.SetActive(false);
    }

    /// <summary>
    /// Returns early when the overlay was never created or has been destroyed; otherwise both
    /// overlay texts are rewritten in the new language.
    /// </summary>
    void LocalizeEvent() {
        if (_woman == null) {
            return;
        }
        _woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLigne/Woman/Label");
        _woman.transform.Find("Woman/Sprite/Timer").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLigne/Woman/Timer/Label");
    }

    /// <summary>
    /// Removes all three subscriptions, including the localization one that Close leaves in place.
    /// </summary>
    void OnDestroy() {
        AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }
}
