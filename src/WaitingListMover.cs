// The legacy waiting-list drawer, written from its callers: the present waiting-list side overlay
// (HomePage.SideOverlay.WaitingList) shows and validates the deliveries; this keeps the legacy names and totals.
using System.Collections.Generic;
using UnityEngine;

public class WaitingListMover : MonoBehaviour
{
	// How the last validation was asked: one task, or all of them.
	public enum StateValidation
	{
		Single,
		All
	}

	private static WaitingListMover _instance;

	public static StateValidation validationState;

	// Amount (AM Coins) asked to finish at once every task of the list.
	private static long _totalPrice;

	// The events whose delivery is an aircraft going to a new hub.
	private readonly Dictionary<int, bool> _aircraftToNewHub = new Dictionary<int, bool>();

	public bool showDetailPanel;

	public static WaitingListMover instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<WaitingListMover>();
			}
			if (_instance == null)
			{
				_instance = new GameObject("WaitingListMover").AddComponent<WaitingListMover>();
			}
			return _instance;
		}
	}

	public bool isOpened => HomePage.SideOverlay.WaitingList.Instance != null && HomePage.SideOverlay.WaitingList.Instance.isOpen;

	// Opens the waiting list when closed, closes it when open.
	public void OpenDrawer()
	{
		HomePage.SideOverlay.WaitingList list = HomePage.SideOverlay.WaitingList.Instance;
		if (list == null)
		{
			return;
		}
		if (list.isOpen)
		{
			list.Close();
		}
		else
		{
			list.Open();
		}
	}

	// A refreshed list: the total to finish every task is the sum of their prices; an open list with no
	// refresh of its own shows it.
	public void AM_API_WaitingList_OnWaitingListRefreshed(APIJSON.EVENT.EventList eventList)
	{
		_totalPrice = 0;
		if (eventList != null && eventList.list != null)
		{
			foreach (APIJSON.EVENT.Event waitingEvent in eventList.list)
			{
				_totalPrice += waitingEvent.amount;
			}
		}
		if (eventList != null && eventList.status != 0 && !isOpened && HomePage.SideOverlay.WaitingList.Instance != null && showDetailPanel)
		{
			showDetailPanel = false;
			HomePage.SideOverlay.WaitingList.Open(eventList);
		}
	}

	public void AddToAvionNewHub(int eventId, bool newHub)
	{
		_aircraftToNewHub[eventId] = newHub;
	}

	public static void UpdateTotalPrice(int amount)
	{
		_totalPrice += amount;
	}

	// Finishes one task at once (the server takes its price).
	public static void SpeedFinishTask(int idEvent, int amount)
	{
		validationState = StateValidation.Single;
		HomePage.SideOverlay.WaitingList.ValidateTaskSingle(idEvent);
	}

	// Shows the delivery of the last bought or rented aircraft.
	public static void FinishLastDelivery(APIJSON.EVENT.Event[] events, System.DateTime serverDate)
	{
		if (events == null || events.Length == 0)
		{
			return;
		}
		HomePage.SideOverlay.WaitingList.OpenDeliveryOverlayWithEvent(events[0], serverDate, events[0].label);
	}
}
