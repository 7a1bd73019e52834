/*
 * A confirmation popup that lets the player pick an amount between a minimum and a maximum with a
 * slider, snapping it to a fixed step. InitValues must run before Open, because Open and every
 * slider change read the stored bounds and step. Open subscribes the change handler and Close
 * unsubscribes it, so the pair keeps one subscription per opening. The chosen amount stays
 * readable through ValueTC.
 */
using I2.Loc;
using UnityEngine;

public class LaboratoryTCPopup : ConfirmationPopup
{
    [SerializeField]
    private BetterUISlider _slider;
    [SerializeField]
    private UISliderButton _minusButton;
    [SerializeField]
    private UISliderButton _plusButton;

    [SerializeField]
    private UILabel _minConvert;
    [SerializeField]
    private UILabel _maxConvert;

    [SerializeField]
    private UILabel _currentConvertTC;

    private int _valueTC;
    public int ValueTC
    {
        get { return _valueTC; }
    }

    private int _minTC;
    private int _maxTC;
    private int _step;

    public void InitValues(int minTC, int maxTC, int step)
    {
        _minTC = minTC;
        _maxTC = maxTC;
        _step = step;

        _minConvert.text = AMTools.AddCurrencyAndFormat(minTC, ":tc:", false, false);
        _maxConvert.text = AMTools.AddCurrencyAndFormat(maxTC, ":tc:", false, false);

        _plusButton.SetMinStepNotPercentage(step, _maxTC);
        _minusButton.SetMinStepNotPercentage(step, _maxTC);
    }

    public override void Open(string overrideTitleTranslationKey = "")
    {
        _slider.Set(0f, true);
        _valueTC = _minTC;

        EventDelegate.Add(_slider.onChange, SliderAmountChanged);

        SliderAmountChanged();

        base.Open(overrideTitleTranslationKey);
    }

    private void SliderAmountChanged()
    {
        // Maps the slider position to an amount, rounds it to a multiple of the step, then moves
        // the slider to that snapped spot. For example, min 100, max 1000, step 50 and position
        // 0.33 give 397, which rounds to 400, and the slider moves back to 0.333.
        float count = Mathf.Lerp(_minTC, _maxTC, _slider.PercentageValue);
        _valueTC = (int)Mathf.Round(count / _step) * _step;
        _slider.Set(Mathf.InverseLerp(_minTC, (float)_maxTC, _valueTC), true);
        _currentConvertTC.text = AMTools.AddCurrencyAndFormat(_valueTC, ":tc:", false, false);
    }

    public override void Close()
    {
        EventDelegate.Remove(_slider.onChange, SliderAmountChanged);
        base.Close();
    }
}
