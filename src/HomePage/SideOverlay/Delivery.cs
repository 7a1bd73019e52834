using System;
using I2.Loc;
using UnityEngine;
using Event = APIJSON.EVENT.Event;

namespace HomePage.SideOverlay
{
	// An entry of the waiting list: an event (aircraft delivery, research, loan ...) with the time left until it ends;
	// its button delivers it, paying its AM coins price while it is not finished.
	public class Delivery : MonoBehaviour
	{
		public UILabel TitleLabel;
		public UILabel RemainingTimeLabel;
		public UILabel PriceLabel;
		public UIButton DeliverButton;
		public GameObject HighlightObject;

		public bool highlight { get; private set; }
		public int Id { get; private set; }

		private DateTime _finishAt;
		private DateTime _serverNow;
		private float _initRealTime;
		private int _amount;
		private string _label;
		private bool _ended;

		// Time left until the event ends, by the server's clock at Init plus the time spent since.
		public TimeSpan RemainingTimeSpan
		{
			get
			{
				TimeSpan left = _finishAt - _serverNow.AddSeconds(Time.realtimeSinceStartup - _initRealTime);
				return left < TimeSpan.Zero ? TimeSpan.Zero : left;
			}
		}

		private void Awake()
		{
			EventDelegate.Add(DeliverButton.onClick, Deliver);
		}

		public void Init(Event @event, DateTime serverNow)
		{
			Id = @event.id;
			_label = @event.label;
			_amount = @event.amount;
			_finishAt = @event.finishAt.GetDateTime();
			_serverNow = serverNow;
			_initRealTime = Time.realtimeSinceStartup;
			TitleLabel.text = @event.label;
			_ended = false;
			AMLocalNotification.CancelNotification(Id);
			if (RemainingTimeSpan > TimeSpan.Zero)
			{
				AMLocalNotification.ScheduleLocalNotification(@event.label, RemainingTimeSpan, Id, LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/Notification/Title"));
			}
			RefreshTime();
			WaitingList.RefreshDeliverAllSystem();
		}

		private void Update()
		{
			if (!_ended)
			{
				RefreshTime();
				if (_ended)
				{
					WaitingList.RefreshDeliverAllSystem();
				}
			}
		}

		private void RefreshTime()
		{
			TimeSpan left = RemainingTimeSpan;
			_ended = left <= TimeSpan.Zero;
			RemainingTimeLabel.text = _ended ? LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/Ended") : AMTools.FormatTime(left, false);
			PriceLabel.text = _ended ? string.Empty : AMTools.AddCurrencyAndFormat(_amount, ":amc:");
		}

		public void SetHighlight(bool value)
		{
			highlight = value;
			HighlightObject.SetActive(value);
		}

		public void EnableDeliverButton(bool enable)
		{
			DeliverButton.gameObject.SetActive(enable);
		}

		public void CancelNotificationInstant()
		{
			AMLocalNotification.CancelNotification(Id);
		}

		// A finished event is validated at once; an unfinished one costs its price in AM coins, after a confirmation.
		private void Deliver()
		{
			if (RemainingTimeSpan <= TimeSpan.Zero || _amount <= 0)
			{
				WaitingList.ValidateTaskSingle(Id);
				return;
			}
			if (_amount > ResourcesUpdater.amCoins)
			{
				MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, _amount - ResourcesUpdater.amCoins);
				return;
			}
			int id = Id;
			WaitingList.OpenConfirmationPopup(_label,
				LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/PopupValidation/Paying/Label").Replace("#AMOUNT", _amount.ToString())
					.Replace("#TASK", _label),
				() => WaitingList.ValidateTaskSingle(id));
		}
	}
}
