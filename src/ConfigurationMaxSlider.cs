/*
 * Marked obsolete. It drives a "max" highlight on a slider: DisplayMax plays a sprite fade and a
 * text colour tween and disables the max button, while HideMax rewinds and stops both tweens and
 * re-enables the button. When a drag ends or the max button increments, this slider's tweens are
 * reset and the linked payloadMax slider's HideMax is called. The static isPayloadMaxed decides
 * whether the text stays visible after hiding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Obsolete]
public class ConfigurationMaxSlider : MonoBehaviour
{
    private const int MinStepSlider = 1;
    public UISlider slider;
    [SerializeField] private UISliderButton _maxButton;
    [SerializeField] private UISliderButton _minButton;
    public TweenAlpha spriteTween;
    public TweenColor textTween;

    public ConfigurationMaxSlider payloadMax;
    public UIProgressBar payloadProgressBar;

    /// <summary>
    /// Static, so its value is shared by every instance.
    /// </summary>
    public static bool isPayloadMaxed;

    void Awake ()
	{
        // Each tween disables itself when finished, leaving it at its final state.
        spriteTween.onFinished.Add(new EventDelegate(() => EndTween(spriteTween)));
        textTween.onFinished.Add(new EventDelegate(() => EndTween(textTween)));

        if (slider != null)
        {
            slider.onDragFinished += Slider_OnDragFinished;
            // Requires payloadMax to be assigned whenever slider is set.
            slider.onDragFinished += payloadMax.HideMax;
        }

        if (_maxButton != null)
        {
            _maxButton.OnSliderIncremented += MaxButton_OnClick;
        }
    }

    public void InitSliderButtonsMinStep(int maxValue)
    {
        _maxButton.SetMinStepNotPercentage(MinStepSlider, maxValue);
        _minButton.SetMinStepNotPercentage(MinStepSlider, maxValue);
    }

    private void MaxButton_OnClick()
    {
        // Waits one text tween duration so the highlight plays before it is hidden.
        StartCoroutine(StopTweensAfterDelay());
    }

    private IEnumerator StopTweensAfterDelay()
    {
        yield return new WaitForSeconds(textTween.duration);
        payloadMax.HideMax();
        Slider_OnDragFinished();
    }

    private void Slider_OnDragFinished()
    {
        ResetTween(spriteTween);
        ResetTween(textTween);
        EndTween(spriteTween);
        EndTween(textTween);
    }

    public void DisplayMax(bool animate = true)
    {
        if (animate)
        {
            spriteTween?.PlayForward();
            textTween?.PlayForward();
        }
        textTween?.gameObject.SetActive(true);

        if (_maxButton != null)
        {
            _maxButton.Enable(false);
        }
    }

    public void HideMax()
    {
        ResetTween(spriteTween);
        ResetTween(textTween);
        EndTween(spriteTween);
        EndTween(textTween);

        if (_maxButton != null)
        {
            _maxButton.Enable(true);
        }

        // The text stays visible only if this instance has a payload progress bar and the shared
        // flag is set.
        textTween?.gameObject.SetActive(payloadProgressBar != null ? isPayloadMaxed : false);
    }

    private void ResetTween(UITweener tween)
    {
        tween?.ResetToBeginning();
    }

    private void EndTween (UITweener tween)
    {
        if (tween != null)
        {
            tween.enabled = false;
        }
    }
}
