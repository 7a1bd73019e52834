/*
 * Holds the global buy-or-rent choice for planes and the rental duration chosen, bound to NGUI
 * sliders and labels passed to the Init methods. The buy/rent slider is clamped to 0.1–0.9. On
 * release it tweens to the nearer end, and only then sets planeAcquisitionType and raises
 * OnChangedToBuy or OnChangedToRental. The week and day sections share the slider, label and rent
 * fields, so the last Init call decides which labels the handlers write to. Each Init must run
 * before its slider changes, since the handlers read those fields.
 */
using UnityEngine;
using DG.Tweening;

public static class PlaneAcquisitionTypeStaticHandler
{
    /// <summary>
    /// Starts as Buy and, being static, keeps its value between screens. The toggle, the typed
    /// setter and the slider-release tweens write it.
    /// </summary>
    public static PlaneAcquisitionType planeAcquisitionType = PlaneAcquisitionType.Buy;

    /// <summary>
    /// Slider ends for the two types: 0.1 is Buy and 0.9 is Rental, kept off 0 and 1 by
    /// OnSliderChange.
    /// </summary>
    public const float MIN_SLIDER_VALUE = 0.1f;
    public const float MAX_SLIDER_VALUE = 0.9f;

    public enum PlaneAcquisitionType
    {
        Buy,
        Rental
    }

    public static UISlider ScrollBar;

    public static event OnChangedToRentalHandler OnChangedToRental;
    public delegate void OnChangedToRentalHandler();

    public static event OnChangedToBuyHandler OnChangedToBuy;
    public delegate void OnChangedToBuyHandler();

    #region const methods

    /// <summary>
    /// Fire the rent select event
    /// </summary>
    private static void ChangedToRental()
    {
        if (OnChangedToRental != null)
            OnChangedToRental();
    }

    /// <summary>
    ///  Fire the buy select event
    /// </summary>
    private static void ChangedToBuy()
    {
        if (OnChangedToBuy != null)
            OnChangedToBuy();
    }


    /// <summary>
    /// Toggle between buy and rent and fire the matching event
    /// </summary>
    public static void ChangeAcquisitionType()
    {
        // This overload flips the type and fires its event at once, without moving ScrollBar.
        AudioManager.Instance.PlayOneShot("event:/Feedbacks/bouton_confirme");

        if (planeAcquisitionType == PlaneAcquisitionType.Buy)
        {
            planeAcquisitionType = PlaneAcquisitionType.Rental;
            ChangedToRental();
        }
        else
        {
            planeAcquisitionType = PlaneAcquisitionType.Buy;
            ChangedToBuy();
        }
    }

    /// <summary>
    /// Set the given type, tween the scrollbar to its side and fire the matching event
    /// </summary>
    public static void ChangeAcquisitionType(PlaneAcquisitionType type)
    {
        AudioManager.Instance.PlayOneShot("event:/Feedbacks/bouton_confirme");

        // The type is set immediately, but its event fires only after the 0.2 s scrollbar tween
        // ends. ScrollBar must already be set by Init.
        planeAcquisitionType = type;
        if (planeAcquisitionType == PlaneAcquisitionType.Buy)
        {
            DOTween.To(() => { return ScrollBar.value; }, x => { ScrollBar.value = x; }, MIN_SLIDER_VALUE, 0.2f).OnComplete(() => { ChangedToBuy(); });
        }
        else
        {
            DOTween.To(() => { return ScrollBar.value; }, x => { ScrollBar.value = x; }, MAX_SLIDER_VALUE, 0.2f).OnComplete(() => { ChangedToRental(); });
        }
    }

    /// <summary>
    /// Initialize the scroll vars
    /// </summary>
    /// <param name="scrollbar"></param>
    /// <param name="initSliderPosition"></param>
    public static void Init(UISlider scrollbar, bool initSliderPosition)
    {
        ScrollBar = scrollbar;

        // With false the slider starts at 0.5, the midpoint, where OnSliderRelease does nothing
        // until the user drags off it.
        if (initSliderPosition)
        {
            if (planeAcquisitionType == PlaneAcquisitionType.Buy)
                ScrollBar.value = MIN_SLIDER_VALUE;
            else
                ScrollBar.value = MAX_SLIDER_VALUE;
        }
        else
            ScrollBar.value = 0.5f;

        // OnSliderChange clamps every change, and OnSliderRelease snaps the slider once dragging
        // ends.
        EventDelegate.Add(ScrollBar.onChange, OnSliderChange);
        ScrollBar.onDragFinished += OnSliderRelease;
    }

