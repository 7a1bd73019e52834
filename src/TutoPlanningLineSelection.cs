/*
 * Tutorial slide that shows the route the chosen aircraft will fly. When the manager holds an
 * aircraft id, the aircraft's planning is requested. Its first line, its planning node and the
 * server's in-game time are stored for the planning slide and the next-flight popup before the
 * line element is filled. Without an aircraft id, the element shows whatever line info is already
 * stored.
 */
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_SKINS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using APIJSON.BFA_HUBS;
using I2.Loc;
using APIJSON.PLANNING;
using System;

public class TutoPlanningLineSelection : TutoMapDisplay
{
	#region Fields
	[Header ("Line Element")]
	[SerializeField]
	private PlanningLineElement _lineElement;

	[SerializeField]
	private UIButton _lineElementNextButton;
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
		// An id of 0 or more counts as set by the aircraft slide.
		if (_myManager._aircraftId >= 0)
		{
			this.InitAircraftPlanningRequest();
			return;
		}
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		UpdateLineElement();
	}

	#region Request Planning
	private void InitAircraftPlanningRequest()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		AM.API.Planning.OnAircraftPlanningFinished -= OnAircraftPlanningFinished;
		AM.API.Planning.OnAircraftPlanningFinished += OnAircraftPlanningFinished;
		AM.API.Planning.RequestAircraftPlanning(_myManager._aircraftId.ToString());
		SetRetryAction(new EventDelegate.Callback(InitAircraftPlanningRequest));
	}

	void OnAircraftPlanningFinished(AircraftPlanning aircraftPlanning)
	{
		AM.API.Planning.OnAircraftPlanningFinished -= OnAircraftPlanningFinished;
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		// A status of 0, or a planning with no lines, shows an error whose close returns to the
		// previous slide.
		if (aircraftPlanning.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(aircraftPlanning);
			ErrorPopup.Instance.AddCloseAction(_myManager.GoToPrevSlide);
			return;
		}
		PlanningLine[] lines = aircraftPlanning.lines;
		if (lines.Length == 0)
		{
			ErrorPopup.DisplayErrorWithContent("No line could be found for the aircraft of id: " + _myManager._aircraftId);
            ErrorPopup.Instance.AddCloseAction(_myManager.GoToPrevSlide);

            return;
		}
		// UpdateLineElement reads this back to initialise the line element.
		HomePopupManager.NextFlightPopup().LastServerDateTime = AMTools.GetDateTime(aircraftPlanning.inGameDateTime.date);
		_myManager.planningNode = aircraftPlanning.aircraft.plannings;
		// Only the first line is used; TutoPlanning builds its single-line planning from it.
		_myManager._lineInfo = new LineInfoAgenda(lines[0]);
		UpdateLineElement();
	}
	#endregion

	public override void Advance()
	{
		base.Advance ();
		AMTools.AnalyticsTrackEvent("step19_schedule_route");
	}

	private void InitSelectionButton()
	{
		this._lineElementNextButton.onClick.Clear();
		EventDelegate.Add(this._lineElementNextButton.onClick, new EventDelegate.Callback(this.Advance));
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

	void UpdateLineElement()
	{
		// With no stored line info the element is not initialised, but its loading state still
		// ends.
		if (_myManager._lineInfo != null)
		{
			DateTime dateTime = HomePopupManager.NextFlightPopup().LastServerDateTime;
			_lineElement.Init(_myManager._lineInfo, HomePopupManager.NextFlightPopup().LastServerDateTime);
		}
		_lineElement.EndLoading();
	}
	
}
