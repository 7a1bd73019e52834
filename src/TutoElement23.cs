/*
 * Tutorial slide that asks the server for the hub list on Init and shows the first hub as a single
 * clickable row with a pointing finger. Init subscribes to the bad-connection and hub-result
 * events before sending. OnHubsFinished builds the row, then unsubscribes both handlers whether or
 * not the reply succeeded.
 */
using System;
using APIJSON.HUBS;
using I2.Loc;
using SimpleJSON;
using UnityEngine;

public class TutoElement23 : ATutoElement
{
	public GameObject _hubGrid;

	public GameObject _hubPrefab;

	public GameObject _finger;

	public GameObject _bubble;

	public override int _serverStep
	{
		get
		{
			return 14;
		}
	}

	public override int _positionStep
	{
		get
		{
			return 23;
		}
	}

	private void Start()
	{
	}

	public override void Init()
	{
		base.Init();
		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
		AM.API.Hubs.OnHubsRequestFinished += new API_AM_HUBS.OnHubsFinishedHandler(this.OnHubsFinished);
		AM.API.Hubs.RequestHubs();
	}

	public override void Action()
	{
		Debug.Log("Tuto23");
		this._myManager.GoToNextSlide(true);
	}

	private void OnHubsFinished(HubsRequest hubsRequest)
	{
		Hubs[] hubs = hubsRequest.hubs;
		if (hubsRequest.status == 0)
		{
			Debug.Log("Error stauts 0 on tuto23 step14");
		}
		else
		{
			// The panel stays hidden while the row is built and returns to full alpha after the
			// grid repositions.
			this._hubGrid.transform.parent.GetComponent<UIPanel>().alpha = 0f;
			UITweener[] components = this._bubble.GetComponents<UITweener>();
			for (int i = 0; i < components.Length; i++)
			{
				UITweener uITweener = components[i];
				uITweener.PlayForward();
			}
			GameObject gameObject = NGUITools.AddChild(this._hubGrid, this._hubPrefab);
			gameObject.GetComponent<HubLigneElement>().UpdateHub(hubs[0]);
			// The prefab's own click handlers are cleared, so a click only opens the plane list
			// for this row.
			gameObject.GetComponent<UIEventTrigger>().onClick.Clear();
			// Categories above 1 swap in sprite "catN", so category 3 shows "cat3". Category 1 or
			// less keeps the prefab's sprite.
			if (hubs[0].category > 1)
			{
				gameObject.transform.Find("Categorie/Cat").GetComponent<UISprite>().spriteName = "cat" + hubs[0].category;
			}
			gameObject.transform.Find("Taxe/Prix").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(hubs[0].tax, false, false) + " " + ScriptLocalization.Get("Prefab/HubAchatLigne/Taxe/Prix");
			gameObject.GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(gameObject.GetComponent<HubLigneElement>(), "OpenPlaneList"));
			this._hubGrid.transform.parent.GetComponent<UIPanel>().alpha = 1f;
			this._hubGrid.GetComponent<UIGrid>().Reposition();
			this._finger.SetActive(true);
		}
		AM.API.User.OnBadConnection -= this.HandleOnBadConnection;
		AM.API.Hubs.OnHubsRequestFinished -= new API_AM_HUBS.OnHubsFinishedHandler(this.OnHubsFinished);
	}

	private void HandleOnBadConnection()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable.Add("Request", "AllHubs");
		errorHandler.OpenError(hashtable);
	}

	public void Select(JSONNode node)
	{
		// Stores hub id 1 in the manager, then advances.
		this._myManager._hubId = 1;
		this._myManager.GoToNextSlide(true);
	}
}
