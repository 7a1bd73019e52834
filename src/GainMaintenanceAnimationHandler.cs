/*
 * Plays the end-of-game result screen for the maintenance game and can rewind it for another
 * round. StartAnimation runs a coroutine that sends the score to the server, chooses the medal art
 * and text colour for the multiplier, and reveals the circle, medal and score in timed steps. A
 * chain of DOTween tweens then counts the score up, adds a bonus for each score object, and hands
 * off to EndAnim, which applies the multiplier and shows the repair percentage. Reset stops the
 * coroutine and returns these tweens and buttons to their starting state.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pair of NGUI tweens that fade and scale in the bonus coin count.
/// </summary>
[Serializable]
public class AMCoinBonusResult
{
	public TweenAlpha alphaTween;

	public TweenScale scaleTween;
}

public class GainMaintenanceAnimationHandler : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem ParticleEffect;

	[SerializeField]
	private ParticleSystem PersistantParticleEffect;

	[SerializeField]
	private Color x1Color;

	[SerializeField]
	private Color x2Color;

	[SerializeField]
	private Color x4Color;

	public UIPanel ResultPanel;

	[SerializeField]
	private List<TweenWidth> striesTweenWidth;

	[SerializeField]
	private UITexture circleBackground;

	[SerializeField]
	private UITexture smallCircleBackground;

	[SerializeField]
	private TweenAlpha backgroundTween;

	[SerializeField]
	private UILabel scoreFinal;

	[SerializeField]
	private UILabel labelPercentage;

	[SerializeField]
	private TweenScale scoreTweenScale;

	public GameObject exitGame;

	public GameObject replay;

	public GameObject replayWithAds;

	public GameObject replayNoMoreAds;

	public GameObject details;

	public GameObject rules;

	public TweenScale circleTweenScale;

	[SerializeField]
	private TweenPosition smallCircleTweenPos;

	[SerializeField]
	private TweenScale fakeCircleTweenScale;

	[SerializeField]
	private TweenScale backgroundCircleTweenScale;

	[SerializeField]
	private GameObject[] medals;

	[SerializeField]
	private GameObject[] multLabels;

	private GameObject currentMedal;

	private GameObject currentMultLabel;

	public Texture2D[] bigMedals;

	public MaintenanceGameEndHandler endGameHandler;

	/// <summary>
	/// Handle of the running result coroutine, kept so that Reset and StopEndAnimations can stop
	/// it.
	/// </summary>
	private IEnumerator animRoutine;

	/// <summary>
	/// The first score count-up tween, kept so that Reset can kill it.
	/// </summary>
	private Tweener DOTweenAnimation;

	public TweenAlpha LegendPanelAlpha;

	public TweenAlpha AmpouleTweenAlpha;

	public TweenPosition AmpouleTweenPosition;

	public TweenAlpha PistonTweenAlpha;

	public UILabel toolsBoxMultiplier;

	public TweenAlpha toolsBox;

	public AMCoinBonusResult AmCoinsBonusResult;

	public GameMaintanceAnimationHandler gameMaintanceAnimationHandler;

	public MaintenanceGameEndHandler maintenanceGameEndHandler;

	/// <summary>
	/// Localized template holding the placeholders #BBCODE (colour) and #VALUE (score).
	/// </summary>
	private string baseText = string.Empty;

	/// <summary>
	/// baseText with its colour filled in by SetColor; each score update replaces only #VALUE.
	/// </summary>
	private string finalText = string.Empty;

	/// <summary>
	/// Sequence built by EndAnim for the multiplied score and the percentage; StopEndAnimations
	/// kills it without completing it.
	/// </summary>
	private Sequence endScoreSequence;

	public void Awake()
	{
		baseText = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/GamePanel/EndPanel/PanelCircle/Label");
	}

	/// <summary>
	/// The handle is stored before the coroutine starts, so a later Reset can stop it.
	/// </summary>
	public void StartAnimation(int mult)
	{
		animRoutine = StartAnimationRoutine(mult);
		StartCoroutine(animRoutine);
	}

	private void StopEndAnimations(object sender, EventArgs e)
	{
		if (animRoutine != null)
		{
			StopCoroutine(animRoutine);
		}
		if (endScoreSequence != null && endScoreSequence.IsActive())
		{
			endScoreSequence.Kill(complete: false);
			endScoreSequence = null;
		}
	}

	/// <summary>
	/// Each wait matches the duration of the tween started just before it, so every stage begins
	/// only when the previous one has finished.
	/// </summary>
	public IEnumerator StartAnimationRoutine(int mult)
	{
		ResultPanel.alpha = 1f;
		// Sets the retry state before sending; sendSuccessful is read again below to decide on the
		// loader and the exit buttons.
		endGameHandler.lastMult = mult;
		endGameHandler.sendSuccessful = false;
		endGameHandler.nbTry = 1;
		endGameHandler.SendScoreToServer(mult);
		// Must run before currentMedal and currentMultLabel are used below, because it chooses
		// them from mult.
		SetColor(mult);
		backgroundTween.PlayForward();
		ParticleEffect.Play(withChildren: true);
		// Shows zero until the count-up starts.
		scoreFinal.text = finalText.Replace("#VALUE", "0");
		LegendPanelAlpha.PlayReverse();
		yield return new WaitForSeconds(backgroundTween.duration);
		circleTweenScale.gameObject.SetActive(value: true);
		circleTweenScale.PlayForward();
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayOneShot("event:/Specials/FW_win");
		}
		yield return new WaitForSeconds(circleTweenScale.duration);
		yield return new WaitForSeconds(0.1f);
		smallCircleTweenPos.gameObject.SetActive(value: true);
		currentMedal.SetActive(value: true);
		currentMedal.GetComponent<TweenAlpha>().PlayForward();
		PersistantParticleEffect.Play();
		yield return new WaitForSeconds(currentMedal.GetComponent<TweenAlpha>().duration);
		yield return new WaitForSeconds(1f);
		smallCircleTweenPos.PlayForward();
		currentMedal.GetComponent<TweenScale>().PlayForward();
		yield return new WaitForSeconds(0.5f);
		float tmpScore = 0f;
		// The send may not have finished at this point, so a loading indicator is spawned on the
		// circle; it is smaller on HD screens.
		if (!endGameHandler.sendSuccessful)
		{
			endGameHandler.normalLoader = AMTools.SpawnLoadingPrefab(endGameHandler.LoaderPrefab, circleTweenScale.gameObject, AMTools.IsHd ? 0.05f : 0.1f, 11000, 6);
		}
		scoreTweenScale.to = Vector3.one * 1f;
		scoreTweenScale.duration = 2f;
		labelPercentage.transform.localScale = Vector3.zero;
		labelPercentage.GetComponent<TweenScale>().ResetToBeginning();
		scoreTweenScale.PlayForward();
		scoreFinal.GetComponent<TweenAlpha>().PlayForward();
		if (MaintenanceScoreManager.GetPiston())
		{
			PistonTweenAlpha.PlayForward();
		}
		// Counts tmpScore from 0 to the current score over the same 2 seconds as the score scale
		// tween, after a 0.5 second delay, and redraws rounded whole numbers on every update.
		DOTweenAnimation = DOTween.To(() => tmpScore, delegate(float x)
		{
			tmpScore = x;
		}, MaintenanceScoreManager.GetCurrentScore(), scoreTweenScale.duration).OnUpdate(delegate
		{
			scoreFinal.text = finalText.Replace("#VALUE", Mathf.RoundToInt(tmpScore).ToString());
		}).SetDelay(0.5f)
			.OnComplete(delegate
			{
				Sequence sequence = DOTween.Sequence();
				if (MaintenanceScoreManager.GetCurrentScoreObject() > 0)
				{
					// Adds 0.25 per score object, with targets fixed while the loop builds them.
					// Example: tmpScore 10 and two objects give steps to 10.25 and then 10.5, each
					// lasting 0.2 seconds and replaying the bulb animation.
					for (int j = 0; j < MaintenanceScoreManager.GetCurrentScoreObject(); j++)
					{
						sequence.Append(DOTween.To(() => tmpScore, delegate(float x)
						{
							tmpScore = x;
						}, tmpScore + (j + 1) * 0.25f, 0.2f).OnStart(delegate
						{
							AmpouleTweenAlpha.ResetToBeginning();
							AmpouleTweenAlpha.PlayForward();
							AmpouleTweenPosition.ResetToBeginning();
							AmpouleTweenPosition.PlayForward();
						}).OnUpdate(delegate
						{
							scoreFinal.text = finalText.Replace("#VALUE", tmpScore.ToString("0.00"));
						}));
					}
					// The final value is handed to EndAnim only after every bonus step has run;
					// with no objects it is handed over straight away.
					sequence.OnComplete(delegate
					{
						EndAnim(tmpScore, mult);
					});
				}
				else
				{
					EndAnim(tmpScore, mult);
				}
			});
		// This check runs as soon as the tween is set up, so the exit, details and rules buttons
		// appear here only if the send had already succeeded.
		if (endGameHandler.sendSuccessful)
		{
			exitGame.SetActive(value: true);
			details.SetActive(value: true);
			rules.SetActive(value: true);
		}
	}

	/// <summary>
	/// Counts the score from tmpScore up to tmpScore times mult over 2 seconds; for example, 10.5
	/// at x2 reaches 21.00.
	/// </summary>
	private void EndAnim(float tmpScore, int mult)
	{
		currentMultLabel.GetComponent<TweenAlpha>().PlayForward();
		currentMultLabel.GetComponent<TweenScale>().PlayForward();
		float b = tmpScore * mult;
		endScoreSequence = DOTween.Sequence();
		// At x1 the percentage appears at once. For other multipliers it appears only after the
		// count finishes, and only if the send succeeded.
		if (mult == 1)
		{
			if (MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus == null || MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus.multiplier == 0f)
			{
				labelPercentage.text = MaintenanceGameEndHandler.endGameResult.resume.repairRate.ToString("00.00") + "%";
			}
			else
			{
				// With a travel card bonus, the rate is first shown without the bonus. For
				// example, repairRate 80 with multiplier 2 shows "40.00%".
				labelPercentage.text = (MaintenanceGameEndHandler.endGameResult.resume.repairRate / MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus.multiplier).ToString("00.00") + "%";
			}
			labelPercentage.GetComponent<TweenScale>().PlayForward();
		}
		endScoreSequence.Append(DOTween.To(() => tmpScore, delegate(float x)
		{
			tmpScore = x;
		}, b, 2f).OnUpdate(delegate
		{
			scoreFinal.text = finalText.Replace("#VALUE", tmpScore.ToString("0.00"));
		}).OnComplete(delegate
		{
			if (endGameHandler.sendSuccessful && mult != 1)
			{
				if (MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus == null || MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus.multiplier == 0f)
				{
					labelPercentage.text = MaintenanceGameEndHandler.endGameResult.resume.repairRate.ToString("00.00") + "%";
				}
				else
				{
					labelPercentage.text = (MaintenanceGameEndHandler.endGameResult.resume.repairRate / MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus.multiplier).ToString("00.00") + "%";
				}
				labelPercentage.GetComponent<TweenScale>().PlayForward();
			}
			int amCoins = MaintenanceScoreManager.GetAmCoins();
			// The coin bonus shows only for a positive count, labelled for example "x3".
			if (amCoins > 0)
			{
				AmCoinsBonusResult.alphaTween.PlayForward();
				AmCoinsBonusResult.scaleTween.PlayForward();
				AmCoinsBonusResult.alphaTween.GetComponentInChildren<UILabel>().text = "x" + amCoins;
			}
		}));
		// With a card bonus, a 1 second pause follows the 2 second score count, and then the
		// percentage counts up from the unboosted rate to the full repairRate. The label scale
		// inserted at 3 seconds starts together with that count.
		if (MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus != null && MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus.multiplier != 0f)
		{
			toolsBoxMultiplier.text = "X" + MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus.multiplier;
			float value = MaintenanceGameEndHandler.endGameResult.resume.repairRate / MaintenanceGameEndHandler.endGameResult.resume.travelCardBonus.multiplier;
			toolsBox.ResetToBeginning();
			if (mult != 1)
			{
				toolsBox.delay = ((mult == 1) ? 0 : 2);
			}
			toolsBox.PlayForward();
			endScoreSequence.AppendInterval(1f);
			endScoreSequence.Append(DOTween.To(() => value, delegate(float x)
			{
				value = x;
			}, MaintenanceGameEndHandler.endGameResult.resume.repairRate, 1f).OnUpdate(delegate
			{
				labelPercentage.text = value.ToString("00.00") + "%";
			}));
			endScoreSequence.Insert(3f, labelPercentage.transform.DOScale(1.5f, 1f));
		}
	}

	/// <summary>
	/// Returns tweens to their first frame and hides the result objects so that StartAnimation can
	/// run again. currentMedal and currentMultLabel must already have been set by SetColor.
	/// </summary>
	public void Reset()
	{
		if (animRoutine != null)
		{
			StopCoroutine(animRoutine);
			animRoutine = null;
		}
		backgroundTween.ResetToBeginning();
		labelPercentage.text = string.Empty;
		labelPercentage.GetComponent<TweenScale>().enabled = false;
		labelPercentage.GetComponent<TweenScale>().ResetToBeginning();
		if (DOTweenAnimation != null)
		{
			DOTweenAnimation.Kill();
		}
		circleTweenScale.ResetToBeginning();
		circleTweenScale.gameObject.SetActive(value: false);
		PersistantParticleEffect.Stop();
		smallCircleTweenPos.gameObject.SetActive(value: false);
		smallCircleTweenPos.ResetToBeginning();
		currentMedal.GetComponent<TweenAlpha>().ResetToBeginning();
		currentMedal.GetComponent<TweenScale>().ResetToBeginning();
		currentMedal.SetActive(value: false);
		currentMultLabel.GetComponent<TweenAlpha>().ResetToBeginning();
		currentMultLabel.GetComponent<TweenScale>().ResetToBeginning();
		scoreFinal.GetComponent<TweenAlpha>().ResetToBeginning();
		scoreTweenScale.enabled = false;
		scoreTweenScale.ResetToBeginning();
		exitGame.SetActive(value: false);
		details.SetActive(value: false);
		rules.SetActive(value: false);
		replay.SetActive(value: false);
		replayWithAds.SetActive(value: false);
		replayNoMoreAds.SetActive(value: false);
		PistonTweenAlpha.ResetToBeginning();
		AmCoinsBonusResult.alphaTween.ResetToBeginning();
		AmCoinsBonusResult.scaleTween.ResetToBeginning();
		// Brings the legend panel back, undoing the PlayReverse at the start of the routine.
		LegendPanelAlpha.PlayForward();
	}

	/// <summary>
	/// Only 1, 2 and 4 are handled, mapped to index 0, 1 and 2 of medals, multLabels and bigMedals.
	/// Any other value leaves the colour white and keeps the medal, label and texture chosen
	/// before.
	/// </summary>
	private void SetColor(int mult)
	{
		Color color = Color.white;
		switch (mult)
		{
		case 1:
			color = x1Color;
			currentMedal = medals[0];
			currentMultLabel = multLabels[0];
			circleBackground.mainTexture = bigMedals[0];
			break;
		case 2:
			color = x2Color;
			currentMedal = medals[1];
			currentMultLabel = multLabels[1];
			circleBackground.mainTexture = bigMedals[1];
			break;
		case 4:
			color = x4Color;
			currentMedal = medals[2];
			currentMultLabel = multLabels[2];
			circleBackground.mainTexture = bigMedals[2];
			break;
		}
		// Inserts the colour as an RGBA hex string without a leading '#'.
		finalText = baseText.Replace("#BBCODE", ColorUtility.ToHtmlStringRGBA(color));
	}
}
