/*
 * Fetches the chosen hub's aircraft from the server and fills the list with one element per
 * aircraft. The answer handler is subscribed before the request and removed either when the answer
 * arrives or in Clean, so a cleaned popup no longer reacts. A failed answer shows the server's
 * error and runs AMPopupManager.ClosePopup when that error closes. A click on an element passes
 * that element's aircraft on to the line selection.
 */
using System.Collections;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_HUBS;
using UnityEngine;

// "Planning Aircraft Selection": the aircraft of the hub chosen before (hash "hub", from the planning's hub list, a
// line's details or a line purchase); choosing one opens the lines it can fly, to plan its week.
public class PlanningAircraftSelection : AMPopupStandard
{
	[SerializeField]
	private ListData _listData;

	private Hub _hub;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		// The hash must hold a Hub under "hub"; without one, RequestAircrafts fails on _hub.id.
		_hub = (Hub)hash["hub"];
		LoadAircrafts();
	}

	private void LoadAircrafts()
	{
		_loading = true;
		AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished += OnAircraftsRequestFinished;
		SetRetryAction(RequestAircrafts);
		RequestAircrafts();
	}

	private void RequestAircrafts()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Aircrafts.RequestAllAircraftsOptimized(_hub.id);
	}

	private void OnAircraftsRequestFinished(AircraftsListResult result)
	{
		AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= OnAircraftsRequestFinished;
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		_loading = false;
		// Status 0 is the failure case, and the list is left as it was.
		if (result.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(result);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			return;
		}
		_listData.Grid.Clear();
		for (int i = 0; i < result.aircraftList.Length; i++)
		{
			SimpleAircraftProfile aircraft = result.aircraftList[i];
			var entry = _listData.Grid.AddGameObject<PlanningAircraftElement>(_listData.ItemPrefab);
			// Each element's object is named after its index in the answer.
			entry.Value.name = i.ToString();
			entry.Key.Init(aircraft, true);
			entry.Key.EndLoading();
			// The aircraft variable is declared inside the loop, so each button's lambda keeps its
			// own aircraft.
			EventDelegate.Add(entry.Value.GetComponent<UIButton>().onClick, () => SelectAircraft(aircraft));
		}
		_listData.Grid.ResetPosition();
	}

	private static void SelectAircraft(SimpleAircraftProfile aircraft)
	{
		Hashtable hash = new Hashtable();
		hash.Add("aircraft", aircraft);
		PopupOpener.HashOpenPlanningLineSelection(hash);
	}

	protected override void Clean()
	{
		base.Clean();
		AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= OnAircraftsRequestFinished;
	}
}
