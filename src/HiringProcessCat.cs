/*
 * Drives the hiring tab of the IATA staff popup, where a slider picks how many agency workers to
 * hire and the count and cost labels follow it. Display fills the worker and salary figures from
 * the parent dashboard, rebinds the slider, arrow and button callbacks, and then resets the slider
 * to zero. Arrow presses step the slider by one worker, and Update turns a held arrow into
 * repeated steps. Hire opens a confirmation panel, and ConfirmHiring sends the request. The reply
 * arrives in OnHireFinished only after AddListeners has subscribed it; that method closes the
 * panel and, on success, reloads the dashboard.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HiringProcessCat : AMPopupCat
{
    /// <summary>
    /// Seconds the blocked overlay and warning stay up after the slider is moved with no agency
    /// workers; Update counts timerSliderBlocked up to this.
    /// </summary>
    private float timeSliderBlocked = 2f;
    /// <summary>
    /// Seconds an arrow must be held before Update starts repeating AddOneWorker.
    /// </summary>
    private float arrowRepeatTime = 0.5f;

    #region Inspector variables

    public TweenAlpha workersToHireTween;
    public GameObject background;

    [Header("Workers to hire")]
    public WorkerData agencyWorkers;
    public WorkerData employees;
    public UILabel hireCountLabel;
    public UILabel hirePriceLabel;
    public UIEventTrigger workersToHireHireTrigger;
    public UISlider hiringSlider;
    public GameObject sliderBlocked;
    public GameObject warningMessage;
    public UIEventTrigger leftArrow;
    public UIEventTrigger rightArrow;

    [Header("Popup Confirmation")]
    public TweenScale popupConfirmationTween;
    public UILabel hiringCount;
    public UILabel hiringCosts;
    public UILabel errorLabel;
    public UIEventTrigger hiringConfirmButtonTrigger;
    public UIEventTrigger hiringCloseButtonTrigger;

    /// <summary>
    /// Pair of labels for one staff group, head count and salary, both filled by Init.
    /// </summary>
    [System.Serializable]
    public class WorkerData
    {
        public UILabel effectifCount;
        public UILabel salaryValue;

        public void Init(long effectifCount, long salaryValue)
        {
            // Both figures go through the shared number formatter; in English the currency token
            // comes before the salary, and in other languages it comes after.
            this.effectifCount.text = AMTools.FormatNumberWithSeparator(effectifCount, false, false);
            if (LocalizationManager.CurrentLanguage == "English")
            {
                this.salaryValue.text = ":dollar:" + AMTools.FormatNumberWithSeparator(salaryValue, false, false);
            }
            else
            {
                this.salaryValue.text = AMTools.FormatNumberWithSeparator(salaryValue, false, false) + ":dollar:";
            }
        }
    }

    #endregion


    #region Logic variables

    /// <summary>
    /// The popup parent, cast in Display; every dashboard figure, salary and the reload call come
    /// through it.
    /// </summary>
    IATAUpdater parentCasted;
    /// <summary>
    /// workersToHire is the slider-derived count sent with the hire request; hiringPrice is that
    /// count times the first course's training cost.
    /// </summary>
    private long workersToHire, manualWorkerToHire, hiringPrice;
    private bool isSliderBlocked;
    private float timerSliderBlocked;

    /// <summary>
    /// Held-arrow state, set by PressedArrow, cleared by ReleaseArrow and read every frame by
    /// Update.
    /// </summary>
    private bool isArrowPressed;
    private int currentArrowFactor;
    private float arrowRepeatTimer;

	private bool loading = false;

    #endregion



    #region Functions

    /// <summary>
    /// Rebuilds the tab each time it is shown, from the parent's current dashboard data.
    /// </summary>
    public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
        this.loading = true;

        // Depth Management
        base.Display(parent, catParams);
        // The cast requires the parent to be an IATAUpdater; any other parent throws
        // InvalidCastException here.
        this.parentCasted = (IATAUpdater) parent;

        // Text
        this.parentCasted.PopupTitle.text = LocalizationManager.GetTermTranslation("Popup/PopupIATA/TitleHiring");

        // Downward popup
        this.agencyWorkers.Init(parentCasted.dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers, parentCasted.salaryAgencies);
        this.employees.Init(parentCasted.dashboard.iataDashboard.iataStaff.iataTotalWorkers, parentCasted.salaryEmployees);

        // Hiring
        this.workersToHire = (int) ( parentCasted.dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers * this.hiringSlider.value );
        // The count is the slider's share of the agency workers, truncated: 250 workers at 0.33
        // gives 82.5, cut to 82, shown as "82/250".
        this.hireCountLabel.text = AMTools.FormatNumberWithSeparator(this.workersToHire, false, false) + "/" + AMTools.FormatNumberWithSeparator(parentCasted.dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers, false, false);

        // Clearing these lists first stops repeated opens from stacking a second copy of the same
        // handlers.
        this.hiringSlider.onChange.Clear();
        this.workersToHireHireTrigger.onClick.Clear();
        this.leftArrow.onClick.Clear();
        this.rightArrow.onClick.Clear();
        EventDelegate.Add(this.hiringSlider.onChange, OnHiringSliderChanged);
        EventDelegate.Add(this.workersToHireHireTrigger.onClick, Hire);

        // A press starts a step in the arrow's direction (-1 left, +1 right); a release stops the
        // repeat.
        EventDelegate.Add(this.leftArrow.onPress, delegate { PressedArrow(-1); });
        EventDelegate.Add(this.rightArrow.onPress, delegate { PressedArrow(1); });

        EventDelegate.Add(this.leftArrow.onRelease, delegate { ReleaseArrow(-1); });
        EventDelegate.Add(this.rightArrow.onRelease, delegate { ReleaseArrow(1); });

        // Price is the count times the training cost of courses[0], cast to long: 82 workers at
        // 150 each gives 12300.
        this.hiringPrice = (long) ( this.workersToHire * this.parentCasted.dashboard.iataDashboard.iataStaffRecruitsCourse.courses[0].trainingCost );
        if (LocalizationManager.CurrentLanguage == "English")
        {
            this.hirePriceLabel.text = ":dollar:" + AMTools.FormatNumberWithSeparator(this.hiringPrice, false, false);
        }
        else
        {
            this.hirePriceLabel.text = AMTools.FormatNumberWithSeparator(this.hiringPrice, false, false) + ":dollar:";
        }
        // The hire button starts disabled both in look and by turning off its collider, so clicks
        // are ignored; OnHiringSliderChanged re-enables it once the count is above zero.
        this.workersToHireHireTrigger.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, false);
        this.workersToHireHireTrigger.GetComponent<BoxCollider>().enabled = false;

        this.hiringConfirmButtonTrigger.onClick.Clear();
        this.hiringCloseButtonTrigger.onClick.Clear();
        EventDelegate.Add(this.hiringConfirmButtonTrigger.onClick, ConfirmHiring);
        EventDelegate.Add(this.hiringCloseButtonTrigger.onClick, delegate { ClosePopupConfirm(); });

        // Transition
        this.loading = false;

        // Setting zero with notify on lets onChange run OnHiringSliderChanged when the value
        // moves, so count, price and button state follow the reset.
        this.hiringSlider.Set(0f, true);
        this.errorLabel.text = string.Empty;
        this.background.SetActive(true);
        // CloseCategory rewinds this tween and zeroes the panel alpha, so each open replays the
        // fade.
        this.workersToHireTween.PlayForward();

        return this;
    }

    /// <summary>
    /// Runs through the slider's onChange whenever the slider moves.
    /// </summary>
    public void OnHiringSliderChanged()
    {
        // With no agency workers there is nothing to hire, so the slider snaps back to zero and
        // the overlay and warning show for timeSliderBlocked seconds, counted in Update.
        if (parentCasted.dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers == 0)
        {
            hiringSlider.value = 0f;
            this.sliderBlocked.SetActive(true);
            this.warningMessage.SetActive(true);

            // Restarting the timer means each further drag keeps the overlay up for a full period
            // from that moment.
            this.timerSliderBlocked = 0f;
            this.isSliderBlocked = true;
        }
        else
        {
            this.workersToHire = (int)(this.parentCasted.dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers * this.hiringSlider.value);
            this.hireCountLabel.text = AMTools.FormatNumberWithSeparator(this.workersToHire, false, false) + "/" + AMTools.FormatNumberWithSeparator(parentCasted.dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers, false, false);

            this.hiringPrice = (long) (this.workersToHire * this.parentCasted.dashboard.iataDashboard.iataStaffRecruitsCourse.courses[0].trainingCost);
            if (LocalizationManager.CurrentLanguage == "English")
            {
                this.hirePriceLabel.text = ":dollar:" + AMTools.FormatNumberWithSeparator(this.hiringPrice, false, false);
            }
            else
            {
                this.hirePriceLabel.text = AMTools.FormatNumberWithSeparator(this.hiringPrice, false, false) + ":dollar:";
            }

            // A zero count, such as 250 workers at slider 0.003 giving 0.75 truncated to 0,
            // disables the hire button so no empty request can be confirmed.
            if (this.workersToHire == 0)
            {
                this.workersToHireHireTrigger.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, false);
                this.workersToHireHireTrigger.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                this.workersToHireHireTrigger.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, false);
                this.workersToHireHireTrigger.GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Runs two independent timers each frame: one for the blocked-slider overlay and one for the
    /// held-arrow repeat.
    /// </summary>
    public void Update()
    {
        if (this.isSliderBlocked == true)
        {
            this.timerSliderBlocked += Time.deltaTime;

            if (this.timerSliderBlocked >= timeSliderBlocked)
            {
                this.timerSliderBlocked = 0f;
                this.isSliderBlocked = false;
                this.sliderBlocked.SetActive(false);
                this.warningMessage.SetActive(false);
            }
        }

        if (isArrowPressed)
        {
            arrowRepeatTimer += Time.deltaTime;

            // The repeat timer is not reset after it passes the threshold, so once an arrow has
            // been held for arrowRepeatTime, a step is applied on every frame until ReleaseArrow
            // zeroes it.
            if (arrowRepeatTimer >= arrowRepeatTime)
            {
                AddOneWorker(currentArrowFactor);
            }
        }
    }

    /// <summary>
    /// Moves the slider by one worker's share (1/total of the range) in the sign of factor; with
    /// 250 workers one step is 0.004. Set notifies, so the labels update through
    /// OnHiringSliderChanged.
    /// </summary>
    void AddOneWorker(int factor)
    {
        float value = 1f / parentCasted.dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers;
        this.hiringSlider.Set(hiringSlider.value + (value * factor), true);
    }

    /// <summary>
    /// Ignores a second press while one is held, applies one immediate step, then arms the repeat
    /// in Update.
    /// </summary>
    void PressedArrow(int factor)
    {
        if (isArrowPressed)
            return;

        AddOneWorker(factor);

        currentArrowFactor = factor;
        isArrowPressed = true;
    }

    /// <summary>
    /// Clears the held state and the repeat timer, whichever arrow is released.
    /// </summary>
    void ReleaseArrow(int factor)
    {
        currentArrowFactor = 0;
        arrowRepeatTimer = 0f;
        isArrowPressed = false;
    }

    #region Hiring

    /// <summary>
    /// Hire only opens the confirmation panel; the request itself goes out from ConfirmHiring.
    /// </summary>
    private void Hire()
    {
        OpenPopupConfirm();
    }

    /// <summary>
    /// Handles the server reply to RequestHire; status 1 is treated as success, and any other
    /// status closes the panel without a reload.
    /// </summary>
    public void OnHireFinished( APIJSON.IATA.HireResult hireResult )
    {
        // Status 0 turns the error label to the negative-figure color; other statuses keep
        // whatever color it had.
        if (hireResult.status == 0)
        {
            errorLabel.color = API_AM_Info._negativeFigureColor;
        }

        this.errorLabel.text = hireResult.fullErrorMessage;

        // Removes the bad-connection handler that ConfirmHiring subscribed, so it only covers the
        // one pending request.
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(this.HandleOnBadConnection);

        // The loading indicator spawned in ConfirmHiring is destroyed through its transform
        // parent's GameObject.
        if ( this.parent._indicator != null )
            AMTools.DestroyIndicator( ( this.parent._indicator.transform.parent ).gameObject );

        if ( hireResult.status == 1 )
        {
            // A congrats illustration is added under the Menu layer camera, with #VALUE replaced
            // by the hired total from the reply; false selects the forward-playing sequence in
            // IATACongrats.Pop.
            NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, parentCasted.illustrationEventFinished)
                .GetComponent<IATACongrats>()
                .Pop( LocalizationManager.GetTermTranslation( "Prefab/IllustrationIATA/Hire" ).Replace( "#VALUE", AMTools.FormatNumberWithSeparator( hireResult.resumeOfAction.totalWorkersToHire, false, false ) ), false );

            ResourcesUpdater.UpdateResources();

            AM.API.Agenda.RequestAgendaEndedObjectives();

            // Passing true makes the close routine reload the dashboard after the panel's reverse
            // tween.
            ClosePopupConfirm( true );
            
        }
        else
        {
            ClosePopupConfirm();
        }
    }

    #endregion

    /// <summary>
    /// OnHireFinished is only called while these listeners are added; RemoveListeners drops the
    /// same handler.
    /// </summary>
    public override void AddListeners()
    {
        base.AddListeners();

        AM.API.IATA.OnHireRequestFinished += new API_AM_IATA.OnHireFinishedHandler(this.OnHireFinished);
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();

        AM.API.IATA.OnHireRequestFinished -= new API_AM_IATA.OnHireFinishedHandler(this.OnHireFinished);
    }

    /// <summary>
    /// Fills the panel from the current workersToHire and hiringPrice, so it reflects the slider as
    /// it was when Hire was clicked.
    /// </summary>
    private void OpenPopupConfirm()
    {
        popupConfirmationTween.gameObject.SetActive(true);
        this.hiringCount.text = (AMTools.FormatNumberWithSeparator(workersToHire, false, false) + " " + LocalizationManager.GetTermTranslation("Popup/PopupIATA/Hiring/Confirm/Hire/Value"));
        if (LocalizationManager.CurrentLanguage == "English")
        {
            this.hiringCosts.text = ":dollar:" + AMTools.FormatNumberWithSeparator(this.hiringPrice, false, false);
        }
        else
        {
            this.hiringCosts.text = AMTools.FormatNumberWithSeparator(this.hiringPrice, false, false) + ":dollar:";
        }

        popupConfirmationTween.PlayForward();
    }

    /// <summary>
    /// Runs as a coroutine so the panel can animate out before it is deactivated.
    /// </summary>
    private void ClosePopupConfirm(bool reload = false)
    {
        StartCoroutine(ClosePopupConfirmRoutine(reload));
    }

    /// <summary>
    /// Spawns a loading indicator only if the parent has none, listens for bad connections, then
    /// sends workersToHire with the hire request.
    /// </summary>
    private void ConfirmHiring()
    {
        if (this.parent._indicator == null)
            this.parent._indicator = AMTools.SpawnLoadingPrefab(this.parent.PrefabLoading, this.gameObject, 1.0f, 11000, 0);

        AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(this.HandleOnBadConnection);

        AM.API.IATA.RequestHire( this.workersToHire );
    }

    /// <summary>
    /// Waits one tween duration so the reverse animation finishes before the panel is hidden; only
    /// after that is the dashboard reloaded, when reload is true.
    /// </summary>
    private IEnumerator ClosePopupConfirmRoutine(bool reload = false)
    {
        this.popupConfirmationTween.PlayReverse();
        yield return new WaitForSeconds(this.popupConfirmationTween.duration);
        this.popupConfirmationTween.gameObject.SetActive(false);

        if (reload == true)
            this.parentCasted.ReloadDashBoard("General Informations");
    }

    public void HandleOnBadConnection()
    {
        Hashtable inLocalPopupParams = new Hashtable();
        inLocalPopupParams.Add("Request", "IATAHire");
        inLocalPopupParams.Add("workersToHire", this.workersToHire);
    }

    /// <summary>
    /// Undoes Display's visual state before the base close: a forward-played tween is rewound, the
    /// overlays are hidden and the panel alpha is zeroed, so the next fade starts from invisible.
    /// </summary>
    public override void CloseCategory()
    {
        if (this.workersToHireTween.direction == AnimationOrTween.Direction.Forward)
        {
            this.workersToHireTween.ResetToBeginning();
        }

        this.background.SetActive(false);
        this.sliderBlocked.SetActive(false);
        this.warningMessage.SetActive(false);

        this.workersToHireTween.GetComponent<UIPanel>().alpha = 0f;

        base.CloseCategory();
    }

    #endregion
}
