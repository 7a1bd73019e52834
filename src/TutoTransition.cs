/*
 * Shows one transition screen of the tutorial, choosing which step object to display from the
 * manager's current step. Init maps that step to an index into steps and stepTexts, logs an
 * analytics event, and shows the matching object. For the aircraft transition it first fetches a
 * coin amount from the welcome API and shows the object only when the reply arrives. SetSophia
 * shows the localized text for the same index with Advance as its callback, which hides the object
 * and moves to the next slide.
 */
using UnityEngine;
using I2.Loc;
using APIJSON.WELCOME;
using APIJSON.USER;

public class TutoTransition : ATutoElement {

    /// <summary>
    /// Shared index into steps and stepTexts; it stays -1 until Init matches one of the four named
    /// popups.
    /// </summary>
    private int currentStep = -1;
    [SerializeField]
    private TutoList _tutoList;
    public GameObject[] steps;
    public string[] stepTexts;

	public override void Init()
	{
		base.Init();
        int index = _myManager._currentStep;
        if (index == this.GetStep("Tuto Transition Hub"))
		{
			this.currentStep = 0;
			this.steps[this.currentStep].SetActive(true);
			AMTools.AnalyticsTrackEvent("step7_intro_hub");
		}
		else if (index == this.GetStep("Tuto Transition Line"))
		{
			this.currentStep = 1;
			this.steps[this.currentStep].SetActive(true);
			AMTools.AnalyticsTrackEvent("step13_route_creation");
		}
		else if (index == this.GetStep("Tuto Transition Aircraft"))
		{
			this.currentStep = 2;
			AMTools.AnalyticsTrackEvent("step13_5_recap");
			// This step object stays hidden until OnStep9Finished gets a reply with a nonzero
			// status and stores the coin amount.
			this.StartAMCRequest();
		}
        else if (index == this.GetStep("Tuto Transition Planning"))
        {
            this.currentStep = 3;
			AMTools.AnalyticsTrackEvent("step16_flight_schedule_intro");
            this.steps[this.currentStep].SetActive(true);
        }
    }

    private int GetStep(string popupName)
    {
        return this._myManager.TutoList.GetPopupStep(popupName); // the manager's list: the same asset as _tutoList in the scene
    }

    #region AMC Request
    private void SendAMCRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Welcome.RequestWelcomeStep9();
    }

    private void StartAMCRequest()
    {
        AM.API.Welcome.OnWelcomeStep9RequestFinished += this.OnStep9Finished;
        // Registers SendAMCRequest as the retry action, so a retry shows the loader and calls the
        // API again.
        this.SetRetryAction(new EventDelegate.Callback(this.SendAMCRequest));
        this.SendAMCRequest();
    }

    private void OnStep9Finished(Step9 node)
    {
        // Unsubscribes before anything else, so each subscription handles a single reply.
        AM.API.Welcome.OnWelcomeStep9RequestFinished -= this.OnStep9Finished;
        // A status of 0 counts as failure: the loader closes, the server message is shown, and the
        // step object is not activated.
        if (node.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            ErrorPopup.DisplayErrorWithContent(node.message);
            return;
        }
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
        TutoManager._amCoins = node.list.amCoinsAmount;
        this.steps[this.currentStep].SetActive(true);
    }

    private void CleanRequests()
    {
        AM.API.Welcome.OnWelcomeStep9RequestFinished -= this.OnStep9Finished;
    }

    protected override void Clean()
    {
        base.Clean();
        // Removes the response handler, so a reply that arrives after cleanup does not reach this
        // element.
        this.CleanRequests();
    }
    #endregion

    public override void Advance()
	{
		this.steps[this.currentStep].SetActive(false);
        // Only the planning transition goes on without the background; on the hub, line or
        // aircraft steps this is true.
        bool displayBackground = !(_myManager._currentStep == this.GetStep("Tuto Transition Planning"));
		this._myManager.GoToNextSlide(true, displayBackground);
	}

	public override void SetSophia()
	{
        SophiaHelp.Instance.Display (
            SophiaHelp.DialogType.BottomBig, 
            LocalizationManager.GetTermTranslation (stepTexts [currentStep]), 
            new EventDelegate (new EventDelegate.Callback (Advance)), 
            80f, 
			false, 
			true
        );
	}
}
