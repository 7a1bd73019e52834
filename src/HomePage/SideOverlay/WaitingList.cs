/*
 * Shows the server's waiting list of timed events as Delivery items in a scrollable grid, inside a
 * side overlay that many static entry points reach through the Instance singleton. Display and
 * EnableWaitingListRefresh request a refresh, and the refresh handler reconciles existing Delivery
 * objects with the returned list, creates missing ones, highlights ids not seen before and sorts
 * the grid. Validating one, several or all tasks attaches a one-shot handler to the API's
 * validation event; that handler updates resources, shows a reward popup chosen by event type and
 * requests a fresh list. Before each request a retry callback is stored, and the connection-error
 * popup receives it when API.User reports a bad connection.
 */
using System;
using System.Collections;
using System.Linq;
using APIJSON.EVENT;
using I2.Loc;
using UnityEngine;
using static AM; // AM is the API root class
using System.Collections.Generic;
using Helper;
using SimpleJSON;
using Event = APIJSON.EVENT.Event;


namespace HomePage.SideOverlay
{
	public class WaitingList : SideOverlay
	{
		/// <summary>
		/// Assigned in Start, and the static methods dereference it, so they depend on Start having
		/// run.
		/// </summary>
		public static WaitingList Instance;

		/// <summary>
		/// Set by Display and cleared by Close; it gates highlighting and decides whether the
		/// validation handlers toggle the left panel.
		/// </summary>
		public bool isOpen { get; private set; }

		public GameObject DeliveryItem;

		public GridWithScrollView GridWithScrollView;

		public UILabel NoDeliveryLabel;
		public UISpriteStyleData buttonMainStyle;
		public UISpriteStyleData buttonInactiveStyle;

		/// <summary>
		/// Last list whose status was not 0. It is static so the badge, count and price helpers can
		/// read it without the instance.
		/// </summary>
		private static EventList _eventList;

		public DeliveryOverlay deliveryOverlay;
		
		//List des deliveries présent ds la grid
		List<Delivery> _deliveries = new List<Delivery>();

		/// <summary>
		/// Read when the refresh started by OpenDeliveryOverlay completes, because the one-shot
		/// handler does not receive the key.
		/// </summary>
		private static string overlayTitleKey;

		public LeftOverlayPanelManager leftPanel;
		
		//Liste des id des task déjà connues quand la waitinglist est ouverte et est refreshed
		//Permet d'éviter de highlight des tasks déjà validées (e.g Reservation validée) 
		private List<int> alreadyExistingIds = new List<int>();
		
		/// <summary>
		/// False until the first refresh completes. Items loaded by that first refresh are recorded
		/// in alreadyExistingIds unhighlighted, so only later arrivals stand out.
		/// </summary>
		private bool shouldHighlight;
		
		public UILabel DeliverAllButtonLabel;
		public UIButton DeliverAllButton;
		
		/// <summary>
		/// Cached by InitDeliverAllButtonElements so EnableDeliverAllButton does not look the
		/// components up on each call.
		/// </summary>
		private UISpriteStyleApplier _deliverAllSpriteApplier;
		private UISprite _deliverAllUISprite;
		private BoxCollider _deliverAllCollider;
		
		/// <summary>
		/// Static so Close can close the shared confirmation popup that OpenConfirmationPopup
		/// opened.
		/// </summary>
		private static bool _isConfirmationPopupOpened;
		/// <summary>
		/// Request to rerun when the connection fails; it is handed to the error popup by
		/// HandleOnBadConnection.
		/// </summary>
		private EventDelegate.Callback _retryCallback;

		private void Start()
		{
			Instance = this;
			InitDeliverAllButtonElements();
			// Subscribed for the component's whole lifetime, so refreshes requested elsewhere also
			// rebuild the grid while the overlay is closed.
			API.WaitingList.OnWaitingListRefreshed += WaitingListOnOnWaitingListRefreshed;
		}

