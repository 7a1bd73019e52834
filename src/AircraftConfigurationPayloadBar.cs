/*
 * Shows how full an aircraft configuration's load is as a progress bar, with a max label and
 * tweens for when the load reaches full. Refresh stores the seat and cargo counts, computes a fill
 * percentage and shows or hides the label without animation. ShowMax plays or resets the tweens on
 * request, and Awake makes the alpha tween's finish reset and disable both tweens.
 */
using System;
using UnityEngine;

public class AircraftConfigurationPayloadBar : MonoBehaviour
{
	[SerializeField] private UIProgressBar _progressBar;

	[Header("Max")]
	[SerializeField] private TweenAlpha _maxTweenAlpha;
	[SerializeField] private TweenColor _maxTextTween;

    private GameObject MaxLabelObject { get { return _maxTextTween.gameObject; } }

    private double _maxLoad;

    private int _eco;
    private int _business;
    private int _first;
    private int _cargo;

    void Awake()
    {
        _maxTweenAlpha.onFinished.Add(new EventDelegate(StopMaxAnimation));
    }

    public void Init(int eco, int business, int first, int cargo, double maxLoad)
    {
        _maxLoad = maxLoad;
        Refresh(eco, business, first, cargo);
    }

    public void Refresh(int eco, int business, int first, int cargo)
    {
        _eco = eco;
        _business = business;
        _first = first;
        _cargo = cargo;

        var percentage = AircraftConfigurationConstants.Utils.GetPercentFillLoad(_eco, _business, _first, _cargo, _maxLoad);

        float per = (float)percentage;
        // Rounds to two decimals, e.g. 87.456 becomes 87.46, and the bar gets 0.8746 because the
        // percent is on a 0–100 scale.
        var roundPer = (float)(Math.Round((double)(100f * per)) / 100);

        _progressBar.Set(roundPer / 100, false);

        ShowMax(roundPer >= 100, false);
    }

	private void StartMaxAnimation()
	{
        _maxTweenAlpha.PlayForward();
        _maxTextTween.PlayForward();
	}

	private void StopMaxAnimation()
	{
		_maxTweenAlpha.ResetToBeginning();
		_maxTextTween.ResetToBeginning();

		_maxTweenAlpha.enabled = false;
		_maxTextTween.enabled = false;
	}

	public void ShowMax(bool showMax, bool animate = true)
	{
		if (animate)
		{
			if (showMax) StartMaxAnimation();
			else StopMaxAnimation();
		}

		// The label follows showMax whether or not the tweens run.
		RefreshMaxInfo(showMax);
	}

	private void RefreshMaxInfo(bool isMax)
	{
		MaxLabelObject.SetActive(isMax);
	}

}