    /// <summary>
    /// Handling buy or rent tweening on slider release.
    /// </summary>
    private static void OnSliderRelease()
    {
        AudioManager.Instance.PlayOneShot("event:/Feedbacks/bouton_confirme");

        // A value above 0.5 snaps to Rental and one below 0.5 snaps to Buy. Exactly 0.5 leaves
        // both the slider and the type unchanged. The type and event change only when the snap
        // tween completes.
        if(ScrollBar.value > 0.5f)
        {
            // The fourth argument is the tween duration, so the snap takes 0.1 seconds.
            DOTween.To(() => { return ScrollBar.value; }, x => { ScrollBar.value = x; }, MAX_SLIDER_VALUE, MIN_SLIDER_VALUE).OnComplete(()=>
            {
                planeAcquisitionType = PlaneAcquisitionType.Rental;
                ChangedToRental();
            });
        }
        else if(ScrollBar.value < 0.5f)
        {
            DOTween.To(() => { return ScrollBar.value; }, x => { ScrollBar.value = x; }, MIN_SLIDER_VALUE, MIN_SLIDER_VALUE).OnComplete(() =>
            {
                planeAcquisitionType = PlaneAcquisitionType.Buy;
                ChangedToBuy();
            });
        }
    }

    /// <summary>
    /// Clamp the scrollbar to min and max values
    /// </summary>
    private static void OnSliderChange()
    {
        // Writes the clamped value back so the handle cannot pass 0.1 or 0.9.
        ScrollBar.value = Mathf.Clamp(ScrollBar.value, MIN_SLIDER_VALUE, MAX_SLIDER_VALUE);
    }

    #endregion

    #region week rental methods

    static UILabel weekLabelToUpdate;
    static UILabel rentLabelToUpdate;
    static UISlider contractSlider;

    public static int maxDurationContractStatic;
    static int rentPerWeek;
    static UILabel totalCostLabelToUpdate;
    static int guarantee;

    public static int currentWeekSelection;

    /// <summary>
    /// Stores the labels, weekly rent and guarantee for OnWeekSliderChange. It sizes the slider to
    /// one step per week plus a zero position, with one more step when IsAMPlus. For example,
    /// maxDurationContract 4 gives 5 steps (0, 0.25, …, 1), or 6 with AMPlus.
    /// </summary>
    public static void InitWeekSelection(UISlider slider, int maxDurationContract, int rentAmount, int guaranteeAmount, UILabel labelWeek, UILabel rentLabel, UILabel totalCostLabel)
    {
        weekLabelToUpdate = labelWeek;
        rentLabelToUpdate = rentLabel;
        totalCostLabelToUpdate = totalCostLabel;
        maxDurationContractStatic = maxDurationContract;
        rentPerWeek = rentAmount;
        guarantee = guaranteeAmount;
        contractSlider = slider;
        if (API_AM_Info.IsAMPlus)
            contractSlider.numberOfSteps = maxDurationContract + 2;
        else
            contractSlider.numberOfSteps = maxDurationContract + 1;

        EventDelegate.Add(contractSlider.onChange, OnWeekSliderChange);
        contractSlider.value = 0;
        currentWeekSelection = 1;
    }