		private void OnDestroy()
		{
			API.WaitingList.OnWaitingListRefreshed -= WaitingListOnOnWaitingListRefreshed;
			// Removing a delegate that is not subscribed leaves a C# event unchanged, so this is
			// harmless if no request is pending.
			API.User.OnBadConnection -= HandleOnBadConnection;
		}

		private void InitDeliverAllButtonElements()
		{
			_deliverAllSpriteApplier = DeliverAllButton.GetComponent<UISpriteStyleApplier>();
			_deliverAllUISprite = DeliverAllButton.GetComponent<UISprite>();
			_deliverAllCollider = DeliverAllButton.GetComponent<BoxCollider>();
		}

		public void Open()
		{
			leftPanel.Toggle();
			leftPanel.SetDisplayType(this);
			Display();
		}

		public override void Display()
		{
			base.Display();
			isOpen = true;
			// Each display starts a request, and the grid is rebuilt only when
			// WaitingListOnOnWaitingListRefreshed receives the answer.
			StartRefreshWaitingListRequest();
		}

		public override void Close()
		{
			base.Close();
			isOpen = false;
			// Closes a pending deliver-all confirmation so it does not stay open after the overlay
			// closes.
			if (_isConfirmationPopupOpened)
			{
				HomePopupManager.ConfirmationPopup().Close();
				_isConfirmationPopupOpened = false;
			}
		}

		public static void OpenDeliveryOverlay(string titleKey)
		{
			overlayTitleKey = titleKey;
			// One-shot subscription that the handler removes itself. The normal refresh handler
			// also receives the same response.
			API.WaitingList.OnWaitingListRefreshed += Instance.OnWaitingListRefreshed_OpenOverlay;
			FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
			// On a connection error, the retry repeats this whole method with the same title key.
			Instance.SetRetryCallback(() => OpenDeliveryOverlay(titleKey));
			API.WaitingList.RefreshWaitingList();
		}

		public static void OpenDeliveryOverlayWithEvent(Event lastEvent, DateTime dateTime, string titleKey)
		{
			overlayTitleKey = titleKey;
			Instance.deliveryOverlay.OpenWithoutLoading(new List<Event> { lastEvent }, dateTime, titleKey);
		}
		
		private void OnWaitingListRefreshed_OpenOverlay(EventList eventList)
		{
			API.WaitingList.OnWaitingListRefreshed -= Instance.OnWaitingListRefreshed_OpenOverlay;
			// Status 0 marks a server error. The loader started in OpenDeliveryOverlay is ended
			// here and the overlay closes.
			if (eventList.status == 0)
			{
				ErrorPopup.DisplayErrorFromServer(eventList);
				FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
				Close();
				return;
			}
			
			// Takes the newest createdAt, then every event with exactly that timestamp. Example:
			// events created at 10:00, 10:05 and 10:05 give the overlay the two 10:05 events.
			var lastEvent = eventList.list.OrderByDescending(x => x.createdAt.GetDateTime()).FirstOrDefault();
			var firstEventsWithSameDate = eventList.list.Where(x => x.createdAt.GetDateTime() == lastEvent.createdAt.GetDateTime()).ToList();
			deliveryOverlay.Open(firstEventsWithSameDate, eventList.GetIrlDateTime(), overlayTitleKey);
		}
		
		public static void Open(EventList eventList)
		{
			// Fills the grid from a list the caller already has. Open then calls Display, which
			// still requests another refresh.
			Instance.WaitingListOnOnWaitingListRefreshed(eventList);
			Instance.Open();
		}

		public static void CloseLeftPanel()
		{
			Instance.leftPanel.CloseIfOpened();
		}
		public static void DisableWaitingListRefresh()
		{
			// Detaches the refresh handler so later refreshes leave the grid untouched until
			// EnableWaitingListRefresh.
			API.WaitingList.OnWaitingListRefreshed -= Instance.WaitingListOnOnWaitingListRefreshed;
		}

