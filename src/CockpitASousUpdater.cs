/*
 * Drives a slot-machine popup: it loads the game rules from the server, lets the player spend a
 * ticket by pressing Play or pulling the lever, and spins three reels until the server result
 * comes back. Init requests the rules, and OnCockpitASousRulesRequestFinished fills the labels,
 * the prize table and the sprite dictionary `lots`. Play then requests a result, and
 * SwitchSpriteLot, CheckResults and StopRoulette stop the reels left to right on the returned
 * symbols. When the third reel stops, a small or big jackpot routine runs, or the buttons are
 * simply re-enabled. Each server call subscribes its own finished and bad-connection handlers just
 * before the request and unsubscribes them in its callback. Tickets can also be obtained by
 * exchanging coins or by watching a rewarded video.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static AM; // AM is the API root class
using SimpleJSON;
using FMOD.Studio;

/// <summary>
/// The ticket count shown in nbOfTicketsLabel also serves as the client's working count: Play reads
/// it, decrements it and restores it from its text.
/// </summary>
public class CockpitASousUpdater : AMPopup {
	#region Inspector Variables

	[SerializeField]
	private GameObject prefabGains;
	[SerializeField]
	private GameObject infosPanel;
	[SerializeField]
	private GameObject buyTicketPanel;
	[SerializeField]
	private GameObject okBtn;
	[SerializeField]
	private GameObject mancheBtn;
	[SerializeField]
	private GameObject manchePivotBtn;
	[SerializeField]
	private GameObject gamePanel;

	#endregion
	#region Member Variables

	private bool loading;

	private bool moveManche;
	/// <summary>
	/// Lowest vertical offset of the lever below its rest position; it is negative and doubled in
	/// Start on HD, giving -680.
	/// </summary>
	private float maxMancheDown = -340f;

	private bool showResults;
	/// <summary>
	/// One flag per reel, set once that reel has stopped on its result; SwitchSpriteLot ignores
	/// tween callbacks for reels whose flag is set.
	/// </summary>
	private bool[] overRoulette;

	private bool isPlaying;
	private bool isAllowToPlay;

	private int costToPlay;
	private int nbAmCoinsToUseToWinTickets;
	private int nbTicketsToWinWithAmCoins;
	private int nbTicketsToWinWithAds;
	private int maxGameByDay;
	private WinningsData[] winnings;
	/// <summary>
	/// Keys 1 to 7 name the sharp symbol sprites and keys 8 to 14 their blurred counterparts, so
	/// adding numberOfDifferentLots to a key gives the blurred sprite of the same symbol.
	/// </summary>
	private Dictionary<int, string> lots;
	/// <summary>
	/// Two sprite strips per reel, [reel, strip], which take turns scrolling so that one is always
	/// visible.
	/// </summary>
	private TweenPosition[,] roulette;
	/// <summary>
	/// Time since the last reel stopped, or since the result arrived; it grows in Update only while
	/// allowTimerStopRoulette is set.
	/// </summary>
	private float timerBetweenStopRoulette;
	/// <summary>
	/// A reel may only land on its result once timerBetweenStopRoulette reaches this value. Because
	/// the timer resets at each stop, the reels stop at least one second apart.
	/// </summary>
	private float timeBetweenStopRoulette = 1f;
	private bool allowTimerStopRoulette;
	private EventDelegate yesDelegate;
	/// <summary>
	/// 0 for no gain, 1 for a gain that is not a jackpot, 2 for a jackpot; it selects what
	/// StopRoulette does after the last reel.
	/// </summary>
	private int importanceJackpot;
	private GameObject particleGain;
	private string eventMessage = string.Empty;
	private int numberOfDifferentLots = 7;
	private string gainMessage = string.Empty;
	/// <summary>
	/// Set to the placement tag before an ad is shown and cleared after the reward is requested, so
	/// a single completed video grants tickets once.
	/// </summary>
	private string hackTag;
	/// <summary>
	/// Sharp-symbol keys into `lots` returned by the server, one per reel.
	/// </summary>
	private int[] resultsID;

	#endregion
	#region Prefab References x NGUI

	[SerializeField]
	private GameObject jackpotPanel;
	[SerializeField]
	private GameObject petitJackpotObj;
	[SerializeField]
	private GameObject grosJackpotObj;
	[SerializeField]
	private GameObject maskBackgroundObj;
	[SerializeField]
	private GameObject ticketPubButton;
	[SerializeField]
	private GameObject ticketCoinButton;

	[SerializeField]
	private UILabel eventText;

	private DateTime endEventDate;

	#endregion
	#region NoAdsPopup

	[SerializeField]
	private GameObject noTicketPopup;
	[SerializeField]
	private GameObject okBtnNoTicket;
	[SerializeField]
	private GameObject adBtnNoTicket;
	[SerializeField]
	private UILabel labelTicketToWinWithAdInPopup;

	#endregion

	[SerializeField]
	private UIWidget petitJackpotLowerWidget;
	[SerializeField]
	private UIWidget grosJackpotLowerWidget;

	#region Details lots

	[SerializeField]
	private GameObject detailsGainsPanel;
	[SerializeField]
	private GameObject buttonDetailsLots;
	[SerializeField]
	private UIGrid gainsGrid;
	[SerializeField]
	private Transform[] lotsEmplacement;

	#endregion

	#region Panel

	[SerializeField]
	private Transform buttonVideo;

	[SerializeField]
	private UILabel nbOfTicketsLabel;
	[SerializeField]
	private UILabel nbTicketsToWinWithVideoLabel;
	[SerializeField]
	private UILabel nbTicketsToWinWithAmCoinsLabel;
	[SerializeField]
	private UILabel nbAmCoinsToUseToWinTicketsLabel;
	[SerializeField]
	private UILabel costToPlayLabel;

	#endregion

	private float baseYManche;
	private float baseYPivotManche;
	/// <summary>
	/// Ticket count returned with the play result; the jackpot routines copy it into the label once
	/// the reels stop.
	/// </summary>
	private string saveTicketValue;

	#region Yielded Functions

	/// <summary>
	/// These coroutine handles are kept so that Close can stop a jackpot animation that is still
	/// running.
	/// </summary>
	private IEnumerator ShowPetitJackpotRoutine;
	private IEnumerator ShowGrosJackpotRoutine;

	#endregion

	#region Override

	private void Start ()
	{
		// The lever travel is doubled on HD, matching the doubled drag speed in Update.
		if (AMTools.isHD)
			maxMancheDown *= 2f;

		// Relabels the ticket buttons when the language changes; OnDestroy removes this
		// subscription.
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}

	public override void SetParameters ()
	{
		base.SetParameters ();

		_loadingContainer = gameObject;

		// Resets the per-session play state and wires every button to its handler.
		isPlaying = false;
		resultsID = new int[3];
		eventMessage = string.Empty;

		EventDelegate.Add(ticketPubButton.GetComponent<UIEventTrigger>().onClick,LaunchVideo);
		EventDelegate.Add(adBtnNoTicket.GetComponent<UIEventTrigger>().onClick,LaunchVideoFromPopup);
		EventDelegate.Add(ticketCoinButton.GetComponent<UIEventTrigger>().onClick,Exchange);

		EventDelegate.Add (gameObject.transform.Find ("Game/PlayButton").GetComponent<UIEventTrigger> ().onClick, Play);
		EventDelegate.Add (okBtn.transform.GetComponent<UIEventTrigger> ().onClick, CloseInfosPanel);
		EventDelegate.Add (okBtnNoTicket.transform.GetComponent<UIEventTrigger> ().onClick, CloseNoTicketPanel);
		EventDelegate.Add (buyTicketPanel.transform.Find ("Retour").GetComponent<UIEventTrigger>().onClick, CloseBuyTicketPanel);
		EventDelegate.Add (mancheBtn.transform.GetComponent<UIEventTrigger> ().onPress, EnableMoveManche);
		EventDelegate.Add (mancheBtn.transform.GetComponent<UIEventTrigger> ().onRelease, DisableMoveManche);

		EventDelegate.Add(buttonDetailsLots.GetComponent<UIEventTrigger>().onClick, OpenDetailsLots);
		EventDelegate.Add(detailsGainsPanel.transform.Find("OK").GetComponent<UIEventTrigger>().onClick, CloseDetailsLots);

		// Stores the rest pose of the lever and its pivot as the targets of their tweens, so
		// DisableMoveManche can animate them back to this pose from wherever they were released.
		baseYPivotManche = manchePivotBtn.transform.localScale.y;
		mancheBtn.GetComponent<TweenPosition>().to = mancheBtn.transform.localPosition;
		baseYManche = mancheBtn.transform.localPosition.y;
		manchePivotBtn.GetComponent<TweenScale>().to = manchePivotBtn.transform.localScale;
		roulette = new TweenPosition[3,2];

		CheckAdAvailable();

		for(int i = 0; i < 3; i++) {
			// The loop variable is copied so that each closure below captures its own reel index
			// rather than the shared counter.
			int indice = i;

			Transform roulette1 = gameObject.transform.Find("Game/Vitre " + (indice + 1) + "/Panel/1");
			Transform roulette2 = gameObject.transform.Find("Game/Vitre " + (indice + 1) + "/Panel/2");

			roulette[indice,0] = roulette1.GetComponent<TweenPosition>();
			roulette[indice,1] = roulette2.GetComponent<TweenPosition>();

			if(AMTools.isHD)
			{
				// On HD the reel viewport and the strip anchor offsets are doubled to match the
				// larger layout.
				roulette1.parent.GetComponent<UIPanel>().SetRect(0,0,roulette1.parent.GetComponent<UIPanel>().GetViewSize().x*2,roulette1.parent.GetComponent<UIPanel>().GetViewSize().y*2);
				roulette1.GetComponent<UIAnchor>().pixelOffset.y = roulette1.GetComponent<UIAnchor>().pixelOffset.y*2;
				roulette2.GetComponent<UIAnchor>().pixelOffset.y = roulette2.GetComponent<UIAnchor>().pixelOffset.y*2;
			}

			// Each strip reports back when its scroll finishes, and SwitchSpriteLot then chains
			// the other strip, which keeps the reel spinning.
			EventDelegate.Add(roulette[indice,0].onFinished, () => { SwitchSpriteLot(roulette[indice,0].gameObject, indice, 0); });
			EventDelegate.Add(roulette[indice,1].onFinished, () => { SwitchSpriteLot(roulette[indice,1].gameObject, indice, 1); });
		}

		EventDelegate.Add (gameObject.transform.Find ("Close").GetComponent<UIEventTrigger> ().onClick, AMPopupManager.ClosePopup);

		// Names the objects Update dereferences; the map is handed to AMTools.CallBackFunction
		// together with the Update body.
		suspects = new Dictionary <string, object> ();
		suspects.Add ("eventText", eventText);
		suspects.Add ("mancheBtn", mancheBtn);
		suspects.Add ("manchePivotBtn", manchePivotBtn);
	}

	#region Suspects
	Dictionary <string, object> suspects;
	#endregion

	/// <summary>
	/// The video button and the no-ticket popup's video button are enabled together or disabled
	/// together, depending on whether a rewarded ad is ready.
	/// </summary>
	void CheckAdAvailable()
	{
		print("Ads Availabled:" + Heyzap.HZIncentivizedAd.IsAvailable());
		if(Heyzap.HZIncentivizedAd.IsAvailable())
		{
			Color color = buttonVideo.GetComponent<UISprite>().color;
			color.a = 1;

			buttonVideo.GetComponent<Collider>().enabled = true;
			adBtnNoTicket.GetComponent<Collider>().enabled = true;

			buttonVideo.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal,false);
			adBtnNoTicket.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal,false);
		}
		else
		{
			Color color = buttonVideo.GetComponent<UISprite>().color;
			color.a = 0.5f;

			buttonVideo.GetComponent<Collider>().enabled = false;
			adBtnNoTicket.GetComponent<Collider>().enabled = false;

			buttonVideo.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled,false);
			adBtnNoTicket.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled,false);
		}
	}

	private void Update() {
		// Each frame this refreshes the event countdown, makes the lever follow a vertical drag,
		// and advances the reel-stop timer.
		AMTools.CallBackFunction<NullReferenceException> ("CockpitASousUpdater.Update", gameObject, suspects, delegate() {
			if (eventMessage != string.Empty) {
				// Once UpdateDateEvent reports that the countdown has run out, the message is
				// cleared and its panel hidden, so this branch stops running.
				if (!UpdateDateEvent ()) {
					eventMessage = string.Empty;
					eventText.parent.gameObject.SetActive (false);
				}
			}
	
			if (moveManche) {
				// The lever follows the vertical mouse axis, at 20 units per axis unit on HD and
				// 10 otherwise.
				if (AMTools.isHD)
					mancheBtn.transform.localPosition += new Vector3 (0, Input.GetAxis ("Mouse Y") * 20, 0);
				else
					mancheBtn.transform.localPosition += new Vector3 (0, Input.GetAxis ("Mouse Y") * 10, 0);

				// Clamps the lever between its rest height (top) and rest height plus
				// maxMancheDown (bottom).
				if (mancheBtn.transform.localPosition.y > baseYManche) {
					mancheBtn.transform.localPosition = new Vector3 (mancheBtn.transform.localPosition.x, baseYManche, mancheBtn.transform.localPosition.z);
				} else if (mancheBtn.transform.localPosition.y < (baseYManche + maxMancheDown))
					mancheBtn.transform.localPosition = new Vector3 (mancheBtn.transform.localPosition.x, (baseYManche + maxMancheDown), mancheBtn.transform.localPosition.z);

				// The pivot scale shrinks as the lever goes down. For example, 170 below rest with
				// maxMancheDown -340 gives (-170/-340)*2 = 1, so the y scale is 0; at the bottom
				// the coefficient is 2 and the scale is -1.
				float coeffMancheScale = ((mancheBtn.transform.localPosition.y - baseYManche) / maxMancheDown) * 2;
				manchePivotBtn.transform.localScale = new Vector3 (manchePivotBtn.transform.localScale.x, 1 - coeffMancheScale, manchePivotBtn.transform.localScale.z);

				if (manchePivotBtn.transform.localScale.y > 1) {
					manchePivotBtn.transform.localScale = new Vector3 (mancheBtn.transform.localScale.x, 1, mancheBtn.transform.localScale.z);
				} else if (manchePivotBtn.transform.localScale.y < -1) {
					manchePivotBtn.transform.localScale = new Vector3 (mancheBtn.transform.localScale.x, -1, mancheBtn.transform.localScale.z);
				}
			}

			// Only counts once a result has arrived, because OnCockpitASousResultRequestFinished
			// sets the flag and zeroes the timer.
			if (allowTimerStopRoulette) {
				timerBetweenStopRoulette += Time.deltaTime;
			}
	
		});
	}

	private bool UpdateDateEvent()
	{
		// Writes the remaining time after the event label and returns true, or returns false once
		// the seconds part of the remaining span is negative.
		TimeSpan t = endEventDate - System.DateTime.Now;

		if(t.Seconds >= 0)
		{
			eventText.text = eventMessage + " :";
			// For example, 2 days 3 hours 4 minutes 5 seconds left renders as "label : 2D 3H 4M
			// 5S", with the day suffix localized; under one day the day part is omitted.
			eventText.text = eventText.text + " " + ((int)t.TotalDays>0?((int)t.TotalDays)+I2.Loc.ScriptLocalization.Get("WeekDays/D")+" ":string.Empty) + t.Hours + "H " + t.Minutes + "M " + t.Seconds + "S";
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Opens the popup: it shows a loading indicator, switches the music and records that the popup
	/// was shown. It then requests the rules; the game panel becomes active only when they arrive.
	/// </summary>
	public override void Init ()
	{
		base.Init ();

		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab (PrefabLoading, gameObject, 1f, 11000);
		}

		AudioManager.Instance.SetLobbyMusicMode (true);
		PlayerPrefs.SetString ("MDJCASDisplayed", "true");

		BugHandler.SetCurrentPosition ("Cockpit A Sous");

		loading = true;

		// The handler is subscribed before the request is sent, so the response cannot arrive
		// before anything is listening.
		API.CockpitASous.OnCockpitASousRulesRequestFinished += OnCockpitASousRulesRequestFinished;

		showResults = false;

		API.CockpitASous.RequestCockpitASousRules ();

		API.User.OnBadConnection += HandleOnBadConnection;
	}

	private void Play()
	{
		// When the daily limit is reached, the info panel replaces the play, with #NBGAME filled
		// from maxGameByDay.
		if(!isAllowToPlay)
		{
			string message = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/InfosPanel/Action").Replace("#NBGAME",maxGameByDay.ToString());
			OpenInfosPanel(message);
			return;
		}

		// The ticket count is taken from the label text, so the label must hold an integer here.
		if(System.Convert.ToInt32(nbOfTicketsLabel.text) <= 0)
		{
			OpenNoTicketPanel();
			return;
		}

		// Guards against a second spin while the reels are still running.
		if (isPlaying)
			return;

		// The ticket buttons stay disabled until the spin ends, in StopRoulette or in a jackpot
		// routine, or until the request fails.
		ticketPubButton.GetComponent<BoxCollider>().enabled = false;
		ticketCoinButton.GetComponent<BoxCollider>().enabled = false;

		overRoulette = new bool[3] {false, false, false};
		for (int i = 0; i < 3; i++) {
			int indice = i;

			// The strip whose anchor is enabled is the one parked in view, so the other strip
			// starts scrolling.
			if(roulette[indice,0].GetComponent<UIAnchor>().enabled)
				roulette[indice,1].PlayForward();
			else
				roulette[indice,0].PlayForward();

			// Swaps both strips to the blurred version of their current symbol: the sharp key is
			// found by sprite name and offset by 7, so key 3 becomes 10.
			roulette[indice,0].GetComponent<UISprite>().spriteName = lots [lots.FirstOrDefault (
				x => x.Value == roulette [indice, 0].GetComponent<UISprite> ().spriteName).Key + numberOfDifferentLots];
			
			roulette[indice,1].GetComponent<UISprite>().spriteName = lots [lots.FirstOrDefault (
				x => x.Value == roulette [indice, 1].GetComponent<UISprite> ().spriteName).Key + numberOfDifferentLots];
		}

		AudioManager.Instance.PlaySound ("event:/Specials/slot_machine");

		buttonDetailsLots.GetComponent<BoxCollider>().enabled = false;

		isPlaying = true;
		showResults = false;
		loading = true;

		// The ticket is deducted locally before the server answers, and
		// OnCockpitASousResultRequestFinished adds it back on error.
		int tickets = System.Convert.ToInt32(nbOfTicketsLabel.text);
		tickets = tickets -1;
		nbOfTicketsLabel.text = tickets.ToString();

		API.CockpitASous.OnCockpitASousResultRequestFinished += OnCockpitASousResultRequestFinished;

		API.CockpitASous.RequestCockpitASousResult ();

		API.User.OnBadConnection += HandleOnBadConnectionOnPlay;
	}

	/// <summary>
	/// Asks for confirmation of a coin-for-ticket exchange. Without enough coins, the panel's other
	/// button leads to the shop instead; yesDelegate is attached to whichever button
	/// OpenBuyTicketPanel shows.
	/// </summary>
	private void Exchange()
	{
		string message;
		if(ResourcesUpdater.amCoins < nbAmCoinsToUseToWinTickets)
		{
			yesDelegate = new EventDelegate(TransferToShop);
			message = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/BuyTicketPanel/Action1");
			OpenBuyTicketPanel(message,I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/BuyTicketPanel/Button/Label1"));
		}
		else
		{
			yesDelegate = new EventDelegate(ProceedExchange);
			message = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/BuyTicketPanel/Action2").Replace("#NBTICKETS",nbTicketsToWinWithAmCoins.ToString());
			message = message.Replace("#NBAMCOINS",nbAmCoinsToUseToWinTickets.ToString());
			// The literal "OUI" is what OpenBuyTicketPanel checks to choose the Oui button over
			// the Obtenir button.
			OpenBuyTicketPanel(message,"OUI");
		}
	}

	/// <summary>
	/// Sends the exchange request; the new ticket count comes back in
	/// OnCockpitASousExchangeRequestFinished.
	/// </summary>
	private void ProceedExchange()
	{
		CloseBuyTicketPanel();

		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab (PrefabLoading, _loadingContainer, 1f, 11000);
		}

		loading = true;

		API.CockpitASous.OnCockpitASousExchangeRequestFinished += OnCockpitASousExchangeRequestFinished;

		API.CockpitASous.RequestCockpitASousExchange ();

		API.User.OnBadConnection += HandleHandleOnBadConnectionExchange;
	}

	/// <summary>
	/// Closes this popup before opening the shop on its coin category.
	/// </summary>
	private void TransferToShop()
	{
		CloseBuyTicketPanel();
        AMPopupManager.ClosePopup();
        Hashtable popParam = new Hashtable();
        popParam.Add("catName", "amcoins");
        AMPopupManager.instance.OpenPopupWithParams("Shop", popParam, false);
    }

	#region AD MANAGER

	private void LaunchVideo()
	{
		Heyzap.HZIncentivizedAd.AdDisplayListener listener = OnVideoEvent;
		Heyzap.HZIncentivizedAd.SetDisplayListener(listener);

		Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions();
		// The tag is remembered locally because the completion check in OnVideoEvent compares
		// hackTag, not the tag passed to the callback.
		hackTag = "cockpitasous";
		options.Tag = "cockpitasous";

		Heyzap.HZIncentivizedAd.ShowWithOptions(options);
	}

	private void LaunchVideoFromPopup()
	{
		Heyzap.HZIncentivizedAd.AdDisplayListener listener = OnVideoEventFromPopup;
		Heyzap.HZIncentivizedAd.SetDisplayListener(listener);

		Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions();
		hackTag = "cockpitasous";
		options.Tag = "cockpitasous";

		Heyzap.HZIncentivizedAd.ShowWithOptions(options);
	}

	void OnVideoEventFromPopup(string state, string tag)
	{
		Debug.Log("State:" + state + " and tag: " + tag);
		// Only a completed video started from this popup grants tickets, and clearing hackTag
		// stops a repeated completion event from asking again. The no-ticket popup closes whatever
		// the state.
		if(state == "incentivized_result_complete" && hackTag == "cockpitasous")
		{
			AddTicketFromAds("heyzapp");
			hackTag = string.Empty;
		}
		CloseNoTicketPanel();
	}

	void OnVideoEvent(string state, string tag)
	{
		Debug.Log("State:" + state + " and tag: " + tag);
		if(state == "incentivized_result_complete" && hackTag == "cockpitasous")
		{
			AddTicketFromAds("heyzapp");
			hackTag = string.Empty;
		}
	}

	public void AddTicketFromAds(string vendor)
	{
		// Detaches the ad listener before the server validates the reward.
		Heyzap.HZIncentivizedAd.SetDisplayListener(null);

		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab (PrefabLoading, _loadingContainer, 1f, 11000);
		}

		loading = true;

		API.CockpitASous.OnCockpitASousValidateAdsRequestFinished += OnCockpitASousValidateAdsRequestFinished;

		API.CockpitASous.RequestCockpitASousValidateAds ();

		API.User.OnBadConnection += HandleHandleOnBadConnectionValidateAds;
	}

	#endregion

	private void EnableMoveManche()
	{
		moveManche = true;
	}

	/// <summary>
	/// Releasing the lever plays a round when it was pulled at least halfway. For example, 170
	/// below rest of a -340 travel gives (-170/-340)*100 = 50, which triggers Play.
	/// </summary>
	private void DisableMoveManche()
	{
		moveManche = false;

		float coeffMancheScale = ((mancheBtn.transform.localPosition.y - baseYManche) / maxMancheDown) * 100;
		if(coeffMancheScale >= 50)
			Play ();

		// The lever and its pivot then animate back from their current pose to the rest pose
		// stored in SetParameters.
		mancheBtn.GetComponent<TweenPosition>().from = mancheBtn.transform.localPosition;
		mancheBtn.GetComponent<TweenPosition>().ResetToBeginning();
		mancheBtn.GetComponent<TweenPosition>().PlayForward();

		manchePivotBtn.GetComponent<TweenScale>().from = manchePivotBtn.transform.localScale;
		manchePivotBtn.GetComponent<TweenScale>().ResetToBeginning();
		manchePivotBtn.GetComponent<TweenScale>().PlayForward();
	}

	/// <summary>
	/// Called whenever a strip finishes scrolling. It parks that strip, moves it one symbol height
	/// from the other strip, starts the other strip, and gives the parked strip a new blurred
	/// symbol, forcing the result symbol once the stop delay has passed.
	/// </summary>
	private void SwitchSpriteLot(GameObject obj, int rouletteIndex, int objIndex)
	{
		// A stopped reel, or every reel after a failed request, ignores late tween callbacks,
		// which ends the cycling.
		if (overRoulette[rouletteIndex])
			return;

		// Rewinds this strip's scrolling tween, tween group 0; group 1 is used only for the final
		// stop in StopRoulette.
		obj.GetComponents<TweenPosition>().FirstOrDefault(x => x.tweenGroup == 0).ResetToBeginning();
		obj.GetComponent<UIAnchor>().enabled = true;

		// The offset is doubled on HD like the rest of the reel layout.
		float coeffMove = -148f;

		if (AMTools.isHD)
			coeffMove = coeffMove * 2;

		// objIndex is switched to the strip that has just started, so CheckResults tests the strip
		// now scrolling into view.
		if (objIndex == 0) {
			roulette [rouletteIndex, 1].GetComponent<UIAnchor>().enabled = false;
			obj.transform.position = new Vector3 (obj.transform.position.x, roulette [rouletteIndex, 1].transform.position.y + coeffMove, obj.transform.position.z);
			roulette [rouletteIndex, 1].PlayForward ();
			objIndex = 1;
		} else if (objIndex == 1) {
			roulette [rouletteIndex, 0].GetComponent<UIAnchor>().enabled = false;
			obj.transform.position = new Vector3 (obj.transform.position.x, roulette [rouletteIndex, 0].transform.position.y + coeffMove, obj.transform.position.z);
			roulette [rouletteIndex, 0].PlayForward ();
			objIndex = 0;
		}

		// Random.Range on integers excludes its upper bound, so this picks a key from 8 to 14,
		// always a blurred sprite.
		obj.GetComponent<UISprite> ().spriteName = lots [UnityEngine.Random.Range (numberOfDifferentLots+1, numberOfDifferentLots*2+1)];

		// After the stop delay, the incoming symbol is forced to the blurred version of this
		// reel's result, so a matching strip always comes up for CheckResults.
		if (timerBetweenStopRoulette >= timeBetweenStopRoulette && obj.GetComponent<UISprite>().spriteName != lots[resultsID[rouletteIndex]+numberOfDifferentLots])
			obj.GetComponent<UISprite>().spriteName = lots[resultsID[rouletteIndex]+numberOfDifferentLots];

		if(showResults)
			CheckResults(rouletteIndex,objIndex);
	}

	/// <summary>
	/// Stops the reels strictly in order: reel 1 waits for reel 0 and reel 2 for both, and none
	/// stops before the delay or before its result symbol is on the strip.
	/// </summary>
	private void CheckResults(int rouletteIndex, int objIndex)
	{
		if (timerBetweenStopRoulette >= timeBetweenStopRoulette) {
			if (rouletteIndex == 0) {
				if (roulette [rouletteIndex,objIndex].GetComponent<UISprite> ().spriteName == lots[resultsID[0]+numberOfDifferentLots])
					StartCoroutine (StopRoulette (rouletteIndex, objIndex, resultsID [0]));
			} else if (rouletteIndex == 1 && overRoulette [0]) {
				if (roulette [rouletteIndex,objIndex].GetComponent<UISprite> ().spriteName == lots[resultsID[1]+numberOfDifferentLots])
					StartCoroutine (StopRoulette (rouletteIndex, objIndex, resultsID [1]));
			} else if (rouletteIndex == 2 && overRoulette [0] && overRoulette [1] && roulette [rouletteIndex,objIndex].GetComponent<UISprite> ().spriteName == lots[resultsID[2]+numberOfDifferentLots]) {
				StartCoroutine (StopRoulette (rouletteIndex, objIndex, resultsID [2]));
			}
		}
	}

	private IEnumerator StopRoulette(int indexList, int indexObj, int indexID)
	{
		// Waits until the strip is back at the start of its scroll, so the final tween begins from
		// an aligned position.
		while (!Mathf.Approximately (roulette [indexList, indexObj].transform.localPosition.y, roulette [indexList, indexObj].from.y)) {
			yield return null;
		}

		#region Suspects
		Dictionary <string, object> suspects = new Dictionary <string, object> ();
		suspects.Add ("roulette", roulette);
		suspects.Add ("roulette [indexList, indexObj]", roulette [indexList, indexObj]);
		suspects.Add ("indexList", indexList);
		suspects.Add ("indexObj", indexObj);
		suspects.Add ("overRoulette", overRoulette);
		suspects.Add ("lots", lots);
		suspects.Add ("ShowPetitJackpotRoutine", ShowPetitJackpotRoutine);
		suspects.Add ("ShowGrosJackpotRoutine", ShowGrosJackpotRoutine);
		#endregion

		AMTools.CallBackFunction<NullReferenceException> ("CockpitASousUpdater.StopRoulette", gameObject, suspects, delegate() {

			// Plays the settling tween, group 1, from where the strip is now. Resetting the timer
			// makes the next reel wait another full delay.
			roulette[indexList, indexObj].GetComponents<TweenPosition>().FirstOrDefault(x => x.tweenGroup == 1).from = roulette [indexList, indexObj].transform.localPosition;
			roulette[indexList, indexObj].GetComponents<TweenPosition>().FirstOrDefault(x => x.tweenGroup == 1).ResetToBeginning();
			roulette[indexList, indexObj].GetComponents<TweenPosition>().FirstOrDefault(x => x.tweenGroup == 1).PlayForward();
			timerBetweenStopRoulette = 0;
			overRoulette [indexList] = true;
			Debug.Log ("Stop Roulette");

			AudioManager.Instance.SetSoundParam ("event:/Specials/slot_machine", "slot", 1f);

			// The landed strip shows the sharp result symbol, and the other strip drops back from
			// blurred to sharp by subtracting 7 from its key.
			roulette [indexList, indexObj].GetComponent<UISprite> ().spriteName = lots [indexID];
			if (indexObj == 0) {
				roulette [indexList, 1].GetComponent<UISprite> ().spriteName = lots [lots.FirstOrDefault (x => x.Value == roulette [indexList, 1].GetComponent<UISprite> ().spriteName).Key - numberOfDifferentLots];
			} else
				roulette [indexList, 0].GetComponent<UISprite> ().spriteName = lots [lots.FirstOrDefault (x => x.Value == roulette [indexList, 0].GetComponent<UISprite> ().spriteName).Key - numberOfDifferentLots];

			// After the last reel the timer stops; with no gain the round ends here, otherwise a
			// jackpot routine takes over and re-enables the buttons when it finishes.
			if (indexList == 2) {
				allowTimerStopRoulette = false;

				if(importanceJackpot == 0)
				{
					isPlaying = false;
					AudioManager.Instance.StopSound ("event:/Specials/slot_machine", STOP_MODE.ALLOWFADEOUT);
					buttonDetailsLots.GetComponent<BoxCollider>().enabled = true;
					ticketPubButton.GetComponent<BoxCollider>().enabled = true;
					ticketCoinButton.GetComponent<BoxCollider>().enabled = true;
				}
				else if(importanceJackpot == 1)
				{
					ShowPetitJackpotRoutine = ShowPetitJackpot (1f);
					StartCoroutine(ShowPetitJackpotRoutine);
				}
				else if(importanceJackpot == 2)
				{
					ShowGrosJackpotRoutine = ShowGrosJackpot (1f);
					StartCoroutine(ShowGrosJackpotRoutine);
				}
			}

		});

		yield return null;

		// Sets the slot parameter back to 0 one frame after it was raised to 1 for the stop.
		AudioManager.Instance.SetSoundParam ("event:/Specials/slot_machine", "slot", 0f);
	}

	private IEnumerator ShowWinningPanel(float timeToWait)
	{
		yield return new WaitForSeconds (timeToWait);
		OpenInfosPanel (gainMessage);
		yield return null;
	}
	
	/// <summary>
	/// Small-win sequence: it shows the banner with gainMessage, plays the particles 100 units up
	/// (200 on HD), holds for 2 seconds, hides everything, refreshes resources and unlocks the
	/// buttons.
	/// </summary>
	private IEnumerator ShowPetitJackpot(float timeToWait)
	{
		string param = string.Empty;
		param = "win";
		if(particleGain!=null)
			particleGain.GetComponent<RenderQueueModifier>().widget = petitJackpotLowerWidget;

		nbOfTicketsLabel.text = saveTicketValue;
		jackpotPanel.GetComponent<UIPanel>().alpha = 1f;
		yield return new WaitForSeconds (timeToWait);
		jackpotPanel.SetActive (true);
		petitJackpotObj.SetActive (true);
		petitJackpotObj.GetComponent<TweenPosition>().Play();
		petitJackpotObj.transform.Find("Label").GetComponent<UILabel>().text = gainMessage;

		AudioManager.Instance.SetSoundParam ("event:/Specials/slot_machine", param, 1f);

		yield return new WaitForSeconds(petitJackpotObj.GetComponent<TweenPosition>().duration);

		if(particleGain!=null)
		{	
			particleGain.transform.localPosition = new Vector3(0f, AMTools.isHD? 200:100,0);
			particleGain.SetActive(true);
			particleGain.GetComponent<ParticleSystem>().Play();
		}

		yield return new WaitForSeconds(2f);
		petitJackpotObj.GetComponent<TweenPosition>().PlayReverse();
		yield return new WaitForSeconds(petitJackpotObj.GetComponent<TweenPosition>().duration);
		jackpotPanel.SetActive (false);
		petitJackpotObj.SetActive (false);
		isPlaying = false;

		API.Finance.RequestResources ();

		yield return null;


		ShowPetitJackpotRoutine = null;

		buttonDetailsLots.GetComponent<BoxCollider>().enabled = true;
		ticketPubButton.GetComponent<BoxCollider>().enabled = true;
		ticketCoinButton.GetComponent<BoxCollider>().enabled = true;

		AudioManager.Instance.SetSoundParam ("event:/Specials/slot_machine", "slot", 0f);
		AudioManager.Instance.StopSound ("event:/Specials/slot_machine", STOP_MODE.ALLOWFADEOUT);
	}

	/// <summary>
	/// Big-win sequence: the panel fades in, then the banner, the congratulation text, the win text
	/// and the stripe animate one after another, each waiting for the previous tween's duration.
	/// After 3 seconds everything fades out and every tween is rewound.
	/// </summary>
	private IEnumerator ShowGrosJackpot(float timeToWait)
	{
		if(particleGain!=null)
			particleGain.GetComponent<RenderQueueModifier>().widget = grosJackpotLowerWidget;

		nbOfTicketsLabel.text = saveTicketValue;
		yield return new WaitForSeconds (timeToWait);

		jackpotPanel.SetActive (true);
		maskBackgroundObj.SetActive (true);
		jackpotPanel.GetComponent<TweenAlpha>().PlayForward();
		grosJackpotObj.transform.Find ("GrosJackpotSpr/Gain").GetComponent<UILabel> ().text = gainMessage;
		yield return new WaitForSeconds (jackpotPanel.GetComponent<TweenAlpha>().duration);
		grosJackpotObj.SetActive (true);

		grosJackpotObj.GetComponent<TweenScale>().PlayForward();

		AudioManager.Instance.SetSoundParam ("event:/Specials/slot_machine", "bigWin", 1f);

		yield return new WaitForSeconds(grosJackpotObj.GetComponent<TweenScale>().duration);

		Transform felicitationText = grosJackpotObj.transform.Find("FelicitationText");
		felicitationText.GetComponent<TweenScale> ().PlayForward ();

		yield return new WaitForSeconds (felicitationText.GetComponent<TweenScale> ().duration + 0.1f);

		felicitationText.GetComponent<TweenPosition> ().PlayForward ();

		yield return new WaitForSeconds (felicitationText.GetComponent<TweenPosition> ().duration);

		Transform winText = grosJackpotObj.transform.Find("WinText");
		winText.GetComponent<TweenScale> ().PlayForward ();

		yield return new WaitForSeconds (felicitationText.GetComponent<TweenScale> ().duration + 0.2f);

		winText.GetComponent<TweenPosition> ().PlayForward ();

		yield return new WaitForSeconds (felicitationText.GetComponent<TweenPosition> ().duration);

		Transform banderolle = grosJackpotObj.transform.Find("GrosJackpotSpr");
		banderolle.GetComponent<TweenScale> ().PlayForward ();
		banderolle.GetComponent<TweenWidth>().PlayForward();

		yield return new WaitForSeconds (banderolle.GetComponent<TweenWidth>().duration);

		grosJackpotObj.transform.Find ("GrosJackpotSpr/Gain").gameObject.SetActive(true);
		grosJackpotObj.transform.Find ("BackgroundStripe").gameObject.SetActive(true);
		if(particleGain!=null)
		{
			particleGain.transform.localPosition = new Vector3(0f,0,0);
			particleGain.SetActive(true);
			particleGain.GetComponent<ParticleSystem>().Play();
		}

		yield return new WaitForSeconds (3f);

		jackpotPanel.GetComponent<TweenAlpha>().PlayReverse();

		if(particleGain!=null)
		{
			particleGain.GetComponent<ParticleSystem>().Stop();
			particleGain.SetActive(false);
		}

		yield return new WaitForSeconds(jackpotPanel.GetComponent<TweenAlpha>().duration);

		jackpotPanel.SetActive (false);
		maskBackgroundObj.SetActive(false);
		grosJackpotObj.SetActive (false);
		grosJackpotObj.transform.Find ("GrosJackpotSpr/Gain").gameObject.SetActive(false);
		grosJackpotObj.transform.Find ("BackgroundStripe").gameObject.SetActive(false);

		// Rewinding every tween here lets the next big win replay the whole sequence from its
		// starting pose.
		jackpotPanel.GetComponent<TweenAlpha>().ResetToBeginning();
		grosJackpotObj.GetComponent<TweenScale>().ResetToBeginning();

		felicitationText.GetComponent<TweenScale> ().ResetToBeginning ();
		felicitationText.GetComponent<TweenPosition> ().ResetToBeginning ();

		winText.GetComponent<TweenScale> ().ResetToBeginning ();
		winText.GetComponent<TweenPosition> ().ResetToBeginning ();

		banderolle.GetComponent<TweenScale> ().ResetToBeginning ();
		banderolle.GetComponent<TweenWidth>().ResetToBeginning();

		grosJackpotObj.transform.Find ("BackgroundStripe").GetComponent<TweenAlpha>().ResetToBeginning();
		grosJackpotObj.transform.Find ("BackgroundStripe").GetComponent<TweenRotation>().ResetToBeginning();
		grosJackpotObj.transform.Find ("BackgroundStripe").GetComponent<TweenAlpha>().enabled = true;

		API.Finance.RequestResources ();
		isPlaying = false;
        
		yield return null;

		ShowGrosJackpotRoutine = null;

		buttonDetailsLots.GetComponent<BoxCollider>().enabled = true;
		ticketPubButton.GetComponent<BoxCollider>().enabled = true;
		ticketCoinButton.GetComponent<BoxCollider>().enabled = true;

		AudioManager.Instance.SetSoundParam ("event:/Specials/slot_machine", "slot", 0f);
		AudioManager.Instance.StopSound ("event:/Specials/slot_machine", STOP_MODE.ALLOWFADEOUT);
	}

	#endregion

	#region Handle Error

	/// <summary>
	/// The four bad-connection handlers differ only in the request name passed to the error popup.
	/// </summary>
	private void HandleOnBadConnection ()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;

		Hashtable parameters = new Hashtable ();
		parameters.Add ("Request" , "CockpitASous");

		errorHandler.OpenError (parameters);
	}

	private void HandleOnBadConnectionOnPlay ()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;

		Hashtable parameters = new Hashtable ();
		parameters.Add ("Request" , "CockpitASousOnPlay");

		errorHandler.OpenError (parameters);
	}

	private void HandleHandleOnBadConnectionExchange()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;

		Hashtable parameters = new Hashtable ();
		parameters.Add ("Request", "CockpitASousExchange");

		errorHandler.OpenError (parameters);
	}

	private void HandleHandleOnBadConnectionValidateAds()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;

		Hashtable parameters = new Hashtable ();
		parameters.Add ("Request", "ValidateAds");

		errorHandler.OpenError (parameters);
	}

	#endregion

	#region Close Functions

	/// <summary>
	/// Ends the popup: it removes the indicator, restores the music, unsubscribes the rules and
	/// result handlers, and stops any jackpot animation still running.
	/// </summary>
	public override void Close ()
	{
		if (_indicator != null) {
			AMTools.DestroyIndicator (_indicator.transform.parent.gameObject);
		}

		AudioManager.Instance.SetLobbyMusicMode (false);

		AudioManager.Instance.StopSound ("event:/Specials/slot_machine", STOP_MODE.ALLOWFADEOUT);

		API.CockpitASous.OnCockpitASousResultRequestFinished -= OnCockpitASousResultRequestFinished;
		API.CockpitASous.OnCockpitASousRulesRequestFinished -= OnCockpitASousRulesRequestFinished;

		API.User.OnBadConnection -= HandleOnBadConnection;

		isPlaying = false;
		if (ShowPetitJackpotRoutine != null) {
			StopCoroutine (ShowPetitJackpotRoutine);
			ShowPetitJackpotRoutine = null;
		}

		if (ShowGrosJackpotRoutine != null) {
			StopCoroutine (ShowGrosJackpotRoutine);
			ShowGrosJackpotRoutine = null;
		}
	}

	#endregion
	#region API Methods

	private void OnCockpitASousResultRequestFinished (APIJSON.COCKPITASOUS.PlayResults playResults)
	{
		// A failed play refunds the deducted ticket and marks every reel as stopped, so
		// SwitchSpriteLot stops chaining and the spin ends.
		if (playResults.status == 0) { // error
			int tickets = System.Convert.ToInt32 (nbOfTicketsLabel.text);
			tickets = tickets + 1;
			nbOfTicketsLabel.text = tickets.ToString ();

			for (int i = 0; i < 3; i++)
				overRoulette [i] = true;
			isPlaying = false;
			AudioManager.Instance.StopSound ("event:/Specials/slot_machine", STOP_MODE.ALLOWFADEOUT);
			buttonDetailsLots.GetComponent<BoxCollider>().enabled = true;
			ticketPubButton.GetComponent<BoxCollider>().enabled = true;
			ticketCoinButton.GetComponent<BoxCollider>().enabled = true;
		} else {
			// On success the result is stored, and the reels stop once CheckResults sees
			// showResults and the stop delay has passed.
			saveTicketValue = playResults.result.nbOfTickets.ToString ();
			isAllowToPlay = playResults.result.isAllowToPlay;

			resultsID[0] = playResults.result.wheels[0];
			resultsID[1] = playResults.result.wheels[1];
			resultsID[2] = playResults.result.wheels[2];

			if (playResults.result.gain.gainAmount == 0)
				importanceJackpot = 0;
			else if (!playResults.result.gain.isJackpot) {
				importanceJackpot = 1;
				// The first character of the server gain label is dropped; a small win also gets a
				// localized heading and a line break.
				gainMessage = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/JackpotPanel/PetitJackpotSpr/Label") + " \n" + playResults.result.gain.gainLabel.Substring (1, playResults.result.gain.gainLabel.Length - 1);
			} else {
				importanceJackpot = 2;
				gainMessage = playResults.result.gain.gainLabel.Substring (1, playResults.result.gain.gainLabel.Length - 1);
			}

			particleGain = null;

			// "R$" is checked first because any text containing it also contains "$".
			if (gainMessage.Contains ("R$"))
				particleGain = jackpotPanel.transform.Find ("Particle System Explosion Research").gameObject;
			else if (gainMessage.Contains ("$"))
				particleGain = jackpotPanel.transform.Find ("Particle System Explosion Money").gameObject;

			if (_indicator != null) {
				AMTools.DestroyIndicator (_indicator.transform.parent.gameObject);
			}

			showResults = true;
		}

		loading = false;
		allowTimerStopRoulette = true;
		timerBetweenStopRoulette = 0;

		API.CockpitASous.OnCockpitASousResultRequestFinished -= OnCockpitASousResultRequestFinished;

		API.User.OnBadConnection -= HandleOnBadConnectionOnPlay;
	}

	private void OnCockpitASousRulesRequestFinished (JSONNode node)
	{
		gamePanel.SetActive(true);

		Debug.Log (node);

		// Every value sits under the "rules" node. The labels take the raw string values, and the
		// fields take their parsed integers.
		isAllowToPlay = node["rules"]["isAllowToPlay"].AsBool;

		nbOfTicketsLabel.text = node["rules"]["nbOfTickets"].Value;
		string labelTicketAds = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/Game/TicketPubButton/Label").Replace("#NBTICKETS",node["rules"]["nbTicketsToWinWithVideo"].Value);
		nbTicketsToWinWithVideoLabel.text = labelTicketAds;
		nbTicketsToWinWithAmCoinsLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/Game/TicketCoinButton/TicketCost")+node["rules"]["nbTicketsToWinWithAmCoins"].Value;
		nbAmCoinsToUseToWinTicketsLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/Game/TicketCoinButton/CoinCost")+node["rules"]["nbAmCoinsToUseToWinTickets"].Value;
		costToPlayLabel.text = node["rules"]["costToPlay"].Value;

		costToPlay = node["rules"]["costToPlay"].AsInt;
		nbAmCoinsToUseToWinTickets = node["rules"]["nbAmCoinsToUseToWinTickets"].AsInt;
		nbTicketsToWinWithAmCoins = node["rules"]["nbTicketsToWinWithAmCoins"].AsInt;
		nbTicketsToWinWithAds = node["rules"]["nbTicketsToWinWithVideo"].AsInt;
		print(nbTicketsToWinWithAds);
		maxGameByDay = node["rules"]["maxGameByDay"].AsInt;

		// Each prize holds three symbol keys into `lots`, a type code and an amount string.
		winnings = new WinningsData[node["rules"]["winnings"].Count];

		for (int i = 0; i < node ["rules"]["winnings"].Count; i++) {

			int[] _lots = new int[3];
			_lots [0] = node ["rules"] ["winnings"] [i] ["lots"] [0].AsInt;
			_lots [1] = node ["rules"] ["winnings"] [i] ["lots"] [1].AsInt;
			_lots [2] = node ["rules"] ["winnings"] [i] ["lots"] [2].AsInt;

			string typeLabel = node ["rules"] ["winnings"] [i] ["label"] ["type"].Value;
			string amountLabel = node ["rules"] ["winnings"] [i] ["label"] ["amount"].Value;

			winnings [i] = new WinningsData (_lots, typeLabel, amountLabel);
		}

		// A non-empty exceptionalEvent starts the countdown banner, which Update keeps refreshing
		// while eventMessage is non-empty.
		if (node ["rules"] ["exceptionalEvent"].Count > 0) {

			Debug.Log (node ["rules"] ["exceptionalEvent"].ToString());
			string date = node ["rules"] ["exceptionalEvent"] ["endDate"] ["date"].Value;
			endEventDate = AMTools.GetDateTime(date);

			eventMessage = node ["rules"] ["exceptionalEvent"] ["label"].Value;
            
			if(UpdateDateEvent())
				eventText.transform.parent.gameObject.SetActive (true);
			else
				eventText.transform.parent.gameObject.SetActive (false);
		}
		else
		{
			eventMessage = string.Empty;
			eventText.transform.parent.gameObject.SetActive (false);
		}

		// Built after the prizes but before InitLotsEmplacements, which reads it. Keys must stay
		// offset by exactly numberOfDifferentLots between each sharp sprite and its blurred
		// version.
		lots = new Dictionary <int, string> ();
		lots.Add (1, "gros_sac");
		lots.Add (2, "gros_rd");
		lots.Add (3, "petit_dollar");
		lots.Add (4, "petit_rd");
		lots.Add (5, "ticket");
		lots.Add (6, "travelcards");
		lots.Add (7, "etoile");
		lots.Add (8, "gros_sac_flou");
		lots.Add (9, "gros_rd_flou");
		lots.Add (10, "petit_dollar_flou");
		lots.Add (11, "petit_rd_flou");
		lots.Add (12, "ticket_flou");
		lots.Add (13, "travelcards_flou");
		lots.Add (14, "etoile_flou");

		InitLotsEmplacements ();

		if (_indicator != null) {
			AMTools.DestroyIndicator (_indicator.transform.parent.gameObject);
		}

		loading = false;

		API.CockpitASous.OnCockpitASousRulesRequestFinished -= OnCockpitASousRulesRequestFinished;

		API.User.OnBadConnection -= HandleOnBadConnection;
	}

	/// <summary>
	/// Fills the fixed prize slots with the first prizes in server order, then adds a row to the
	/// scrollable details grid for every prize, sorted.
	/// </summary>
	private void InitLotsEmplacements ()
	{
		bool hasEnoughLots = false;

		// The details button appears only when there are more prizes than fixed slots.
		if (winnings.Length > lotsEmplacement.Length) {
			buttonDetailsLots.SetActive (true);
			hasEnoughLots = true;
		} else {
			buttonDetailsLots.SetActive (false);
		}

		for (int i = 0; i < winnings.Length; i++) {
			if (winnings.Length > i && i < lotsEmplacement.Length) {
				string type = string.Empty;

				// Type codes d, rd, t and tr map to a unit suffix; any other code gets none.
				if (winnings [i].typeLabel == "d")
					type = " $";
				else if (winnings [i].typeLabel == "rd")
					type = " R$";
				else if (winnings [i].typeLabel == "t")
					type = " Ticket";
				else if (winnings [i].typeLabel == "tr")
					type = " Travelcards";

				int myInt = int.Parse(winnings [i].amountLabel);

				// Formats the amount with a space as the group separator, so 12500 becomes "12
				// 500"; with the "#,#" pattern an amount of 0 gives an empty string.
				System.Globalization.NumberFormatInfo format = (System.Globalization.NumberFormatInfo) System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
				format.NumberGroupSeparator = " ";
				string nbr = myInt.ToString("#,#",format);

				lotsEmplacement [i].GetComponent<UILabel> ().text = nbr + type;

				for (int j = 0; j < 3; j++) {
					lotsEmplacement [i].GetChild (j).GetComponent<UISprite> ().spriteName = lots [winnings [i].lots [j]];
					lotsEmplacement [i].GetChild (j).GetComponent<UISprite> ().alpha = 1;
					if (AMTools.isHD) {
						lotsEmplacement [i].GetChild (j).GetComponent<UISprite> ().SetDimensions (40, 40);
						// The three symbols of a slot are 30 units apart starting at -120, and
						// these positions are doubled on HD, giving -240, -180 and -120.
						lotsEmplacement [i].GetChild (j).localPosition = new Vector3 ((-120 + 30 * j) * 2, 0, lotsEmplacement [i].GetChild (j).localPosition.y);
					} else {
						lotsEmplacement [i].GetChild (j).GetComponent<UISprite> ().SetDimensions (20, 20);
						lotsEmplacement [i].GetChild (j).localPosition = new Vector3 (-120 + 30 * j, 0, lotsEmplacement [i].GetChild (j).localPosition.y);
					}
				}

			} else {
				break;
			}
		}

		// Sorts the prize list by type code, then by numeric amount, so "100" comes before "1000".
		winnings = winnings.OrderBy(w => w.typeLabel).ThenBy(w => int.Parse(w.amountLabel)).ToArray();

		for (int i = 0; i < winnings.Length; i++) {

			// Each prize becomes a new prefab row under the grid, and Reposition lays the rows out
			// afterwards.
			GameObject gains = NGUITools.AddChild(gainsGrid.gameObject, prefabGains);

			string type = string.Empty;

			if (winnings [i].typeLabel == "d")
				type = " $";
			else if (winnings [i].typeLabel == "rd")
				type = " R$";
			else if (winnings [i].typeLabel == "t")
				type = " Ticket";
			else if (winnings [i].typeLabel == "tr")
				type = " Travelcards";

			int myInt = int.Parse(winnings [i].amountLabel);

			System.Globalization.NumberFormatInfo format = (System.Globalization.NumberFormatInfo) System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
			format.NumberGroupSeparator = " ";
			string nbr = myInt.ToString("#,#",format);
			
			gains.GetComponent<UILabel> ().text = nbr + type;

			for (int j = 0; j < 3; j++) {
				gains.transform.GetChild (j).GetComponent<UISprite> ().spriteName = lots [winnings [i].lots [j]];
				gains.transform.GetChild (j).GetComponent<UISprite> ().alpha = 1;
			}

			if (winnings.Length <= i) {
				lotsEmplacement [i].GetComponent<UILabel> ().text = string.Empty;

				for (int j = 0; j < 3; j++) {
					lotsEmplacement [i].GetChild (j).GetComponent<UISprite> ().alpha = 0;
				}
			}
		}

		gainsGrid.Reposition();
	}

	private void OpenDetailsLots()
	{
		StartCoroutine(OpenDetailsLotsRoutine());
	}

	private IEnumerator OpenDetailsLotsRoutine()
	{
		detailsGainsPanel.SetActive(true);
		detailsGainsPanel.GetComponent<TweenScale>().PlayForward();
		yield return new WaitForSeconds(detailsGainsPanel.GetComponent<TweenScale>().duration);
		// Once the panel has scaled in, the scroll view springs to its starting offset, doubled on
		// HD.
		gainsGrid.transform.parent.GetComponent<SpringPanel>().target = new Vector3(0f,AMTools.isHD ? -42f:-21,0f);
		gainsGrid.transform.parent.GetComponent<SpringPanel>().enabled = true;
	}

	private void CloseDetailsLots()
	{
		StartCoroutine(CloseDetailsLotsRoutine());
	}

	private IEnumerator CloseDetailsLotsRoutine()
	{
		detailsGainsPanel.GetComponent<TweenScale>().PlayReverse();
		yield return new WaitForSeconds(detailsGainsPanel.GetComponent<TweenScale>().duration);
		detailsGainsPanel.SetActive(false);
	}

	private void OnCockpitASousExchangeRequestFinished(APIJSON.COCKPITASOUS.Exchange exchange)
	{
		// The server's ticket count replaces the local one.
		nbOfTicketsLabel.text = exchange.exchangeResult.nbOfTickets.ToString ();

		if (_indicator != null) {
			AMTools.DestroyIndicator (_indicator.transform.parent.gameObject);
		}

		loading = false;
		API.Finance.RequestResources ();

		API.CockpitASous.OnCockpitASousExchangeRequestFinished -= OnCockpitASousExchangeRequestFinished;

		API.User.OnBadConnection -= HandleHandleOnBadConnectionExchange;
	}

	private void OnCockpitASousValidateAdsRequestFinished (APIJSON.COCKPITASOUS.ValidateAds validateAds)
	{
		if (_indicator != null) {
			AMTools.DestroyIndicator (_indicator.transform.parent.gameObject);
		}

		// Reports the video reward using the ticket amount from the rules, then shows the new
		// count returned by the server.
		string message = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/InfosPanel/Action2").Replace("#NBTICKET",nbTicketsToWinWithAds.ToString());
		OpenInfosPanel(message);

		nbOfTicketsLabel.text = validateAds.data.nbOfTickets.ToString ();

		API.CockpitASous.OnCockpitASousValidateAdsRequestFinished -= OnCockpitASousValidateAdsRequestFinished;

		API.User.OnBadConnection -= HandleHandleOnBadConnectionValidateAds;
	}

	#endregion

	#region Button Actions
	
	private void OpenNoTicketPanel()
	{
		noTicketPopup.GetComponent<TweenScale>().PlayForward();
		noTicketPopup.SetActive(true);
	}
	
	private void OpenInfosPanel(string message)
	{
		#region Suspects
		// A missing info panel goes through AMTools.CallBackFunction with a body that throws
		// NullReferenceException; otherwise the panel opens with the message.
		if (infosPanel == null) {
			Dictionary <string, object> suspects = new Dictionary <string, object> ();
			suspects.Add ("infosPanel", infosPanel);
			suspects.Add ("infosPanel.GetComponent<TweenScale> ()", infosPanel.GetComponent<TweenScale> ());

			AMTools.CallBackFunction<NullReferenceException> ("CockpitASousUpdater.OpenInfosPanel", gameObject, suspects, delegate () {
				throw new NullReferenceException();
			});

		}
		#endregion
		else {
			infosPanel.GetComponent<TweenScale> ().PlayForward ();
			infosPanel.transform.FindChild ("Action").GetComponent<UILabel> ().text = message;
			infosPanel.SetActive (true);
		}
	}
	
	private void OpenBuyTicketPanel(string message, string yesBtnTxt)
	{
		buyTicketPanel.GetComponent<TweenScale>().PlayForward();
		
		buyTicketPanel.transform.FindChild("Action").GetComponent<UILabel>().text = message;
		
		// yesDelegate is attached to the Oui button for "OUI" and to the Obtenir button for any
		// other text; only that button is shown.
		if(yesBtnTxt == "OUI")
		{
			 EventDelegate.Add (buyTicketPanel.transform.FindChild ("Oui").GetComponent<UIEventTrigger>().onClick,yesDelegate);
			buyTicketPanel.transform.FindChild("Oui/Label").GetComponent<UILabel>().text = yesBtnTxt;
			buyTicketPanel.transform.FindChild("Oui").gameObject.SetActive(true);
			buyTicketPanel.transform.FindChild("Obtenir").gameObject.SetActive(false);
		}
		else
		{
			EventDelegate.Add (buyTicketPanel.transform.FindChild ("Obtenir").GetComponent<UIEventTrigger>().onClick,yesDelegate);
			buyTicketPanel.transform.FindChild("Obtenir").gameObject.SetActive(true);
			buyTicketPanel.transform.FindChild("Oui").gameObject.SetActive(false);
		}
		
		buyTicketPanel.SetActive(true);
	}
	
	public void CloseNoTicketPanel()
	{
		noTicketPopup.GetComponent<TweenScale>().PlayReverse();
		// The panel is deactivated only after the reverse scale tween has had time to finish.
		StartCoroutine(DisableNoTicketPanel(noTicketPopup.GetComponent<UITweener>().duration));
		isPlaying = false;

		// Each close also asks the ad SDK to fetch another rewarded video.
		Heyzap.HZIncentivizedAd.Fetch();
	}
	
	public void CloseInfosPanel()
	{
		infosPanel.GetComponent<TweenScale>().PlayReverse();
		StartCoroutine(DisableInfoPanel(buyTicketPanel.GetComponent<UITweener>().duration));
		isPlaying = false;

		Heyzap.HZIncentivizedAd.Fetch();
	}
	
	public void CloseBuyTicketPanel()
	{
		buyTicketPanel.GetComponent<TweenScale>().PlayReverse();
		StartCoroutine(DisableBuyTicketPanel(buyTicketPanel.GetComponent<UITweener>().duration));
		isPlaying = false;

		Heyzap.HZIncentivizedAd.Fetch();
	}
	
	private IEnumerator DisableInfoPanel (float duration)
	{
		yield return new WaitForSeconds(duration);

		infosPanel.transform.Find("Error").gameObject.SetActive(false);

		okBtn.SetActive(true);

		infosPanel.SetActive(false);
	}
	
	private IEnumerator DisableBuyTicketPanel (float duration)
	{
		yield return new WaitForSeconds(duration);

		buyTicketPanel.transform.Find("Error").gameObject.SetActive(false);

		buyTicketPanel.SetActive(false);
		// Clearing both button handlers keeps yesDelegate from piling up on a button when the
		// panel is opened again.
		buyTicketPanel.transform.FindChild("Oui").GetComponent<UIEventTrigger>().onClick.Clear();
		buyTicketPanel.transform.FindChild("Obtenir").GetComponent<UIEventTrigger>().onClick.Clear();
	}
	
	private IEnumerator DisableNoTicketPanel(float duration)
	{
		yield return new WaitForSeconds(duration);
		noTicketPopup.SetActive(false);
	}

	#endregion

	/// <summary>
	/// Rebuilds the three ticket labels from the stored rule values in the new language.
	/// </summary>
	void LocalizeEvent()
	{
		string label = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/Game/TicketPubButton/Label").Replace("#NBTICKETS",nbTicketsToWinWithAds.ToString());
		nbTicketsToWinWithVideoLabel.text = label;
		nbTicketsToWinWithAmCoinsLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/Game/TicketCoinButton/TicketCost")+nbTicketsToWinWithAmCoins;
		nbAmCoinsToUseToWinTicketsLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupCockpitASous/Game/TicketCoinButton/CoinCost")+nbAmCoinsToUseToWinTickets;
	}

	void OnDestroy()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}

	/// <summary>
	/// One prize line from the rules: three keys into `lots`, a type code, and the amount as a
	/// decimal string that is parsed for display and sorting.
	/// </summary>
	[Serializable]
	class WinningsData
	{
		public WinningsData (int[] _lots, string _typeLabel, string _amountLabel)
		{
			lots = _lots;
			typeLabel = _typeLabel;
			amountLabel = _amountLabel;
		}
		
		public int[] lots {get; private set;}
		public string typeLabel{get; private set;}
		public string amountLabel{get; private set;}
	}

}