    static void OnWeekSliderChange()
    {
        // The lower bound 1/max keeps at least one week selected. For example, max 4 without
        // AMPlus clamps to 0.25, which rounds to week 1.
        contractSlider.value = Mathf.Clamp(contractSlider.value, 1.0f / maxDurationContractStatic, 1.0f);
        if (API_AM_Info.IsAMPlus)
        {
            // Only the last step counts as auto-renew. With max 4 there are 6 steps: value 1 gives
            // round(6) = 6, above 5. Value 0.8 gives round(4.8) = 5, not above 5, so it reads as
            // round(0.8 × 5) = 4 weeks.
            if (contractSlider.numberOfSteps - 1 < Mathf.RoundToInt(contractSlider.value * contractSlider.numberOfSteps))
            {
                currentWeekSelection = 0;
                weekLabelToUpdate.text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/AutoRenew");
            }
            else
            {
                currentWeekSelection = Mathf.RoundToInt(contractSlider.value * (maxDurationContractStatic + 1));
                weekLabelToUpdate.text = currentWeekSelection + " " + I2.Loc.ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Week");
            }
            
        }
        else
        {
            currentWeekSelection = Mathf.RoundToInt(contractSlider.value * maxDurationContractStatic);
            weekLabelToUpdate.text = currentWeekSelection + " " + I2.Loc.ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Week");
        }

        // Week 0 is the auto-renew case set above. Its rent and total are priced as a full
        // contract of maxDurationContractStatic weeks.
        if (currentWeekSelection == 0)
        {
            rentLabelToUpdate.text = AMTools.FormatNumberWithSpace((maxDurationContractStatic * rentPerWeek)) + " $";
            totalCostLabelToUpdate.text = AMTools.FormatNumberWithSpace(guarantee + (maxDurationContractStatic * rentPerWeek)) + " $";
        }
        else
        {
            rentLabelToUpdate.text = AMTools.FormatNumberWithSpace((currentWeekSelection) * rentPerWeek) + " $";
            // The total is the guarantee plus weeks × weekly rent. For example, 3 weeks at 1000
            // with a 500 guarantee gives 3500.
            totalCostLabelToUpdate.text = AMTools.FormatNumberWithSpace(guarantee + ((currentWeekSelection) * rentPerWeek)) + " $";
        }
    }

    #endregion

    #region days rental methods

    static int dayLeftRent;
    static int[] possibleRentSteps;

    public static int currentDaySelection;

    /// <summary>
    /// Works like InitWeekSelection but for day-based rentals. steps lists the selectable durations
    /// in days, one slider step each, with an extra step at the end when IsAMPlus. No guarantee or
    /// total label is set here.
    /// </summary>
    public static void InitDaySlection(UISlider slider, int maxDurationContract, int rentAmount, UILabel labelWeek, UILabel rentLabel, int dayLeft, int[] steps)
    {
        weekLabelToUpdate = labelWeek;
        rentLabelToUpdate = rentLabel;
        maxDurationContractStatic = maxDurationContract;
        rentPerWeek = rentAmount;
        contractSlider = slider;
        dayLeftRent = dayLeft;
        possibleRentSteps = steps;
        if(API_AM_Info.IsAMPlus)
            contractSlider.numberOfSteps = steps.Length+1;
        else
            contractSlider.numberOfSteps = steps.Length;

        EventDelegate.Add(contractSlider.onChange, OnDaySliderChange);
        contractSlider.value = 0;
        currentDaySelection = 1;
    }

    static void OnDaySliderChange()
    {
        if (API_AM_Info.IsAMPlus)
        {
            // Only the last step reaches value 1, which marks auto-renew with -1.
            if(contractSlider.value >= 1.0f)
            {
                currentDaySelection = -1;
                weekLabelToUpdate.text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/AutoRenew");
            }
            else
            {
                Debug.Log("(float)contractSlider.numberOfSteps:" + (float)contractSlider.numberOfSteps);
                currentDaySelection = Mathf.RoundToInt(contractSlider.value * (contractSlider.numberOfSteps - 1));
                Debug.Log("currentDaySelection:" + currentDaySelection);
                weekLabelToUpdate.text = possibleRentSteps[currentDaySelection] + " " + I2.Loc.ScriptLocalization.Get("Popup/PopupReconfigAvion/Day");
            }
        }
        else
        {
            Debug.Log("Step:" + contractSlider.value * (contractSlider.numberOfSteps - 1));
            // Maps the value to an index into possibleRentSteps. For example, steps {7, 14, 30}
            // give 3 slider steps, and value 0.5 picks index 1, which is 14 days.
            currentDaySelection = Mathf.RoundToInt(contractSlider.value * (contractSlider.numberOfSteps - 1));
            weekLabelToUpdate.text = possibleRentSteps[currentDaySelection] + " " + I2.Loc.ScriptLocalization.Get("Popup/PopupReconfigAvion/Day");
        }

        // Rent is days / 7 in integer division times the weekly rent, so partial weeks are
        // dropped: 30 days gives 4 × rentPerWeek. Auto-renew (-1) is priced at the last listed
        // step.
        if (currentDaySelection < 0)
            rentLabelToUpdate.text = AMTools.FormatNumberWithSpace((possibleRentSteps[possibleRentSteps.Length - 1] / 7 * rentPerWeek)) + " $";
        else
            rentLabelToUpdate.text = AMTools.FormatNumberWithSpace((possibleRentSteps[currentDaySelection] / 7 * rentPerWeek)) + " $";
            
    }



    #endregion
}
