/*
 * Runs the maintenance mini-game's entry flow. It checks the play cost, asks the API for a play,
 * then tweens the menu out and the gameplay view in. OpenConfirmation resets every decor item,
 * then shows either a shortfall popup or the confirmation popup. ContinueToGame subscribes to the
 * play result and waits behind a loading indicator. When the result arrives, status 0 shows the
 * error text with only the "NO" button. Any other status closes the popup, starts the animation,
 * initializes the piston and places coins on matching multipliers. Reset puts every tween back to
 * its start and disables followEcrou.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMaintanceAnimationHandler : MonoBehaviour
{
	[SerializeField]
	private TweenPosition gameplayTweenPosition;

	[SerializeField]
	private TweenScale gameplayTweenScale;

	[SerializeField]
	private TweenAlpha gameplayHiderTweenAlpha;

	[SerializeField]
	private TweenPosition menuTweenPosition;

	[SerializeField]
	private TweenScale menuTweenScale;

	[SerializeField]
	private TweenAlpha menuTweenAlpha;

	[SerializeField]
	private FollowEcrou followEcrou;

	[SerializeField]
	private GameObject closeButton;

	[SerializeField]
	private TweenScale confirmationPopupTween;

	[SerializeField]
	private GameObject PopupConfirmationBackground;

	[SerializeField]
	private UILabel MainConfirmationLabel;

	[SerializeField]
	private UILabel ErrorConfirmationLabel;

	[SerializeField]
	private GameObject[] ConfirmationButtons;

	[SerializeField]
	private GameObject LoadingPrefab;

	private LoadingIndicator indicator;

	public TweenScale NotEnoughTCTweenScale;

	public GameObject GameUI;

	public GameObject PlayButton;

	public GameObject PlayButtonFree;

	public static APIJSON.MAINTENANCE.BobPlayResult PlayResult;

	public TweenAlpha PlayButtonTweenAlpha;

	public EcrouValue[] multipliers;

	public PistonHandler piston;

	public FollowStartingPoint followStartingPoint;

	public void StartAnimation()
	{
		closeButton.SetActive(value: false);
		StartCoroutine(Animation());
	}

	public void OpenConfirmation()
	{
		MaintenanceGameDecorItem.ResetAll();
		// Example: costToPlay 5 with travelCardBalance 3 stores 2 in
		// ResourcesUpdater.MissingTCToBuy and plays the shortfall popup instead of the
		// confirmation.
		if (EnableGameMaintenance.BobRules.rulesOfTheGame.costToPlay > EnableGameMaintenance.BobRules.rulesOfTheGame.travelCardBalance)
		{
			ResourcesUpdater.MissingTCToBuy = EnableGameMaintenance.BobRules.rulesOfTheGame.costToPlay - EnableGameMaintenance.BobRules.rulesOfTheGame.travelCardBalance;
			NotEnoughTCTweenScale.PlayForward();
		}
		else
		{
			confirmationPopupTween.PlayForward();
		}
	}

	public void ContinueToGame()
	{
		PlayButton.SetActive(value: false);
		PlayButtonFree.SetActive(value: false);
		// Removing the handler before adding it keeps at most one subscription from this handler,
		// even if ContinueToGame runs several times.
		AM.API.Maintenance.OnBobPlayLoaded -= Maintenance_OnBobPlayLoaded;
		AM.API.Maintenance.OnBobPlayLoaded += Maintenance_OnBobPlayLoaded;
		AM.API.Maintenance.PlayBob(false);
		LoadingHandler.Instance.gameNotificationHandler.DisableFreeBob();
		// The confirmation buttons stay hidden while the request is pending, and
		// Maintenance_OnBobPlayLoaded shows them again.
		indicator = AMTools.SpawnLoadingPrefab(LoadingPrefab, PopupConfirmationBackground, 1f, 11000, 8);
		GameUI.SetActive(value: true);
		for (int i = 0; i < ConfirmationButtons.Length; i++)
		{
			ConfirmationButtons[i].SetActive(value: false);
		}
	}

	private void Maintenance_OnBobPlayLoaded(APIJSON.MAINTENANCE.BobPlayResult bobPlayResult)
	{
		// Held in a static field so the last play result can be read without a reference to this
		// handler.
		PlayResult = bobPlayResult;
		if (indicator != null)
		{
			// The indicator's parent object is the one destroyed.
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
		}
		// Status 0 is handled as a failure: the popup stays open with the error message and no
		// gameplay setup runs.
		if (bobPlayResult.status == 0)
		{
			MainConfirmationLabel.gameObject.SetActive(value: false);
			ErrorConfirmationLabel.gameObject.SetActive(value: true);
			ErrorConfirmationLabel.text = bobPlayResult.fullErrorMessage;
			for (int j = 0; j < ConfirmationButtons.Length; j++)
			{
				// The name is upper-cased before comparing, so "No" or "no" also matches.
				if (ConfirmationButtons[j].name.ToUpper() == "NO")
				{
					ConfirmationButtons[j].SetActive(value: true);
				}
			}
			return;
		}
		ErrorConfirmationLabel.gameObject.SetActive(value: false);
		MainConfirmationLabel.gameObject.SetActive(value: true);
		// On success every confirmation button is shown again, so the popup is in its normal state
		// the next time it opens.
		for (int i = 0; i < ConfirmationButtons.Length; i++)
		{
			ConfirmationButtons[i].SetActive(value: true);
		}
		confirmationPopupTween.PlayReverse();
		StartAnimation();
		piston.Init();
		for (int num = 0; num < bobPlayResult.resume.gameConfig.amcoins.Length; num++)
		{
			APIJSON.MAINTENANCE.AmCoinConfig amcoin = bobPlayResult.resume.gameConfig.amcoins[num];
			// Several multipliers can share the "x2" name, so one of them is picked at random for
			// each such coin.
			if (amcoin.positionOn == "x2")
			{
				EcrouValue[] array = (from arg in multipliers
					where arg.valueName == amcoin.positionOn
					select arg).ToArray();
				array[Random.Range(0, array.Length)].AddAmCoin();
				continue;
			}
			// Any other position goes to the first multiplier with that name, and a coin whose
			// position matches no multiplier is skipped.
			EcrouValue ecrouValue = (from arg in multipliers
				where arg.valueName == amcoin.positionOn
				select arg).FirstOrDefault();
			if (ecrouValue != null)
			{
				ecrouValue.AddAmCoin();
			}
		}
	}

	private IEnumerator Animation()
	{
		gameplayTweenScale.PlayForward();
		gameplayTweenPosition.PlayForward();
		gameplayHiderTweenAlpha.PlayForward();
		menuTweenPosition.PlayForward();
		menuTweenScale.PlayForward();
		menuTweenAlpha.PlayForward();
		// The play button check runs one frame after the tweens start, and the button fades in
		// only while followStartingPoint.gameStart is false.
		yield return null;
		if (!followStartingPoint.gameStart)
		{
			PlayButtonTweenAlpha.gameObject.SetActive(value: true);
			PlayButtonTweenAlpha.PlayForward();
		}
		// followEcrou is enabled only after a wait equal to the gameplay scale tween's duration.
		yield return new WaitForSeconds(gameplayTweenScale.duration);
		followEcrou.enabled = true;
	}

	public void HidePlayButton()
	{
		PlayButtonTweenAlpha.gameObject.SetActive(value: false);
	}

	public void Reset()
	{
		// Reverses Animation: it disables followEcrou first, then rewinds the six tweens that
		// Animation plays forward.
		followEcrou.enabled = false;
		gameplayTweenScale.ResetToBeginning();
		gameplayTweenPosition.ResetToBeginning();
		gameplayHiderTweenAlpha.ResetToBeginning();
		menuTweenPosition.ResetToBeginning();
		menuTweenScale.ResetToBeginning();
		menuTweenAlpha.ResetToBeginning();
	}
}
