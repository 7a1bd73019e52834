/*
 * Tutorial element that explains delivery times using a fake event shown in the home page waiting
 * list. Init opens the list with that event and turns off its refresh and input. The first guide
 * dialog's button leads to a second dialog that shows the time multiplier. That dialog's button
 * calls Advance, which restores the list and moves to the next slide.
 */
using APIJSON.BFA_LINE;
using APIJSON.BFA_SKINS;
using APIJSON.EVENT;
using APIJSON.GLOBAL;
using APIJSON.USER;
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class TutoTycoonExplanationDelivery : ATutoElement
{
	private const string TimeIconExplanationKey = "Popup/Tuto/TycoonExplanation/TimeIconExplanation";
	private const string DeliveryTimeExplanationKey = "Popup/Tuto/TycoonExplanation/DeliveryTime";
	private const string FakeEventNameKey = "Popup/PopupTutoSpeed28/Label/FakeEventName";

    private int TimeMultiplier { get { return AuthenticatedUser.Instance.multiplier; } }

	public override void Init()
	{
		base.Init();
		ShowDeliveryExample();
	}

	public override void Advance()
	{
		AMTools.AnalyticsTrackEvent("step22_2_tycoon_explain");
		HideDeliveryExemple();
		this._myManager.GoToNextSlide(true, true);
	}

	public override void SetSophia()
	{
		SophiaHelp.Instance.Display
		(
			SophiaHelp.DialogType.BottomSmall, 
			LocalizationManager.GetTermTranslation(DeliveryTimeExplanationKey), 
			new EventDelegate(GoToStep2), 
			0f, 
			false, 
			true
		);
	}

	void GoToStep2 ()
	{
		StartCoroutine (ShowSophiaStep2());
	}

	IEnumerator ShowSophiaStep2 ()
	{
		// The loader covers the one-frame wait before the larger dialog replaces the first one.
		FullScreenLoader.InfiniteLoader.StaticBeginLoading ("");
		yield return null;
		SophiaHelp.Instance.Display
		(
			SophiaHelp.DialogType.BottomBig, 
			LocalizationManager.GetTermTranslation(TimeIconExplanationKey).Replace("#SPEED#", TimeMultiplier.ToString ()), 
			new EventDelegate(Advance), 
			0f, 
			false, 
			true
		);
		FullScreenLoader.InfiniteLoader.StaticEndLoading (0f);
	}

	#region Example
	void ShowDeliveryExample()
	{
        // Refresh is turned off first so the list does not reload over the fake event while it is
        // shown.
        HomePage.SideOverlay.WaitingList.DisableWaitingListRefresh();
		HomePage.SideOverlay.WaitingList.Open(CreateFakeEvent());
		HomePage.SideOverlay.WaitingList.EnableUI(false, false);
	}

	EventList CreateFakeEvent()
	{
		var culture = new System.Globalization.CultureInfo("en-US");
		var jsonEventList = new EventList()
		{
			status = 1,
			list = new Event[1]
		};
		jsonEventList.list[0] = new Event();
		jsonEventList.list[0].amcoinstransactionlist_id = "0";
		jsonEventList.list[0].amount = 0;
		jsonEventList.list[0].finishAt = new APIJSON.GLOBAL.DateTime();
		// Created one hour ago and finishing in 1.5 hours, the example event lasts 2.5 hours with
		// 1.5 left. Dates are written in en-US format.
		jsonEventList.list[0].finishAt.date = System.DateTime.Now.AddHours(1.5).ToString(culture);
		jsonEventList.list[0].createdAt = new APIJSON.GLOBAL.DateTime();
		jsonEventList.list[0].createdAt.date = System.DateTime.Now.AddHours(-1).ToString(culture);
		jsonEventList.list[0].id = -1;
		jsonEventList.list[0].label = LocalizationManager.GetTermTranslation(FakeEventNameKey);
		jsonEventList.list[0].type = "fake";
		jsonEventList.irlDateTime = new APIJSON.GLOBAL.DateTime();
		jsonEventList.irlDateTime.date = System.DateTime.Now.ToString (culture);
		return jsonEventList;
	}
	void HideDeliveryExemple()
	{
		// Reverses ShowDeliveryExample: input and refresh are turned back on, then the left panel
		// is closed.
		HomePage.SideOverlay.WaitingList.EnableUI(true, true);
        HomePage.SideOverlay.WaitingList.EnableWaitingListRefresh();
        HomePage.SideOverlay.WaitingList.CloseLeftPanel();
	}
	#endregion
}
