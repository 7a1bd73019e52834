/*
 * Runs the tutorial slide where the player schedules flights for one aircraft on one line. Init
 * builds a single-line planning from the manager's line info and planning node. A step counter
 * then drives the flow: step 0 waits for a first flight, step 1 enables the footer, and the finish
 * button moves to step 2. Step 2 opens the next-flight popup, and closing that popup calls
 * Advance. The guide text is refreshed one frame after each step change, and Advance unhooks the
 * footer and popup handlers before handing over to the base slide.
 */
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_LINE;
using APIJSON.BFA_SKINS;
using APIJSON.EVENT;
using APIJSON.GLOBAL;
using APIJSON.PLANNING;
using APIJSON.USER;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutoPlanning : TutoMapDisplay
{
	#region Fields
	/// <summary>
	/// Tutorial stage from 0 to 2. GoToNextStep raises it but never past 2, and UpdateSophia shows
	/// text only for 0 and 1.
	/// </summary>
	private int _step = 0;

	private const string FillPlanningExplanationKey = "Popup/Tuto/Planning/FillPlanningExplanation";
	private const string PlanningIntroKey = "Popup/Tuto/Planning/Introduction";

	[Header("Planning")]
	[SerializeField]
	private PlanningWeeklyFlights _planningWeeklyFlights;
	[SerializeField]
	private GameObject _planningLeftPanel;
	[SerializeField]
	private GameObject _selectLineObject;
	[SerializeField]
	private PlanningWeeklyFlightLineElement _planningWeeklyFlightLineElement;

	[Header("Popups")]
	[SerializeField]
	private PlanningAutoPlanningPopup _autoPlanningPopup;
	[SerializeField]
	private MicroPopup _postAutoPlanningInfoPopup;
	[SerializeField]
	private ConfirmationPopup _deletePlanningPopup;

	#region Data
	private List<LineInfoAgenda> _lineInfoList;
	private Planning _planningData;
	#endregion
	#endregion

	#region Init
	public override void Init()
	{
		this._step = 0;

		base.Init();

		this._selectLineObject.SetActive(false);
        _planningLeftPanel.SetActive(false);
		
		this.InitData();

		this._planningWeeklyFlights.OnAutoPlanning += OnAutoPlanning;
	}
	#endregion

	protected override bool NextPopupShouldDisplayBackground()
	{
		return false;
	}

	/// <summary>
	/// Set by the auto-planning event subscribed in Init, and reported in the analytics event that
	/// Advance sends.
	/// </summary>
	bool _didSelectAutoSchedule = false;
	void OnAutoPlanning ()
	{
		_didSelectAutoSchedule = true;
	}

	public override void Advance() 
	{
		AMTools.AnalyticsTrackEvent("step20_schedule_ended", null, new Dictionary<string, object> {{"auto_schedule", _didSelectAutoSchedule}});
		this.CleanFooterButtonActions();
		// Removes the listener added at step 2, so a later close of the shared popup does not
		// advance this slide again.
		HomePopupManager.NextFlightPopup().OnClose.RemoveListener(this.Advance);
		base.Advance();
	}

	#region InitPlanning
	private void InitPlanningPanel()
	{
		this._planningWeeklyFlights.Init(this._myManager._aircraftProfile, this._lineInfoList, this._planningData);
		// Index 0 is the only entry, added by InitData, so this must run after the list is filled.
		this._planningWeeklyFlightLineElement.TutoInit(this._lineInfoList[0]);
		this._planningWeeklyFlights.SetLineListEntries(new List<PlanningWeeklyFlightLineElement> { this._planningWeeklyFlightLineElement });
	}
	#endregion

	#region OnFlightAdded
	public void OnFlightAdded()
	{
		if (this._step == 0)
		{
			this.GoToNextStep();
		}
	}

	/// <summary>
	/// Example: at step 1 the finish button raises the step to 2. A further call at step 2 leaves
	/// it at 2 and runs the popup branch again.
	/// </summary>
	private void GoToNextStep()
	{
		if (this._step < 2)
		{
			this._step = this._step + 1;
		}
		if (this._step == 1)
		{
			Footer.Enable(true);
		}
		else if (this._step == 2)
		{
			HomePopupManager.NextFlightPopup().Open(this._planningWeeklyFlights.Planning);
			HomePopupManager.NextFlightPopup().OnClose.AddListener(this.Advance);
		}
		StartCoroutine (RefreshSophia ());
	}
	#endregion

	#region Footer buttons
	protected override void SetFooter()
	{
		tutoFooterStyle = "tuto_planning";
		base.SetFooter ();
		this.RegisterFooterButtonsActions();
		// Keeps the footer disabled until step 1, when GoToNextStep enables it.
		Footer.Enable(false);
	}

	#region Planning buttons actions
	private void CleanFooterButtonActions()
	{
		AutoPlanningButton.OnPopupDisplay -= this.DisplayAutoPlanningPopup;
	    PlanningDeleteButton.OnPlanningDeleteAction -= DisplayDeletePlanningPopup;
		PlanningFinishButton.OnPlanningFinishPressed -= this.OnClickOnFinishButton;
	}

	private void RegisterFooterButtonsActions()
	{
		// Removing first means a repeated SetFooter does not add the handlers twice; removing a
		// handler that is not attached has no effect.
		this.CleanFooterButtonActions();
		AutoPlanningButton.OnPopupDisplay += this.DisplayAutoPlanningPopup;
	    PlanningDeleteButton.OnPlanningDeleteAction += DisplayDeletePlanningPopup;
		PlanningFinishButton.OnPlanningFinishPressed += this.OnClickOnFinishButton;
	}

	private void DisplayAutoPlanningPopup()
	{
		this._autoPlanningPopup.Open("");
		// The popup receives the line's remaining demand as the availability it can fill.
		this._autoPlanningPopup.SetAvailabilities(base._myManager._lineInfo.remainingDemand);
	}

	private void DisplayDeletePlanningPopup()
	{
		this._deletePlanningPopup.Open("");
		// Confirming deletes every flight in the weekly planning; the second action only closes
		// the popup.
		this._deletePlanningPopup.SetAction1(new EventDelegate.Callback(this._planningWeeklyFlights.DeleteAllFlights));
		this._deletePlanningPopup.SetAction2(new EventDelegate.Callback(this._deletePlanningPopup.Close));
	}

	private void OnClickOnFinishButton()
	{
		this.GoToNextStep();
	}
	#endregion
	#endregion

	#region Sophia
	public override void SetSophia()
	{
		UpdateSophia();
	}

	void UpdateSophia ()
	{
		string text = "";
		EventDelegate buttonAction = null;
		if (this._step == 0)
		{
			text = LocalizationManager.GetTranslation(PlanningIntroKey, true, 0, true, false, null, null);
		}
		else if (this._step == 1)
		{
			text = LocalizationManager.GetTranslation(FillPlanningExplanationKey, true, 0, true, false, null, null);
		}

		// At step 2 the text stays empty, so Display is not called.
		if (!text.IsNullEmpty ())
		{
			SophiaHelp.Instance.Display (base.dialogType, text, buttonAction, 80f, true, true);
		}
	}

	IEnumerator RefreshSophia ()
	{
		// Defers the text update to the next frame, after the calling step change has returned.
		yield return null;
		UpdateSophia ();
	}
	#endregion
	
	#region Init Data
	private void InitData()
	{
		this._lineInfoList = new List<LineInfoAgenda>();
		// The planning is built around a single line, the one the line selection slide stored on
		// the manager.
		this._lineInfoList.Add(this._myManager._lineInfo);
		this._planningData = new Planning(this._myManager.planningNode, this._lineInfoList, this._myManager._lineInfo);
		this.InitPlanningPanel();
		// An aircraft whose utilization is above 0 skips the wait for a first flight and goes
		// straight to step 1.
		if (this._myManager._aircraftProfile.utilization > 0)
		{
			this.GoToNextStep();
		}
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
	}
	#endregion
}
