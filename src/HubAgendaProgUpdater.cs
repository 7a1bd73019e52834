using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using APIJSON.HUBS;
using I2.Loc;

/// <summary>
/// A popup that lists the player's hubs for flight planning, or skips straight to the plane agenda.
/// Init goes to "Plane Agenda" when a saved hub exists, no guided tour is running and the popup was
/// not opened with parameters. Otherwise it shows a loading indicator, asks the API for the hubs
/// and builds one row per hub when the answer comes back. InitWithParams marks itself through
/// fromWithParams and, under the same saved-hub and guided-tour test, opens "Plane Agenda" with the
/// given id. Close and StartAfterReset destroy the built rows. The hubs-finished and bad-connection
/// handlers are removed once the list has been built.
/// </summary>
public class HubAgendaProgUpdater : AMPopup
{
    #region MEMBERS

    private int hubID = -1;
    [SerializeField] private GameObject panelHubs;
    [SerializeField] private GameObject hubPrefab;
    public List<GameObject> hubs;
    private bool opened = true;
	
    public float xPosition;
    Transform categories;

	/// <summary>
	/// Set by InitWithParams and cleared by Close. Init reads it to skip its redirect to the plane
	/// agenda.
	/// </summary>
	private bool fromWithParams = false;

    #endregion

    #region PUBLIC VOID

    public static HubAgendaProgUpdater instance = null;

	static EventDelegate.Callback atb;

	void Start () 
	{
		instance = this;
	}

    public override void SetParameters()
    {
		base.SetParameters();

		// The loading indicator is attached to this popup itself.
		_loadingContainer = this.gameObject;

		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate() {
			AMPopupManager.ClosePopup();
		});
    }
	
    public override void Init()
    {
        base.Init();

		if(API_AM_Info.HubJSONSave != null && !GuidedTourManager.instance.isGuidedVisiteInProgress && !fromWithParams)
		{
			PlaneAgendaProgUpdater.changingHub = false;
			AMPopupManager.instance.OpenPopupWithParams( "Plane Agenda", new Hashtable());
			BugHandler.SetCurrentPosition("Liste des Avions(Planning des vols)");
		}
		else
		{
			if(_indicator == null)
			{
				_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1.0f, 11000);
			}

			BugHandler.SetCurrentPosition("Liste des hubs(Planning des vols)");

			 _loading = true;

			// Removing before adding keeps a single subscription when Init runs more than once, so
			// rows are not built twice for one answer.
			AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
			AM.API.Hubs.OnHubsRequestFinished += OnHubsRequestFinished;
			AM.API.Hubs.RequestHubs();

			_refresh = false;
			AM.API.User.OnBadConnection += HandleOnBadConnection;
		}
    }

	public override void InitWithParams(Hashtable hash)
	{
		// The flag is set before the base call, so Init sees it as set from here until Close.
		fromWithParams = true;
		base.InitWithParams (hash);

		if(API_AM_Info.HubJSONSave != null && !GuidedTourManager.instance.isGuidedVisiteInProgress)
		{
			PlaneAgendaProgUpdater.changingHub = false;
			Hashtable h = new Hashtable();
			// The "id" entry must be present in the incoming table, since ToString is called on it
			// directly.
			h.Add("id", hash["id"].ToString());
			AMPopupManager.instance.OpenPopupWithParams( "Plane Agenda", h);
			BugHandler.SetCurrentPosition("Liste des Avions(Planning des vols)");
		}
	}

    /// <summary>
    /// Reloads the list: it clears the old rows first, then requests the hubs again the same way
    /// Init does. Here both handlers are removed and added again so each stays subscribed once.
    /// </summary>
    public override void StartAfterReset()
    {
		if(_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1.0f, 11000);
		}

		UnPopulateHubs();

		BugHandler.SetCurrentPosition("Liste des hubs(Planning des vols)");

		_loading = true;

		AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
		AM.API.Hubs.OnHubsRequestFinished += OnHubsRequestFinished;
		AM.API.Hubs.RequestHubs();

		_refresh = false;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		AM.API.User.OnBadConnection += HandleOnBadConnection;
    }
	
	private void HandleOnBadConnection()
	{
		ErrorHandler errorH = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable();
		// The "Request" key is added only when _refresh is false, and every path shown here sets
		// _refresh to false before any answer arrives.
		if(!_refresh)
		{
			hash.Add("Request", "HubAgendaProg");
		}
		errorH.OpenError(hash);
	}

	public override void Close ()
	{
		fromWithParams = false;
		if(_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
		UnPopulateHubs();
		AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
	}

	private void UnPopulateHubs()
	{
		if(hubs != null)
		{
			for(int i = 0; i < hubs.Count; i++)
			{
				Destroy(hubs[i]);
			}
			hubs.Clear();
        }
	}

	private void OnHubsRequestFinished(HubsRequest hubsRequest)
	{
		// A new list replaces the previous reference, so rows must already be destroyed by
		// UnPopulateHubs (as StartAfterReset does) or they stay in the panel.
		hubs = new List<GameObject>();
		for(int i = 0; i < hubsRequest.hubs.Length; i++)
		{
			GameObject hubPrefabCopy = NGUITools.AddChild(panelHubs, hubPrefab);
			hubPrefabCopy.GetComponent<HubLigneElement>().UpdateHub(hubsRequest.hubs[i]);
			hubPrefabCopy.transform.Find("Categorie/Cat").GetComponent<UISprite>().spriteName = "cat" + hubsRequest.hubs[i].category;
			
			hubPrefabCopy.transform.Find ("Taxe/Prix").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (hubsRequest.hubs [i].tax) + " " + ScriptLocalization.Get ("Prefab/HubAchatLigne/Taxe/Prix");

			// Clicking a row calls OpenPlaneList by name on that row's HubLigneElement.
			hubPrefabCopy.GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(hubPrefabCopy.GetComponent<HubLigneElement>(), "OpenPlaneList"));

			hubs.Add(hubPrefabCopy);
		}

		Dictionary<string, object> hash = new Dictionary<string, object>();
		hash.Add("panelHubs", panelHubs);
		// The grid reposition and panel refresh run through AMTools.CallBackFunction. It is given
		// a label, this object, panelHubs and the NullReferenceException type.
		AMTools.CallBackFunction<System.NullReferenceException>("HubAgendaProgUpdater.OnHubsRequestFinished", this.gameObject, hash, delegate() {
			panelHubs.GetComponent<UIGrid>().Reposition();
			panelHubs.GetComponent<UIPanel>().SetDirty();
		});



		if(_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
		_loading = false;


		// Both handlers are removed once the list is built, so each request builds rows once. A
		// new request must subscribe again, as Init and StartAfterReset do.
		AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
	}

    #endregion
}
