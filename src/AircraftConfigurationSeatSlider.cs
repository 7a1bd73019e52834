/*
 * Wraps one class's slider, numeric input, plus/minus buttons and max indicator. It maps a seat
 * count to a slider fraction of maxCategorySeat and back. Init sets the range and label, Refresh
 * pushes a count to both slider and input, and ShowMax toggles the max label and plus button,
 * optionally playing tweens that reset themselves when finished. Owners subscribe through the Add
 * methods and remove every subscription with CleanListeners.
 */
using System;
using UnityEngine;

public class AircraftConfigurationSeatSlider : MonoBehaviour
{
    [SerializeField] private UILabel _seatLabel = null;
    [SerializeField] private BetterUIInput _seatInput = null;

    [Header("Slider")]
    [SerializeField] private BetterUISlider _slider = null;
    [SerializeField] private UISliderButton _plusButton = null;
    [SerializeField] private UISliderButton _minusButton = null;

    [Header("Max Display")]
    [SerializeField] private TweenAlpha _sliderMaxTween = null;
    [SerializeField] private TweenColor _maxLabelTweenColor = null;

    private bool _isMax = false;
    public bool IsMax => _isMax;
    private int _maxCategorySeat;
    private int _seat;

    private GameObject MaxLabelObject => _maxLabelTweenColor.gameObject;

    /// <summary>
    /// Rounded back to whole seats; a slider at 0.5 with a maximum of 166 gives 83.
    /// </summary>
    public int SliderSeatValue => (int)Math.Round(_slider.value * _maxCategorySeat);
    /// <summary>
    /// Unparsable text falls back to the last refreshed count, which the owner then treats as
    /// unchanged.
    /// </summary>
    public int InputSeatValue => int.TryParse(_seatInput.value, out int value) ? value : _seat;


    private void Awake()
    {
        // When the alpha tween finishes, both tweens reset and disable, so the max animation plays
        // once per trigger.
        _sliderMaxTween.onFinished.Add(new EventDelegate(StopMaxAnimation));
    }

    public void Init(int seat, int maxCategorySeat, string label)
    {
        _maxCategorySeat = maxCategorySeat;
        _seat = seat;

        _seatLabel.text = label;

        // Plus and minus move by exactly one seat over this category's range.
        _plusButton.SetMinStepNotPercentage(1, _maxCategorySeat);
        _minusButton.SetMinStepNotPercentage(1, _maxCategorySeat);

        Refresh(seat);
    }

    private void StartMaxAnimation()
    {
        _sliderMaxTween.PlayForward();
        _maxLabelTweenColor.PlayForward();
    }

    private void StopMaxAnimation()
    {
        _sliderMaxTween.ResetToBeginning();
        _maxLabelTweenColor.ResetToBeginning();
        _sliderMaxTween.enabled = false;
        _maxLabelTweenColor.enabled = false;
    }

    /// <summary>
    /// With animate false, the max state and plus button still update; only the tweens are skipped.
    /// </summary>
    public void ShowMax(bool showMax, bool animate = true)
    {
        if (animate)
        {
            if (showMax)
                StartMaxAnimation();
            else
                StopMaxAnimation();
        }

        RefreshMaxInfo(showMax);
    }

    private void RefreshMaxInfo(bool isMax)
    {
        _isMax = isMax;
        _plusButton.Enable(!_isMax);
        MaxLabelObject.SetActive(_isMax);
    }

    public void Refresh(int seat)
    {
        _seat = seat;

        RefreshSlider();
        RefreshInputValue();
    }

    private void RefreshInputValue()
    {
        _seatInput.Set(_seat.ToString(), true);
    }

    private void RefreshSlider()
    {
        // The position is the count over the category maximum; 83 of 166 gives 0.5.
        _slider.Set((float)_seat / _maxCategorySeat, true);
    }

    public void AddOnSliderChangeDelegate(EventDelegate @delegate)
    {
        EventDelegate.Add(_slider.onChange, @delegate);
    }

    public void AddOnInputSubmitDelegate(EventDelegate @delegate)
    {
        EventDelegate.Add(_seatInput.onSubmit, @delegate);
    }

    /// <summary>
    /// Clears every delegate on both events, including any not added through this class.
    /// </summary>
    public void CleanListeners()
    {
        _slider.onChange.Clear();
        _seatInput.onSubmit.Clear();
    }
}
