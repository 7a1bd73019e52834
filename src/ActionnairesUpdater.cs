/*
 * Runs a popup dialogue in which a secretary or shareholder portrait fades in and speaks scripted
 * lines, one at a time, behind a continue button. SetParameters registers five step methods in
 * order, and StartStep runs one by index after resetting the scenario cursor. Each step waits for
 * the popup's backward tween and then calls LoadPhase, which converts the current scenario step's
 * lines and resolves their named start and end actions on this instance. Those actions call the
 * public Show and Hide methods for the sliders, cheque, description, refund and reset controls.
 * Investment and refund requests go through AM.API events, and each completion handler replaces
 * currentScenario and restarts the dialogue at step 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ActionnairesUpdater : AMPopup {

	//INIT
	[SerializeField] private UIEventTrigger closeTrigger;

	[Header("Personnage")]
	[SerializeField] private GameObject 			personnage;
	/// <summary>
	/// Types each line into the bubble. Its charsPerSecond sets how long SubLinePhase waits before
	/// it enables the continue button.
	/// </summary>
	[SerializeField] private TypewriterEffect 		bulleWriterEffect;

	[Header("Buttons")]
	[SerializeField] private GameObject continueButton;
	/// <summary>
	/// Shown only after the last line of a phase with more than one line. Its localPosition
	/// alternates between two spots: moved right while a slider is up, moved back when a slider is
	/// validated or a repeat starts. HD coordinates are exactly twice the SD ones.
	/// </summary>
	[SerializeField] private GameObject repeatButton;
	[SerializeField] private GameObject rembourserButton;
	[SerializeField] private GameObject validerButton;

	[Header("Textures")]
	[SerializeField] private Texture[]	actionnairesTexture;
	/// <summary>
	/// Only element 0 is used as a texture, both for the empty-id name fallback and for every
	/// secretary portrait in SD mode.
	/// </summary>
	[SerializeField] private Texture[]	secretaireTexture;

	[Header("Cheque")]
	[SerializeField] private GameObject cheque;
	[SerializeField] private UILabel 	chequeLabel;

	[SerializeField] private GameObject description;
	[SerializeField] private UILabel 	descriptionLabel;

	[Header("Slider Pub")]
	[SerializeField] private GameObject sliderObjectPub;
	[SerializeField] private UISlider sliderPub;
	[SerializeField] private UILabel sliderValuePub;
	/// <summary>
	/// Amount that the selected percentage is applied to when building the money label, for example
	/// 10000 at 20 % shows 2000 $.
	/// </summary>
	private double sliderTotalValuePub;
	/// <summary>
	/// Integer percentage bounds parsed from the ShowSliderPub arguments. The slider's 0..1 value
	/// is mapped linearly onto them.
	/// </summary>
	private int sliderMaxValuePub;
	private int sliderMinValuePub;

	[Header("Slider Remboursement")]
	[SerializeField] private GameObject sliderObjectRemb;
	[SerializeField] private UISlider sliderRemb;
	[SerializeField] private UILabel sliderValueRemb;
	[SerializeField] private UILabel sliderPercentRemb;
	[SerializeField] private GameObject validerRembButton;

	[Header("Reset")]
	[SerializeField] private GameObject resetButton;

	/// <summary>
	/// Same roles as the advertising slider fields, but for the refund slider shown by
	/// ShowSliderRemb.
	/// </summary>
	private double sliderTotalValueRemb;
	private int sliderMaxValueRemb;
	private int sliderMinValueRemb;

	//VAR
	private int currentActionnaire = 0;
	private int nextActionnaire = 1;

	private static ActionnairesUpdater instance = null;
	/// <summary>
	/// Replaced by the intro result, by the investment passed to StartStep, and by every investment
	/// or refund result. LoadPhase reads currentScenario[indexScenarioStep].
	/// </summary>
	private APIJSON.INVESTMENT.ScenarioStep[] currentScenario = null;
	/// <summary>
	/// Cursor into currentScenario. It is reset to 0 by StartStep and by the result handlers, and
	/// advanced by the PhaseTwo methods.
	/// </summary>
	private int indexScenarioStep = 0;

	/// <summary>
	/// Continuation run when continue is pressed after the last line. When null, the last line's
	/// end action or ClosePopup is bound instead.
	/// </summary>
	private System.Action nextPhase = null;
	/// <summary>
	/// Lines of the most recent StartPhase. The repeat button replays them from the first line
	/// without reloading the portrait.
	/// </summary>
	private LineData[] repeatPhaseLines;

	/// <summary>
	/// Both stay -1 until their slider is shown. CreateInvestment and the refund button also send
	/// -1 explicitly.
	/// </summary>
	private float percentRembValue = -1f;
	private float percentPubValue = -1f;

	/// <summary>
	/// The list index is the step number given to StartStep: 0 intro, 1 to 4 the numbered steps, in
	/// the order added in SetParameters.
	/// </summary>
	private List<EventDelegate> steps = new List<EventDelegate>();

	#region INIT
	//_________________________________________________________________________________________________________
	void Start()
	{
		instance = this;
	}

	/// <summary>
	/// The registration order below defines the step numbering that StartStep relies on.
	/// </summary>
	public override void SetParameters()
	{
		base.SetParameters();

		EventDelegate.Add(closeTrigger.onClick, AMPopupManager.ClosePopup);

		// Index 0. IntroStep fetches its scenario itself, while the other steps use the scenario
		// passed through StartStep.
		EventDelegate.Add(steps, IntroStep);
		EventDelegate.Add(steps, FirstStep);
		EventDelegate.Add(steps, SecondStep);
		EventDelegate.Add(steps, ThirdStep);
		EventDelegate.Add(steps, FourthStep);
	}


	/// <summary>
	///  Contructeur appellé lorsque AM.GoTo est renseigne un nom d'ActionnairesUpdater 
	/// </summary>
	/// <param name="hash">Hash.      </param>
	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		
		// In the tutorial, the tutorial's loading overlay is hidden before the dialogue begins.
		if (API_AM_Info._isInTuto)
			TutoManager._instance.HideLoading();
		
		// The hash needs a "step" int and an "investmentstep" entry. A null investment leaves
		// currentScenario as it was.
		StartStep((int)hash["step"], (APIJSON.INVESTMENT.InvestmentResult)hash["investmentstep"]);
	}

	//_________________________________________________________________________________________________________
	public void StartStep(int step, APIJSON.INVESTMENT.InvestmentResult investment = null)
	{
		// The cursor resets even when no new scenario is given, so each step starts at its
		// scenario's step 0. A step outside 0..4 throws from the list indexer.
		indexScenarioStep = 0;
		if (investment != null)
		{
			currentScenario = investment.investmentScenarioStep;
		}

		// Execute runs the step method synchronously, and the step then continues through its
		// coroutines.
		steps[step].Execute();
	}
	#endregion

	#region INTRO STEP
	//_____________________________________________________________________________________________________
	void IntroStep()
	{
		// The intro requests its scenario from the server, shows a loading indicator, and waits
		// for OnInvestmentIntroLoaded.
		closeTrigger.gameObject.SetActive(false);

		// A new indicator is spawned only when none exists, so repeated requests don't stack
		// spinners.
		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject);

		// Both subscriptions are removed in OnIntroFinished. On a bad connection the error handler
		// opens with the "InvestmentIntro" request name.
		AM.API.User.OnBadConnection += HandleOnIntroBadConnection;
		AM.API.Investment.OnInvestmentIntroLoaded += OnIntroFinished;
		AM.API.Investment.RequestInvestmentIntro();
	}

	//_____________________________________________________________________________________________________
	void OnIntroFinished(APIJSON.INVESTMENT.InvestmentStepResult introResult)
	{
		currentScenario = introResult.investmentScenarioStep;

		// The indicator is removed by destroying its parent object, the same way as in every other
		// result handler here.
		if (_indicator != null)
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);

		StartCoroutine(IntroStepPhaseOne());

		AM.API.User.OnBadConnection -= HandleOnIntroBadConnection;
		AM.API.Investment.OnInvestmentIntroLoaded -= OnIntroFinished;
	}

	//_____________________________________________________________________________________________________
	private IEnumerator IntroStepPhaseOne()
	{
		// The portrait waits until the popup's backward move tween has finished.
		yield return new WaitForSeconds(GetMoveScript().GetBackwardTweenDuration());
		// Plays scenario step 0 with IntroStepPhaseTwo as its continuation. Confirming the last
		// line of step 0 then plays step 1 with no continuation.
		LoadPhase(IntroStepPhaseTwo);
	}

	//_____________________________________________________________________________________________________
	private void IntroStepPhaseTwo()
	{
		indexScenarioStep++;
		LoadPhase();
	}
	#endregion

	#region FIRST STEP
	//_________________________________________________________________________________________________________
	void FirstStep()
	{
		// Same two-part pattern as the intro: step 0, then step 1 after continue. It uses the
		// scenario passed to StartStep.
		closeTrigger.gameObject.SetActive(false);
		StartCoroutine(FirstStepPhaseOne());
	}

	//_________________________________________________________________________________________________________
	private IEnumerator FirstStepPhaseOne()
	{
		yield return new WaitForSeconds(GetMoveScript().GetBackwardTweenDuration());
		LoadPhase(FirstStepPhaseTwo);
	}
	//_________________________________________________________________________________________________________
	private void FirstStepPhaseTwo()
	{
		indexScenarioStep++;
		LoadPhase();
	}
	#endregion

	#region 2ND STEP
	//__________________________________________________________________________________________________________
	void SecondStep()
	{
		// Plays only scenario step 0. With no continuation, the last line ends with its end action
		// or closes the popup.
		closeTrigger.gameObject.SetActive(false);
		StartCoroutine(SecondStepPhaseOne());
	}

	//_________________________________________________________________________________________________________
	private IEnumerator SecondStepPhaseOne()
	{
		yield return new WaitForSeconds(GetMoveScript().GetBackwardTweenDuration());
		LoadPhase();
	}
	#endregion

	#region 3RD STEP
	//_________________________________________________________________________________________________________
	void ThirdStep()
	{
		// Two-part like FirstStep: step 0, then step 1.
		closeTrigger.gameObject.SetActive(false);

		StartCoroutine(ThirdStepPhaseOne());
	}

	//_________________________________________________________________________________________________________
	private IEnumerator ThirdStepPhaseOne()
	{
		yield return new WaitForSeconds(GetMoveScript().GetBackwardTweenDuration());
		LoadPhase(ThirdStepPhaseTwo);
	}
	//_________________________________________________________________________________________________________
	private void ThirdStepPhaseTwo()
	{
		indexScenarioStep++;
		LoadPhase();
	}
	#endregion

	#region 4TH STEP
	//_________________________________________________________________________________________________________
	void FourthStep()
	{
		// Single part like SecondStep: only scenario step 0 is played.
		closeTrigger.gameObject.SetActive(false);
		StartCoroutine(FourthStepPhaseOne());
	}

	//_________________________________________________________________________________________________________
	private IEnumerator FourthStepPhaseOne()
	{
		yield return new WaitForSeconds(GetMoveScript().GetBackwardTweenDuration());
		LoadPhase();
	}

	#endregion
	#region BLOCKS
	//_________________________________________________________________________________________________________
	private void LoadPhase(System.Action nextPhase = null)
	{
		// An empty scenario shows nothing and leaves nextPhase unchanged. A null scenario or an
		// index past the end throws.
		if (currentScenario.Length > 0)
		{
			LineData[] linesData = ConvertLinesData(currentScenario[indexScenarioStep].linesData);
			StartCoroutine(StartPhase(GetPersonnageName(currentScenario[indexScenarioStep].isSecretary, currentScenario[indexScenarioStep].characterId), linesData, Color.white));
			// This assignment after StartCoroutine is still in time: the coroutine yields in
			// PersonnagePhase, and SubLinePhase reads nextPhase only after the portrait and the
			// first line have appeared.
			this.nextPhase = nextPhase;
		}
	}

	//_________________________________________________________________________________________________________
	LineData[] ConvertLinesData(APIJSON.INVESTMENT.LineData[] currentStep)
	{
		// The output has the same length as the input. Entries whose text is empty become null,
		// and SubLinePhase stops at them.
		LineData[] lineDataList = new LineData[currentStep.Length];

		for (int i = 0; i < lineDataList.Length; i++)
		{
			lineDataList[i] = ConvertLineData(currentStep[i]);
		}

		return lineDataList;
	}

	//_________________________________________________________________________________________________________
	LineData ConvertLineData(APIJSON.INVESTMENT.LineData lineData)
	{
		// Start and end actions are resolved by name against this instance. The names are stored
		// too, because SubLinePhase compares endActionName with "ShowDescription".
		if (!string.IsNullOrEmpty(lineData.line))
		{
			LineData convertedData = new LineData(lineData.line,
				string.IsNullOrEmpty(lineData.startAction) ? null : lineData.GetStartAction<ActionnairesUpdater>(this, Type.GetType("ActionnairesUpdater")), lineData.startAction,
				string.IsNullOrEmpty(lineData.endAction) ? null : lineData.GetEndAction<ActionnairesUpdater>(this, Type.GetType("ActionnairesUpdater")), lineData.endAction);
			return convertedData;
		}

		// A null entry ends the dialogue at that position without showing the continue button.
		return null;
	}

	/// <summary>
	/// Secretary ids become names by text replacement, for example "avatar2" gives "Secretaire02".
	/// Shareholder ids must parse to 1..length of actionnairesTexture, so "3" gives the name of
	/// element 2.
	/// </summary>
	string GetPersonnageName(bool isSecretary, string characterId)
	{
		if (isSecretary)
		{
			if (string.IsNullOrEmpty(characterId))
				return secretaireTexture[0].name;
			else
				return characterId.Replace("avatar", "Secretaire0");
		}
		else
		{
			if (string.IsNullOrEmpty(characterId))
				return actionnairesTexture[0].name;
			else
				return actionnairesTexture[Int32.Parse(characterId) - 1].name;
		}
	}
	#endregion

	#region SLIDER PUB
	//__________________________________________________________________________________________________________
	public void ShowSliderPub(string min, string max, string stepValue, string startValue, string valueTotal)
	{
		// While the slider is up, continue is hidden and the repeat button moves aside. Validation
		// goes through the valider button.
		continueButton.SetActive(false);
		if (AMTools.isHD)
			repeatButton.transform.localPosition = new Vector3(259, -398, 0);
		else
			repeatButton.transform.localPosition = new Vector3(129.5f, -199f, 0);

		// Clearing first means that showing the slider again doesn't stack CreateFirstInvestment
		// handlers.
		validerButton.GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(validerButton.GetComponent<UIEventTrigger>().onClick, () => { CreateFirstInvestment(); });


		//init slider
		sliderMinValuePub = Int32.Parse(min);
		sliderMaxValuePub = Int32.Parse(max);
		sliderTotalValuePub = double.Parse(valueTotal);

		// Step count covers both ends, for example min 0, max 50, step 5 gives 50/5 + 1 = 11
		// positions.
		sliderPub.numberOfSteps = (int)((sliderMaxValuePub - sliderMinValuePub) / float.Parse(stepValue)) + 1;
		// Start value normalised to 0..1, for example 20 in 0..50 gives 0.4.
		sliderPub.value = (float.Parse(startValue) - sliderMinValuePub) / (sliderMaxValuePub - sliderMinValuePub);
		sliderPub.onChange.Clear();
		EventDelegate.Add(sliderPub.onChange, SliderValuePubChanged);
		// Maps back to a percentage, 50 × 0.4 + 0 = 20, so the label shows 20 % of
		// sliderTotalValuePub with the amount spaced by AMTools.
		percentPubValue = ((sliderMaxValuePub - sliderMinValuePub) * sliderPub.value) + sliderMinValuePub;
		sliderValuePub.text = AMTools.FormatNumberWithSpace(sliderTotalValuePub * (percentPubValue / 100f), false, false) + " $ (" + (percentPubValue).ToString("#.#") + " %)";

		sliderObjectPub.SetActive(true);
		sliderObjectPub.GetComponent<TweenAlpha>().PlayForward();
	}

	//__________________________________________________________________________________________________________
	public void HideSliderPub()
	{
		// onChange is cleared at once, so the label stops updating while the fade-out plays. The
		// object is deactivated after the tween's duration.
		StartCoroutine(HideSliderPubRoutine());

		sliderPub.onChange.Clear();
		sliderObjectPub.GetComponent<TweenAlpha>().PlayReverse();
	}

	//__________________________________________________________________________________________________________
	private IEnumerator HideSliderPubRoutine()
	{
		yield return new WaitForSeconds(sliderObjectPub.GetComponent<TweenAlpha>().duration);
		sliderObjectPub.SetActive(false);
	}

	//______________________________________________________________________________________________________________
	private void SliderValuePubChanged()
	{
		percentPubValue = ((sliderMaxValuePub - sliderMinValuePub) * sliderPub.value) + sliderMinValuePub;
		sliderValuePub.text = AMTools.FormatNumberWithSpace(sliderTotalValuePub * (percentPubValue / 100f), false, false) + " $ (" + (percentPubValue).ToString("#.#") + " %)";
	}
	#endregion

	#region SLIDER REMB

	//__________________________________________________________________________________________________________
	public void ShowSliderRemb(string min, string max, string stepValue, string startValue, string valueTotal)
	{
		continueButton.SetActive(false);
		if (AMTools.isHD)
			repeatButton.transform.localPosition = new Vector3(259, -398, 0);
		else
			repeatButton.transform.localPosition = new Vector3(129.5f, -199f, 0);

		// Validating restores the repeat position, drops the pending continuation, hides both
		// dialogue buttons and sends the refund with the current percentage.
		validerRembButton.GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(validerRembButton.GetComponent<UIEventTrigger>().onClick, () => {
			if (AMTools.isHD)
				repeatButton.transform.localPosition = new Vector3(18, -398, 0);
			else
				repeatButton.transform.localPosition = new Vector3(4.5f, -199f, 0);
			nextPhase = null;

			repeatButton.SetActive(false);
			continueButton.SetActive(false);

			RefundInvestment(percentRembValue);

		});

		//init slider
		sliderMinValueRemb = Int32.Parse(min);
		sliderMaxValueRemb = Int32.Parse(max);
		sliderTotalValueRemb = double.Parse(valueTotal);

		sliderRemb.numberOfSteps = (int)((sliderMaxValueRemb - sliderMinValueRemb) / float.Parse(stepValue)) + 1;
		sliderRemb.value = (float.Parse(startValue) - sliderMinValueRemb) / (sliderMaxValueRemb - sliderMinValueRemb);
		sliderRemb.onChange.Clear();
		EventDelegate.Add(sliderRemb.onChange, SliderValueRembChanged);
		// The initial value is truncated to an int, for example 0.333 of 0..100 gives 33. Later
		// changes in SliderValueRembChanged keep the fraction.
		percentRembValue = ((int)((sliderRemb.value) * (sliderMaxValueRemb - sliderMinValueRemb)) + sliderMinValueRemb);
		sliderPercentRemb.text = percentRembValue.ToString() + " %";
		sliderValueRemb.text = AMTools.FormatNumberWithSpace(sliderTotalValueRemb * (percentRembValue / 100f), false, false) + " $";

		sliderObjectRemb.SetActive(true);
		sliderObjectRemb.GetComponent<TweenAlpha>().PlayForward();
	}

	//__________________________________________________________________________________________________________
	public void HideSliderRemb()
	{
		// Returns early when the slider is already inactive, so RefundInvestmentFinished can call
		// this after a plain refund without a slider.
		if (!sliderObjectRemb.activeSelf)
			return;
		StartCoroutine(HideSliderRembRoutine());

		sliderRemb.onChange.Clear();
		sliderObjectRemb.GetComponent<TweenAlpha>().PlayReverse();
	}

	//__________________________________________________________________________________________________________
	private IEnumerator HideSliderRembRoutine()
	{
		yield return new WaitForSeconds(sliderObjectRemb.GetComponent<TweenAlpha>().duration);
		sliderObjectRemb.SetActive(false);
	}

	//__________________________________________________________________________________________________________
	private void SliderValueRembChanged()
	{
		// Percentage equals value × (max − min) + min, kept as a float, and the money label
		// applies it to sliderTotalValueRemb.
		percentRembValue = (((float)sliderRemb.value) * ((float)sliderMaxValueRemb - (float)sliderMinValueRemb)) + sliderMinValueRemb;
		sliderPercentRemb.text = percentRembValue.ToString() + " %";
		sliderValueRemb.text = AMTools.FormatNumberWithSpace(sliderTotalValueRemb * (percentRembValue / 100f), false, false) + " $";
	}
	#endregion

	#region CHEQUE
	//__________________________________________________________________________________________________________
	public void ShowCheque(string value)
	{
		// The value must be an integer string, otherwise Int32.Parse throws.
		chequeLabel.text = AMTools.FormatNumberWithSpace(Int32.Parse(value), false, false);
		cheque.SetActive(true);
		cheque.GetComponent<TweenAlpha>().PlayForward();
	}

	//__________________________________________________________________________________________________________
	public void HideCheque()
	{
		// The label is emptied at once while the object stays active until the fade-out duration
		// has passed.
		StartCoroutine(HideChequeRoutine());
		cheque.GetComponent<TweenAlpha>().PlayReverse();
		chequeLabel.text = string.Empty;
	}

	//__________________________________________________________________________________________________________
	private IEnumerator HideChequeRoutine()
	{
		yield return new WaitForSeconds(cheque.GetComponent<TweenAlpha>().duration);
		cheque.SetActive(false);
	}
	/// <summary>
	/// Takes the continue button's place. Pressing it closes the popup and asks the scene's
	/// API_AM_Init to reset the account.
	/// </summary>
	public void ShowResetButton()
	{
		continueButton.SetActive(false);
		resetButton.SetActive(true);
		resetButton.GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(resetButton.GetComponent<UIEventTrigger>().onClick, () => {
			AMPopupManager.ClosePopup();
			FindObjectOfType<API_AM_Init>().ResetAccount("reset");
		});
	}
	public void HideResetButton()
	{
		resetButton.SetActive(false);
		resetButton.GetComponent<UIEventTrigger>().onClick.Clear();
	}
	#endregion

	#region DESCRIPTION
	//__________________________________________________________________________________________________________
	public void ShowDescription(string texte)
	{
		// Fades the description panel in with the given text. SubLinePhase runs this action at
		// once rather than binding it to continue.
		descriptionLabel.text = texte;
		description.SetActive(true);
		description.GetComponent<TweenAlpha>().PlayForward();
	}

	/// <summary>
	/// Appends a localised rank suffix: "1", "2" and "3" get their own terms, and any other text
	/// gets the generic rank term. For example, "7" becomes "7 " followed by the
	/// Number/ValueGlobalRank translation.
	/// </summary>
	public void ShowRank(string texte)
	{
		if (texte == "1")
		{
			texte += " " + I2.Loc.ScriptLocalization.Get("Number/ValuePremier");
		}
		else if (texte == "2")
		{
			texte += " " + I2.Loc.ScriptLocalization.Get("Number/ValueDeuxieme");
		}
		else if (texte == "3")
		{
			texte += " " + I2.Loc.ScriptLocalization.Get("Number/ValueTroisieme");
		}
		else
		{
			texte += " " + I2.Loc.ScriptLocalization.Get("Number/ValueGlobalRank");
		}

		ShowDescription(texte);
	}

	//__________________________________________________________________________________________________________
	public void HideDescription()
	{
		// Same pattern as HideCheque: clear the text at once, deactivate after the tween.
		StartCoroutine(HideDescriptionRoutine());
		description.GetComponent<TweenAlpha>().PlayReverse();
		descriptionLabel.text = string.Empty;
	}

	//__________________________________________________________________________________________________________
	public void HideRembourseAndDescription()
	{
		HideRembourseButton();
		HideDescription();
	}

	//__________________________________________________________________________________________________________
	private IEnumerator HideDescriptionRoutine()
	{
		yield return new WaitForSeconds(description.GetComponent<TweenAlpha>().duration);
		description.SetActive(false);
	}
	#endregion

	#region REMBOURSEMENT BUTTON
	//__________________________________________________________________________________________________________
	public void ShowRembourseButton()
	{
		// Replaces continue with a refund button that refunds without a percentage (-1).
		continueButton.SetActive(false);

		rembourserButton.SetActive(true);
		rembourserButton.GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(rembourserButton.GetComponent<UIEventTrigger>().onClick, () => { RefundInvestment(); });

	}

	//__________________________________________________________________________________________________________
	private void RefundInvestment(float percent = -1)
	{
		// Removing before adding keeps exactly one subscription, even if a refund is requested
		// again before the previous one completes.
		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject);

		AM.API.Investment.OnInvestmentRefunded -= RefundInvestmentFinished;
		AM.API.Investment.OnInvestmentRefunded += RefundInvestmentFinished;

		AM.API.User.OnBadConnection -= HandleOnRefundInvestementConnection;
		AM.API.User.OnBadConnection += HandleOnRefundInvestementConnection;

		AM.API.Investment.RequestInvestmentRefund(percent);
	}

	//__________________________________________________________________________________________________________
	private void RefundInvestmentFinished(APIJSON.INVESTMENT.InvestmentStepResult result)
	{
		// Unsubscribes first, so a later refund starts from a clean subscription set.
		AM.API.Investment.OnInvestmentRefunded -= RefundInvestmentFinished;
		AM.API.User.OnBadConnection -= HandleOnRefundInvestementConnection;
		if (_indicator != null)
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);

		continueButton.SetActive(false);
		repeatButton.SetActive(false);
		HideRembourseButton();

		// Also used after a button refund, where the slider was never shown and the activeSelf
		// guard returns early.
		HideSliderRemb();
		indexScenarioStep = 0;
		currentScenario = result.investmentScenarioStep;

		// Unlike LoadPhase, this does not check Length, so the result must contain at least one
		// scenario step.
		LineData[] linesData = ConvertLinesData(currentScenario[indexScenarioStep].linesData);
		StartCoroutine(StartPhase(GetPersonnageName(currentScenario[indexScenarioStep].isSecretary, currentScenario[indexScenarioStep].characterId), linesData, Color.white));
		nextPhase = null;
		// The server-side resources are requested again after the refund.
		AM.API.Finance.RequestResources();
	}

	//__________________________________________________________________________________________________________
	public void HideRembourseButton()
	{
		// The click handler is cleared along with hiding, so a stale refund callback can't fire
		// later.
		rembourserButton.SetActive(false);
		rembourserButton.GetComponent<UIEventTrigger>().onClick.Clear();
	}	
	#endregion

	#region PHASE
	//__________________________________________________________________________________________________________

	private IEnumerator StartPhase(string personnageName, LineData[] personnageLines, Color color)
	{
		// Stored before playing so that repeat replays exactly these lines.
		repeatPhaseLines = personnageLines;
		yield return StartCoroutine(Phase(personnageName, personnageLines, color));
	}

	//__________________________________________________________________________________________________________
	private IEnumerator Phase(string personnageName, LineData[] personnageLines, Color color)
	{
		// Waits for the portrait transition, then starts the lines without waiting for them.
		yield return StartCoroutine(PersonnagePhase(personnageName, color));
		StartCoroutine(LinePhase(personnageLines));
	}

	//__________________________________________________________________________________________________________
	private IEnumerator PersonnagePhase(string personnageName, Color color)
	{
		// Only a fully visible portrait is faded out first, waiting its duration plus 0.4 s, and
		// the bubble is cleared. On the first show this is skipped.
		if (personnage.GetComponent<TweenAlpha>().value == 1)
		{
			personnage.GetComponent<TweenAlpha>().PlayReverse();
			yield return new WaitForSeconds(personnage.GetComponent<TweenAlpha>().duration + 0.4f);

			bulleWriterEffect.Clean();
		}

		// SD mode picks from the serialised arrays: any name containing "Secretaire" uses
		// secretary texture 0, and any other name uses actionnairesTexture[currentActionnaire]. HD
		// mode loads the texture by name.
		if (!AMTools.isHD)
		{
			if (personnageName.Contains("Secretaire"))
			{
				personnage.GetComponent<UITexture>().mainTexture = secretaireTexture[0];
			}
			else
			{
				personnage.GetComponent<UITexture>().mainTexture = actionnairesTexture[currentActionnaire];
			}
		}
		else
		{
			yield return StartCoroutine(LoadHDTexture(personnageName));
		}

		// Every caller in this class passes white.
		personnage.GetComponent<UITexture>().color = color;

		personnage.GetComponent<TweenAlpha>().PlayForward();

		yield return new WaitForSeconds(personnage.GetComponent<TweenAlpha>().duration);
	}

	//__________________________________________________________________________________________________________
	private IEnumerator LinePhase(LineData[] personnageLines)
	{
		// Always starts at the first line. The continue handlers chain the following lines.
		StartCoroutine(SubLinePhase(personnageLines, 0));
		yield return null;
	}

	//__________________________________________________________________________________________________________
	private IEnumerator SubLinePhase(LineData[] personnageLines, int index)
	{
		// Continue is hidden and the bubble cleared, then one frame passes before the next line is
		// typed.
		continueButton.SetActive(false);
		bulleWriterEffect.Clean();
		yield return null;

		if (personnageLines[index] == null)
			yield break;

		if (personnageLines[index].startAction != null)
			personnageLines[index].startAction();

		string message = personnageLines[index].line;
		bulleWriterEffect.StartEffect(message);

		// Typing time equals length / charsPerSecond, for example 40 characters at 20 per second
		// gives 2 s before continue appears.
		yield return new WaitForSeconds(message.Length / bulleWriterEffect.charsPerSecond);

		// Both handlers are cleared so callbacks from the previous line don't fire along with the
		// new ones.
		continueButton.GetComponent<UIEventTrigger>().onClick.Clear();
		repeatButton.GetComponent<UIEventTrigger>().onClick.Clear();

		if (index + 1 >= personnageLines.Length)
		{
			if (nextPhase == null)
			{
				// In the tutorial, continue moves to the next tutorial slide, and the player id is
				// saved under "ActionnaireTutoDone".
				if (API_AM_Info._isInTuto)
				{
					EventDelegate.Add(continueButton.GetComponent<UIEventTrigger>().onClick, () => {TutoManager._instance.GoToNextSlide(true);});
					PlayerPrefs.SetInt("ActionnaireTutoDone", API_AM_Info._id_player);
				}
				else
				{
					// Outside the tutorial, a last-line end action other than ShowDescription
					// waits for continue. Otherwise continue closes the popup, because
					// ShowDescription already runs immediately below.
					if (personnageLines[index].endAction != null && string.Equals(personnageLines[index].endActionName, "ShowDescription") == false)
					{
						EventDelegate.Add(continueButton.GetComponent<UIEventTrigger>().onClick, personnageLines[index].endAction.Invoke);
					}
					else
					{
						EventDelegate.Add(continueButton.GetComponent<UIEventTrigger>().onClick, AMPopupManager.ClosePopup);
					}
				}
			}
			else
			{
				// Continue hides both dialogue buttons before running the continuation, which
				// loads the next scenario step.
				EventDelegate.Add(continueButton.GetComponent<UIEventTrigger>().onClick, () => {
					continueButton.SetActive(false);
					repeatButton.SetActive(false);
					nextPhase();
				});
			}

			//repeat
			if (personnageLines.Length > 1)
			{
				// Repeat is offered only when the phase has more than one line.
				repeatButton.SetActive(true);
				// Repeat replays the stored lines from the start, keeps the current portrait, and
				// moves the button back to its normal spot.
				EventDelegate.Add(repeatButton.GetComponent<UIEventTrigger>().onClick, () => {
					continueButton.SetActive(false);
					repeatButton.SetActive(false);
					if (AMTools.isHD)
						repeatButton.transform.localPosition = new Vector3(18, -398, 0);
					else
						repeatButton.transform.localPosition = new Vector3(4.5f, -199f, 0);
					StartCoroutine(LinePhase(repeatPhaseLines));
				});
			}
		}
		else
		{
			// Each tap advances the captured index by one. The handler is cleared on the next
			// SubLinePhase call, so it fires once per line.
			EventDelegate.Add(continueButton.GetComponent<UIEventTrigger>().onClick, () => {
				StartCoroutine(SubLinePhase(personnageLines, ++index));
			});
		}

		continueButton.SetActive(true);
		int countTmp = continueButton.GetComponent<UIEventTrigger>().onClick.Count;

		// End actions run now for every line except the last, and for ShowDescription on any line.
		// Other last-line end actions were bound to continue above.
		if ((personnageLines[index].endAction != null && index + 1 < personnageLines.Length) || string.Equals(personnageLines[index].endActionName, "ShowDescription"))
		{
			personnageLines[index].endAction();
		}
	}

	//__________________________________________________________________________________________________________
	private IEnumerator LoadHDTexture(string name)
	{
		// With no texture already assigned, nothing is loaded. Otherwise the named texture is
		// loaded asynchronously from the "texturehd" bundle.
		UITexture personnageTexture = personnage.GetComponent<UITexture>();

		if (personnageTexture.mainTexture == null)
			yield break;

		var operation = AssetBundles.AssetBundleManager.LoadAssetAsync("texturehd", new AssetBundles.AssetData(name, "Texture"));
		yield return operation;

		Texture2D textureBundle = (operation.GetAsset<Texture>() as Texture2D);

		// If the asset isn't found or isn't a Texture2D, the previous texture stays.
		if (textureBundle != null)
			personnageTexture.mainTexture = textureBundle;

		Rect newUvRect = new Rect(personnageTexture.uvRect.x, personnageTexture.uvRect.y, personnageTexture.uvRect.width, personnageTexture.uvRect.height);
		personnageTexture.uvRect = newUvRect;

		// For sliced or tiled textures the border is doubled.
		if (personnageTexture.type == UIBasicSprite.Type.Sliced || personnageTexture.type == UIBasicSprite.Type.Tiled)
		{
			personnageTexture.border *= 2;
		}

		// Tells NGUI to rebuild the widget with the new texture and settings.
		personnageTexture.MarkAsChanged();
	}

	//__________________________________________________________________________________________________________
	public void CreateFirstInvestment()
	{
		// Bound to the valider button by ShowSliderPub. It sends the chosen advertising
		// percentage, and the result goes to CreateInvestmentFinished.
		repeatButton.SetActive(false);
		if (!AMTools.isHD)
			repeatButton.transform.localPosition = new Vector3(4.5f, -199f, 0);
		else
			repeatButton.transform.localPosition = new Vector3(18f, -398f, 0);

		// The continuation is cleared so the result's dialogue isn't followed by an older phase.
		nextPhase = null;

		AM.API.Investment.OnNewInvestmentDone -= CreateInvestmentFinished;
		AM.API.Investment.OnNewInvestmentDone += CreateInvestmentFinished;

		AM.API.User.OnBadConnection -= HandleOnNewInvestementConnection;
		AM.API.User.OnBadConnection += HandleOnNewInvestementConnection;

		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject);

		AM.API.Investment.RequestNewInvestment(percentPubValue);
	}

	//__________________________________________________________________________________________________________
	public void CreateInvestmentFinished(APIJSON.INVESTMENT.InvestmentStepResult result)
	{
		AM.API.Investment.OnNewInvestmentDone -= CreateInvestmentFinished;
		AM.API.User.OnBadConnection -= HandleOnNewInvestementConnection;
		if (_indicator != null)
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);

		// Fades out the advertising slider, then plays step 0 of the returned scenario with no
		// continuation and refreshes resources.
		HideSliderPub();
		indexScenarioStep = 0;
		currentScenario = result.investmentScenarioStep;

		LineData[] linesData = ConvertLinesData(currentScenario[indexScenarioStep].linesData);
		StartCoroutine(StartPhase(GetPersonnageName(currentScenario[indexScenarioStep].isSecretary, currentScenario[indexScenarioStep].characterId), linesData, Color.white));
		nextPhase = null;
		AM.API.Finance.RequestResources();
	}

	//__________________________________________________________________________________________________________
	public void CreateInvestment()
	{
		// Sends -1 instead of a slider percentage. Its result goes to
		// CreateFirstInvestmentFinished, which doesn't touch the slider.
		continueButton.SetActive(false);
		repeatButton.SetActive(false);

		AM.API.Investment.OnNewInvestmentDone -= CreateFirstInvestmentFinished;
		AM.API.Investment.OnNewInvestmentDone += CreateFirstInvestmentFinished;

		AM.API.User.OnBadConnection -= HandleOnNewInvestementConnection;
		AM.API.User.OnBadConnection += HandleOnNewInvestementConnection;

		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject);

		AM.API.Investment.RequestNewInvestment(-1f);
	}

	//_________________________________________________________________________________________________________
	public void CreateFirstInvestmentFinished(APIJSON.INVESTMENT.InvestmentStepResult result)
	{
		// Same flow as CreateInvestmentFinished apart from hiding the slider.
		AM.API.Investment.OnNewInvestmentDone -= CreateFirstInvestmentFinished;
		AM.API.User.OnBadConnection -= HandleOnNewInvestementConnection;
		if (_indicator != null)
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);

		indexScenarioStep = 0;
		currentScenario = result.investmentScenarioStep;

		LineData[] linesData = ConvertLinesData(currentScenario[indexScenarioStep].linesData);
		StartCoroutine(StartPhase(GetPersonnageName(currentScenario[indexScenarioStep].isSecretary, currentScenario[indexScenarioStep].characterId), linesData, Color.white));
		nextPhase = null;
		AM.API.Finance.RequestResources();
	}

	//_________________________________________________________________________________________________________
	private void HandleOnNewFirstInvestementConnection()
	{
		MainRouter.ErrorHandler.OpenError(new Hashtable() { { "Request", "NewFirstInvestment" } });
	}

	//_________________________________________________________________________________________________________
	private void HandleOnNewInvestementConnection()
	{
		// Opens the error handler with the request name and the current advertising percentage.
		MainRouter.ErrorHandler.OpenError(new Hashtable() { { "Request", "NewInvestment" }, { "percentPubValue", percentPubValue } });
	}

	//_________________________________________________________________________________________________________
	private void HandleOnRefundInvestementConnection()
	{
		// Like the investment handler, but passes the refund percentage that was sent.
		MainRouter.ErrorHandler.OpenError(new Hashtable() { { "Request", "RefundInvestment" }, { "percentRembValue", percentRembValue } });
	}

	//_________________________________________________________________________________________________________
	private void HandleOnIntroBadConnection()
	{
		MainRouter.ErrorHandler.OpenError(new Hashtable() { { "Request", "InvestmentIntro" } });
	}
	#endregion

	#region Class Utility
	//__________________________________________________________________________________________________________
	[System.Serializable]
	private class MethodData
	{
		/// <summary>
		/// Pairs a method name with its argument array.
		/// </summary>
		public string methodName;
		public System.Object[] parameters;

		public MethodData()
		{
		}

		public MethodData(string methodName, System.Object[] parameters)
		{
			this.methodName = methodName;
			this.parameters = parameters;
		}
	}

	//__________________________________________________________________________________________________________
	private class LineData
	{
		/// <summary>
		/// A dialogue line with optional delegates run when it starts and ends. The names are kept
		/// next to the delegates because SubLinePhase handles ShowDescription by name.
		/// </summary>
		public System.Action startAction;
		public System.Action endAction;

		public string startActionName;
		public string endActionName;

		public string line = string.Empty;

		public LineData(string line, Action startAction, string startActionName, Action endAction, string endActionName)
		{
			this.line = line;
			this.startAction = startAction;
			this.startActionName = startActionName;
			this.endAction = endAction;
			this.endActionName = endActionName;
		}
	}
	#endregion
}
