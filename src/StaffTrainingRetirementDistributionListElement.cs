/*
 * Init caps a negative worker count at zero, binds the slider and resets it without notifying.
 * Each slider move then turns the 0–1 value into a worker count, shows it and, unless muted,
 * passes this element's course index to the enclosing popup.
 */
using APIJSON.IATA;
using UnityEngine;

// A course in the training / retirement list: its slider chooses how many of the available workers go, and tells the popup.
public class StaffTrainingRetirementDistributionListElement : MonoBehaviour
{
    [SerializeField] private int _courseIndex;
    [SerializeField] private UILabel _courseLabel;
    [SerializeField] private UILabel _workersLabel;
    [SerializeField] private UISlider _slider;

    private long _maxWorkers;
    private bool _silent;

    public long CurrentWorkerNumber { get; private set; }

    public void Init(IATACourses course, long availableWorkers)
    {
        _courseLabel.text = course.label;
        _maxWorkers = availableWorkers < 0 ? 0 : availableWorkers;
        // Clearing first keeps a repeated Init from adding a second handler.
        _slider.onChange.Clear();
        EventDelegate.Add(_slider.onChange, OnSliderChanged);
        ResetSlider(callChangeEvent: false);
    }

    public void ResetSlider(bool callChangeEvent)
    {
        // Mutes OnSliderChanged while the value is set, in case setting it raises onChange.
        _silent = !callChangeEvent;
        _slider.value = 0f;
        _silent = false;
        // Set directly, since onChange may not fire if the value was already 0.
        SetWorkers(0);
        if (callChangeEvent)
            NotifyPopup();
    }

    private void OnSliderChanged()
    {
        // With 0.25 × 10 = 2.5, Math.Round gives 2, its even neighbour.
        SetWorkers((long)System.Math.Round(_slider.value * _maxWorkers));
        if (!_silent)
            NotifyPopup();
    }

    private void SetWorkers(long workers)
    {
        CurrentWorkerNumber = workers;
        _workersLabel.text = AMTools.FormatNumberWithSeparator(workers) + " / " + AMTools.FormatNumberWithSeparator(_maxWorkers);
    }

    private void NotifyPopup()
    {
        // Without an enclosing popup, nothing is notified.
        StaffTrainingRetirementDistributonPopup popup = GetComponentInParent<StaffTrainingRetirementDistributonPopup>();
        if (popup != null)
            popup.OnDistributionSliderChanged(_courseIndex);
    }
}
