/*
 * Shows one or more started events as a single delivery. Their labels are joined in the
 * description, the countdown runs to the latest finishing time, and the price is the sum of AM
 * coins for the events still running. Time is the server's clock given at opening plus the real
 * time elapsed since, so the countdown keeps going without new requests. Deliver validates all the
 * event ids through WaitingList, behind a confirmation when there is a price. Close empties the
 * list, which stops the per-frame refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Event = APIJSON.EVENT.Event;

namespace HomePage.SideOverlay
{
	// The overlay shown after an action that starts a delivery (purchase, research, training ...): what was started and
	// when it ends; "Deliver" finishes it now (for its AM coins price), "Go to delivery" opens the waiting list.
	public class DeliveryOverlay : MonoBehaviour
	{
		public UILabel TitleLabel;
		public UILabel DescriptionLabel;
		public UILabel RemainingTimeLabel;
		public UILabel PriceLabel;
		public UIButton DeliverButton;
		public UIButton GoToDeliveryButton;

		private List<Event> _events = new List<Event>();
		private DateTime _serverNow;
		private float _openRealTime;

		private void Awake()
		{
			EventDelegate.Add(DeliverButton.onClick, Deliver);
			EventDelegate.Add(GoToDeliveryButton.onClick, GoToDelivery);
		}

		// Opened after the waiting list's refresh that OpenDeliveryOverlay started: that request's loader ends here.
		public void Open(List<Event> events, DateTime serverNow, string titleKey)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
			OpenWithoutLoading(events, serverNow, titleKey);
		}

		public void OpenWithoutLoading(List<Event> events, DateTime serverNow, string titleKey)
		{
			// Null entries are dropped here, so the label join, Max and Sum below need no null
			// checks.
			_events = events.Where(e => e != null).ToList();
			_serverNow = serverNow;
			_openRealTime = Time.realtimeSinceStartup;
			string title = LocalizationManager.GetTermTranslation(titleKey);
			// When the lookup gives nothing, the key itself is shown as the title.
			TitleLabel.text = string.IsNullOrEmpty(title) ? titleKey : title;
			DescriptionLabel.text = string.Join("\n", _events.Select(e => e.label));
			gameObject.SetActive(true);
			Refresh();
		}

		private TimeSpan RemainingTime(Event @event)
		{
			TimeSpan left = @event.finishAt.GetDateTime() - _serverNow.AddSeconds(Time.realtimeSinceStartup - _openRealTime);
			return left < TimeSpan.Zero ? TimeSpan.Zero : left;
		}

		/// <summary>
		/// Only running events cost anything. With events of 50 and 30 coins where the first has
		/// ended, the price is 30.
		/// </summary>
		private int Price => _events.Where(e => RemainingTime(e) > TimeSpan.Zero).Sum(e => e.amount);

		private void Update()
		{
			if (_events.Count > 0)
				Refresh();
		}

		private void Refresh()
		{
			// The countdown follows the event that ends last. An empty list reads as ended.
			TimeSpan longest = _events.Count == 0 ? TimeSpan.Zero : _events.Max(e => RemainingTime(e));
			RemainingTimeLabel.text = longest > TimeSpan.Zero ? AMTools.FormatTime(longest, false) : LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/Ended");
			int price = Price;
			PriceLabel.text = price > 0 ? AMTools.AddCurrencyAndFormat(price, ":amc:") : string.Empty;
		}

		private void Deliver()
		{
			// Ids and price are taken before Close, because Close clears _events and both would
			// then be empty.
			int[] ids = _events.Select(e => e.id).ToArray();
			int price = Price;
			if (price > 0 && price > ResourcesUpdater.amCoins)
			{
				MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, price - ResourcesUpdater.amCoins);
				return;
			}
			Close();
			if (price > 0)
			{
				WaitingList.OpenConfirmationPopup(TitleLabel.text,
					LocalizationManager.GetTermTranslation("MenuRoot/WaitingList/PopupValidation/Paying/Label").Replace("#AMOUNT", price.ToString())
						.Replace("#TASK", TitleLabel.text),
					() => WaitingList.ValidateMultipleTasks(ids));
				return;
			}
			WaitingList.ValidateMultipleTasks(ids);
		}

		private void GoToDelivery()
		{
			Close();
			WaitingList.Instance.Open();
		}

		public void Close()
		{
			_events.Clear();
			gameObject.SetActive(false);
		}
	}
}