		public static void EnableWaitingListRefresh()
		{
			// Re-attaches the handler and requests at once so the grid catches up on anything it
			// missed.
			API.WaitingList.OnWaitingListRefreshed += Instance.WaitingListOnOnWaitingListRefreshed;
			Instance.StartRefreshWaitingListRequest();
		}

		private void StartRefreshWaitingListRequest()
		{
			API.WaitingList.RefreshWaitingList();
			// Removing before adding keeps a single bad-connection subscription however many times
			// a request is started.
			API.User.OnBadConnection -= HandleOnBadConnection;
			API.User.OnBadConnection += HandleOnBadConnection;
			// Retry repeats this method, which sends the request again and resubscribes the
			// bad-connection handler.
			SetRetryCallback(StartRefreshWaitingListRequest);
		}

		private void WaitingListOnOnWaitingListRefreshed(EventList eventlist)
		{
			// A response arrived, so connection errors no longer apply to this request.
			API.User.OnBadConnection -= HandleOnBadConnection;
			
			if (eventlist.status == 0)
			{
				ErrorPopup.DisplayErrorFromServer(eventlist);
				Close();
				return;
			}
			
			if (!_deliveries.IsNullEmpty())
			{
				// Stale items are collected first because removing from _deliveries inside its own
				// foreach would throw InvalidOperationException.
				var toDelete = new List<Delivery>();
				foreach (Delivery delivery in _deliveries)
				{
					// A delivery whose Id is missing from the new list has its notification
					// cancelled and its GameObject destroyed.
					if (eventlist == null || !Array.Exists(eventlist.list, x => x.id == delivery.Id))
					{
						delivery.CancelNotificationInstant();
						toDelete.Add(delivery);
					}
				}

				foreach (Delivery d in toDelete)
				{
					_deliveries.Remove(d);
					Destroy(d.gameObject);
				}
			}
			
			ClearGridAndResetScroll();
			_eventList = eventlist;

			UpdateForEmptyList(eventlist.list.IsNullEmpty());

			foreach (Event @event in eventlist.list)
			{
				Delivery delivery = null;
				if(!_deliveries.IsNullEmpty())
				{
					// Reuses the existing item with the same id, so an event keeps its GameObject
					// across refreshes and only new ids are instantiated.
					var found = _deliveries.Where(x => x.Id == @event.id);
					if (found.Count() > 0)
					{
						delivery = found.First();
					}
				}

				if (delivery == null)
				{
					// The returned pair's Key is the Delivery component and its Value is the
					// GameObject, which is then activated.
					var obj = GridWithScrollView.AddGameObject<Delivery>(DeliveryItem);
					delivery = obj.Key;
					_deliveries.Add(obj.Key);
					obj.Value.SetActive(true);
				}
			
				delivery.Init(@event, eventlist.GetIrlDateTime());
				

				// The first refresh records each id unhighlighted. Later refreshes while open
				// highlight ids not recorded yet and clear the highlight on known ids. Later
				// refreshes while closed record nothing, so the new ids are highlighted at the
				// next open refresh.
				if (isOpen || !shouldHighlight)
				{
					if (!alreadyExistingIds.Contains(@event.id))
					{
						alreadyExistingIds.Add(@event.id);
						delivery.SetHighlight(shouldHighlight);
					}
					else
					{
						delivery.SetHighlight(false);
					}
				}
			}
			shouldHighlight = true;
			
			// Sorts by SortByRemainingTime: highlighted items first, then by remaining time.
			GridWithScrollView.SetCustomSorting(SortByRemainingTime);
			GridWithScrollView.SetSortingMode(UIGrid.Sorting.Custom);
			GridWithScrollView.Sort();

			GridWithScrollView.ResetPosition();

			WaitingListNotificationBadge.RefreshWaitinglist();
		}

