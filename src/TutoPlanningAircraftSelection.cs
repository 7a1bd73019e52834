/*
 * Tutorial slide that fetches the aircraft list for the manager's hub, takes the first aircraft
 * and records its id and profile on the manager for later slides. It then shows that aircraft in
 * the aircraft element. If the aircraft's skin is not loaded, a skins request runs before the
 * element is filled. If either request fails, a server error is shown, and closing it returns to
 * the previous slide. The selection button calls Advance, and Clean unhooks both request
 * callbacks.
 */
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_SKINS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

public class TutoPlanningAircraftSelection : TutoMapDisplay
{

	#region Fields
	[Header ("Airacraft Element")]
	[SerializeField]
	private PlanningAircraftElement _aircraftElement;

	[SerializeField]
	private UIButton _selectionButton;

	#region Data
	private SimpleAircraftProfile _aircraftProfile;
	#endregion
	#endregion



	protected override bool NextPopupShouldDisplayBackground()
	{
		return false;
	}

	protected override bool DisplayTransparentBackground()
	{
		return true;
	}


	#region Init
	public override void Init()
	{
		base.Init();
		this.InitSelectionButton();
		this.InitLoadAircraftRequest();
	}

	public override void Advance() 
	{
		AMTools.AnalyticsTrackEvent("step18_schedule_aircraft");
		Advance(false);
	}

	#region Load Aircraft
	private void InitLoadAircraftRequest()
	{
		// A negative id is treated as unset and refreshed from stored data before the request uses
		// it.
		if (this._myManager._hubId < 0)
		{
			this._myManager.RefreshHubIdUsingBFAData();
		}
		AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished += this.OnAircraftsRequestFinished;
		StartRequestAllAircraftRequest();
		// Retry re-sends the aircraft request; this action is replaced if the skins request
		// starts.
		SetRetryAction(new EventDelegate.Callback(StartRequestAllAircraftRequest));
	}

	private void StartRequestAllAircraftRequest()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		AM.API.Aircrafts.RequestAllAircraftsOptimized(this._myManager._hubId);
	}

	void OnAircraftsRequestFinished (AircraftsListResult aircraftListResult)
	{
		// Unsubscribed first so each result is handled once, whether it succeeds or fails.
		AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= this.OnAircraftsRequestFinished;

		SimpleAircraftProfile[] aircraftArray = aircraftListResult?.aircraftList;
		if (aircraftArray.IsNullEmpty())
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
			ErrorPopup.DisplayErrorFromServer(aircraftListResult);
            ErrorPopup.Instance.AddActionOnClose(this._myManager.GoToPrevSlide);
			return;
		}
		// Only the first aircraft is used. Its id is what the line selection slide requests a
		// planning for, and its profile feeds the planning slide.
		this._aircraftProfile = aircraftArray[0];
		this._myManager._aircraftId = this._aircraftProfile.id;
		this._myManager._aircraftProfile = this._aircraftProfile;
		if (!this._myManager.AircraftSkinIsLoaded(this._aircraftProfile.id))
		{
			this.InitLoadAircraftSkinRequest();
			return;
		}
		this.OnAllRequestsFinished();
	}
	#endregion

	#region Load Aircraft Skin
	private void InitLoadAircraftSkinRequest()
	{
		AM.API.SkinsShop.OnAllSkinsOptimizedRequestFinished += OnSkinsRequestedFinished;
		SetRetryAction(new EventDelegate.Callback(StartRequestAllSkinsRequest));
		StartRequestAllSkinsRequest();
	}

	private void StartRequestAllSkinsRequest()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		AM.API.SkinsShop.RequestAllSkinsOptimized();
	}

	private void OnSkinsRequestedFinished(SkinsListResult skinsresult)
	{
		AM.API.SkinsShop.OnAllSkinsOptimizedRequestFinished -= this.OnSkinsRequestedFinished;
		// A status of 0 is handled as a failed request.
		if (skinsresult.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
			ErrorPopup.DisplayErrorFromServer(skinsresult);
			ErrorPopup.Instance.AddCloseAction(new EventDelegate.Callback(this._myManager.GoToPrevSlide));
			return;
		}
		// Stores the skins result in the shared loading handler before the element is built.
		LoadingHandler.Skins = skinsresult;

		OnAllRequestsFinished();
	}
	#endregion

	private void OnAllRequestsFinished()
	{
		this.CleanRequests();
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		this.UpdateAircraftElement();
	}

	private void CleanRequests()
	{
		// Both removals do nothing when the handler is not attached, so this can run from either
		// completion path and from Clean.
		AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= this.OnAircraftsRequestFinished;
		AM.API.SkinsShop.OnAllSkinsOptimizedRequestFinished -= this.OnSkinsRequestedFinished;
	}

	protected override void Clean()
	{
		base.Clean();
		this.CleanRequests();
	}

	private void InitSelectionButton()
	{
		this._selectionButton.onClick.Clear();
		EventDelegate.Add(this._selectionButton.onClick, new EventDelegate.Callback(this.Advance));
	}

	#endregion

	public override void SetSophia()
	{
		SophiaHelp.Instance.Display (
			dialogType, 
			LocalizationManager.GetTermTranslation(_localizationKey), 
			null, 
			80f, 
			false, 
			true
        );
	}

	private void UpdateAircraftElement()
	{
		_aircraftElement.Init(_aircraftProfile, false);
		_aircraftElement.EndLoading();
	}
	
}