		private void UpdateForEmptyList(bool isEmpty)
		{
			if (isEmpty)
			{
				// Fills #AMOUNT with 0 and keeps only the text before the first colon. Split
				// always returns at least one element, so the text is always cut; a translation
				// like "X: #AMOUNT" becomes "X".
				DeliverAllButtonLabel.text = LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/DeliveryAll").Replace("#AMOUNT","0");
				if (DeliverAllButtonLabel.text.Split(':').Length > 0)
				{
					DeliverAllButtonLabel.text = DeliverAllButtonLabel.text.Split(':')[0];
				}
			}
			NoDeliveryLabel.gameObject.SetActive(isEmpty);
			// The button is active only when there are events and the tutorial is not running.
			EnableDeliverAllButton(!isEmpty && !API_AM_Info.IsInTuto);
		}

		private void EnableDeliverAllButton(bool enable)
		{
			// Disabling removes the collider so clicks stop, and the half alpha plus the inactive
			// style show the state.
			_deliverAllCollider.enabled = enable;
			_deliverAllUISprite.alpha = enable ? 1f : 0.5f;
			_deliverAllSpriteApplier.SetStyle(enable ? buttonMainStyle : buttonInactiveStyle);
		}

		/// <summary>
		/// Comparator for the grid. A highlighted item always precedes an unhighlighted one.
		/// Otherwise shorter remaining time comes first: highlighted 5 min sorts before
		/// unhighlighted 1 min, and 2 min sorts before 7 min.
		/// </summary>
		private int SortByRemainingTime(Transform t1, Transform t2)
		{
			var d1 = t1.GetComponent<Delivery>();
			var d2 = t2.GetComponent<Delivery>();

			if (d1.highlight == d2.highlight)
			{
				if (d1.RemainingTimeSpan < d2.RemainingTimeSpan) return -1;
				if (d1.RemainingTimeSpan == d2.RemainingTimeSpan) return 0;
				return 1;
			}
			if (d1.highlight) return -1;
			return 1;
		}

		private void ClearGridAndResetScroll()
		{
			// Only resets the scroll position. Stale items are removed by the reconciliation loop
			// in the refresh handler.
			GridWithScrollView.ResetPosition();
		}

		public static bool ShouldDisplayIconBadge()
		{
			// False before any successful refresh and when the last list was empty.
			return _eventList != null && _eventList.list.Length > 0;
		}

		public static int GetEventCount()
		{
			return _eventList?.list.Length ?? 0;
		}

		private static int GetTotalDeliveryPrice()
		{
			if(_eventList == null)
				return 0;
			if (_eventList.list.IsNullEmpty())
				return 0;
			// Sums amount over events whose finishAt is still after the server time carried in the
			// list. Example: amounts 5 and 3, with the 3 already finished, give 5. The cutoff is
			// the response time, not the current time.
			return _eventList.list.Where(t => (t.finishAt.GetDateTime() - _eventList.GetIrlDateTime()).TotalSeconds > 0).Sum(t => t.amount);
		}
		
		public static void RefreshDeliverAllSystem()
		{
			int number = GetTotalDeliveryPrice();
			Instance.DeliverAllButtonLabel.text = LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/DeliveryAll").Replace("#AMOUNT", number.ToString());
			// A total of 0 drops the amount text, as in UpdateForEmptyList.
			if (number == 0 && Instance.DeliverAllButtonLabel.text.Split(':').Length >0)
			{
				Instance.DeliverAllButtonLabel.text = Instance.DeliverAllButtonLabel.text.Split(':')[0];
			}
		}
		
		/// <summary>
		/// Handles validation from both ValidateTaskSingle and ValidateMultipleTasks. It removes
		/// its own subscription, closes the overlay if open and picks a reward popup by type on
		/// success. It requests a fresh list even when status is not 1.
		/// </summary>
		private static void AM_API_WaitingList_OnWaitingListValidateSingle(JSONNode json)
		{
			ValidatedEvent validatedEvent = JsonUtility.FromJson<ValidatedEvent>(json.ToString());
			ResourcesUpdater.UpdateResources();
			AM.API.Agenda.RequestAgendaObjectiveList();
			API.WaitingList.OnWaitingListValidateMultiple -= AM_API_WaitingList_OnWaitingListValidateSingle;
			if (Instance.isOpen)
			{
				Instance.leftPanel.Toggle();
				Instance.Close();
			}
			if (validatedEvent.status == 1)
			{
				for (int i = 0; i < validatedEvent.list.Length; i++)
				{
					// Forgetting the validated ids means the same id would be highlighted if it
					// appeared again.
					Instance.alreadyExistingIds.Remove(validatedEvent.list[i].eventId);
				}
				string type = validatedEvent.type; 
				if (type == "loan")
					RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Loan);
				else if (type == "research")
				{
					EventDelegate.Callback researchButtonAction = () =>
					{
						PopupOpener.OpenResearchCenter(false, true);
						RewardPopupManager.CloseSmallReward();
					};

					// The services shortcut button is added only when a target with a nonzero
					// category id is present.
					if (validatedEvent.serviceTarget != null &&
					    validatedEvent.serviceTarget.categoryId != 0)
					{
						string buttonLabel = LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/Research/ButtonServices");
						EventDelegate.Callback servicesAction = () =>
						{
							Hashtable ht = new Hashtable();
							ht.Add("category", "List");
							ht.Add("categoryId", validatedEvent.serviceTarget.categoryId);
							ht.Add("serviceId", validatedEvent.serviceTarget.serviceId);
							PopupOpener.HashOpenServices(ht, false, false, true, true);
							RewardPopupManager.CloseSmallReward();
						};
						RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Research,
							researchButtonAction, servicesAction, null, "", "", "", true, buttonLabel);
					}
					else
					{
						RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Research,
							researchButtonAction);
					}
				}
				else if (type == "mafia")
				{
					RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Laboratory, () =>
					{
						PopupOpener.OpenResearchCenter(false, true);
						RewardPopupManager.CloseSmallReward();
					}, null, null, "", LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/Lab/Title")
						.Replace("#AMOUNT",
							AMTools.AddCurrencyAndFormat(validatedEvent.mafia[0].dollarsAmount, ":dollars:")));
				}
				else if (type == "aircraft")
				{
					if (API_AM_Info.IsInTuto)
						RewardPopupManager.ShowAircraftTutoReward(validatedEvent.list[0]);
					else
						RewardPopupManager.ShowAircraftReward(validatedEvent.list);
				}

				else if (type == "maintenance")
				{
					// Check type "A" gives CheckA, and any other value gives CheckD.
					if (validatedEvent.maintenance[0].checkType == "A")
						RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.CheckA);
					else
						RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.CheckD);
				}
				else if (type == "iataTraining")
				{
					string buttonMessage = LocalizationManager.GetTermTranslation("Popup/StaffHiringPopup/Reward/Footer");
					EventDelegate.Callback action = (() =>
					{
						PopupOpener.OpenStaffGeneralInformations(false, true);
						RewardPopupManager.CloseSmallReward();
					});
					// A null first training entry gives the popup without the trained-workers
					// description.
					if (validatedEvent.iataTraining[0] == null)
						RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.IATA, null, action, null,
							"", "", "", true, buttonMessage);
					else
						RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.IATA, null, action, null,
							"",
							LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/IATA/Description")
								.Replace("#VALUE",
									AMTools.FormatNumberWithSeparator(validatedEvent.iataTraining[0].totalWorkersTrained))
								.Replace("#TREE", validatedEvent.iataTraining[0].courseTo.domain)
								.Replace("#LEVEL", validatedEvent.iataTraining[0].courseTo.level), "", true,
							buttonMessage);

					AirlineInfo.RefreshAirlineInfo();
				}
				else
					RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Delivery);

				// Cargo is only ever switched on here, never off.
				if (validatedEvent.hasCargo)
					AirlineInfo.SetHasCargo(true);
			}

			Instance.StartRefreshWaitingListRequest();
		}

		public static void ValidateTaskSingle(int id)
		{
			API.WaitingList.OnWaitingListValidateMultiple += AM_API_WaitingList_OnWaitingListValidateSingle;
			API.WaitingList.ValidateMultipleTasks(new[] {id});
		}

		public static void ValidateMultipleTasks(int[] ids)
		{
			API.WaitingList.OnWaitingListValidateMultiple += AM_API_WaitingList_OnWaitingListValidateSingle;
			API.WaitingList.ValidateMultipleTasks(ids);
		}

		public void ValidateAllTasks()
		{
			int totalPrice = GetTotalDeliveryPrice();
			if (totalPrice > 0)
			{
				// Example: total 12 with 5 coins opens the missing-resource overlay asking for 7
				// and validates nothing.
				if (totalPrice > ResourcesUpdater.amCoins)
				{
					MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, totalPrice - ResourcesUpdater.amCoins);
					return;
				}
				OpenConfirmationPopup(LocalizationManager.GetTermTranslation(
					"MenuRoot/WaitingList/DeliveryAll").Replace("#AMOUNT", totalPrice.ToString()), 
					LocalizationManager.GetTermTranslation(
						"MenuRoot/WaitingList/PopupValidation/Paying/Label").Replace("#AMOUNT", totalPrice.ToString())
						.Replace("#TASK", LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/PopupValidation/Tasks")), ValidateAll);
				return;
			}

			// With nothing left to pay, tasks are validated without a confirmation.
			ValidateAll();
		}

		public static void OpenConfirmationPopup(string title, string content, EventDelegate.Callback action)
		{
			ConfirmationPopup confirmationPopup = HomePopupManager.ConfirmationPopup();
			confirmationPopup.Open(title);
			confirmationPopup.ContentUILabel.text = content;
			// Clears Action1's click list before setting the new action, dropping callbacks left
			// from earlier uses of the shared popup.
			confirmationPopup.Action1Button.onClick.Clear();
			confirmationPopup.SetAction1(action);
			confirmationPopup.SetAction2(confirmationPopup.Close);
			_isConfirmationPopupOpened = true;
		}

		private void ValidateAll()
		{
			API.WaitingList.OnWaitingListValidateAll += AM_API_WaitingList_OnWaitingListValidateAll;
			API.WaitingList.ValidateAllTasks();
		}
		
		/// <summary>
		/// Unlike the single handler, it always closes the overlay and shows the Delivery reward,
		/// whatever the status. On success it clears all known ids.
		/// </summary>
		private static void AM_API_WaitingList_OnWaitingListValidateAll(JSONNode json)
		{
			ValidateAllEvent validateAllEvent = JsonUtility.FromJson<ValidateAllEvent>(json.ToString());
			ResourcesUpdater.UpdateResources();
			AM.API.Agenda.RequestAgendaObjectiveList();
			API.WaitingList.OnWaitingListValidateAll -= AM_API_WaitingList_OnWaitingListValidateAll;
			if (Instance.isOpen)
			{
				Instance.leftPanel.Toggle();
			}
			if (validateAllEvent.status == 1)
			{
				Instance.alreadyExistingIds.Clear();		
				if(validateAllEvent.hasCargo)
					AirlineInfo.SetHasCargo(true);
			}
			Instance.Close();
			Instance.StartRefreshWaitingListRequest();
			RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Delivery);
		}
		
		public static void EnableUI(bool enable, bool showDeliveryButtons)
		{
			Instance.leftPanel.EnableNavigationButtons(enable);
			if (!Instance._deliveries.IsNullEmpty())
			{
				foreach (Delivery delivery in Instance._deliveries)
				{
					// Per-item deliver buttons follow showDeliveryButtons, while navigation and
					// deliver-all follow enable.
					delivery.EnableDeliverButton(showDeliveryButtons);
				}
			}
			Instance.EnableDeliverAllButton(enable);
		}

		private void HandleOnBadConnection()
		{
			// Shows the connection error with the last stored retry callback, so retrying repeats
			// the request that was pending.
			ErrorPopup.DisplayConnectionError(_retryCallback);
		}
		
		private void SetRetryCallback(EventDelegate.Callback callback)
		{
			_retryCallback = callback;
		}
	}
}
