/*
 * Plays an animated, three-page explanation of planning over the clouds, then opens the planning
 * popup. StartAnimation stores the aircraft's seats by class, the line and its planning data, then
 * draws the route and types the two airport codes. Each page hands on to the next through a
 * typewriter's onFinished event and the Next button's single click handler. Every page shows the
 * cabin class with the most seats, and all pages share seq, the typewriter sound and the demand
 * counters. GoToPlanning ends the flow and passes the line and planning on to the "Planning
 * Agenda" popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.Serialization;
public class TutoPlanningNuage : MonoBehaviour
{
	/// <summary>
	/// Set in Start, not Awake, so it stays null until this object's first frame.
	/// </summary>
	public static TutoPlanningNuage instance;

	public AnimationCurve MaterialCurve;
	public AnimationCurve BouncingCurve;
	/// <summary>
	/// A straight ramp from 0 to 1, used where a tween should run at constant speed.
	/// </summary>
	public AnimationCurve LinearCurve = new AnimationCurve(new Keyframe(0, 0),new Keyframe(1,1));
	/// <summary>
	/// FormerlySerializedAs keeps the object that was assigned under the field's former name when
	/// scenes and prefabs load.
	/// </summary>
	[FormerlySerializedAs("PanelTutoIntro")]public GameObject PanelTuto;

	public UIWidget BackgroundTexte;

	/// <summary>
	/// The typewriter sound is first played in WaitBeforeMainText and restarted for each page. Its
	/// "end" parameter goes to 1 when a page's text is done and back to 0 on restart.
	/// </summary>
	KeepLoadedAudioClip WriteMachineSound;
	[FMODUnity.EventRef] [Header("Sound Related")]
	public string WriteMachineEventName;

	[Header("FirstStep Items")]
	public UISprite Pin;
	public UISprite Line;
	public TypewriterEffect IATADeparture;
	public TypewriterEffect IATAArrival;
	public UISprite CapacityContainer;
	public UILabel CapacityLabel;
	public TypewriterEffect Page1ContentLabel;

	[Header("Second Step Items")]
	public UITexture PlaneTexture;
	public TypewriterEffect Page2ContentLabel;

	[Header("Third Step Items")]
	public TypewriterEffect Page3ContentLabel;

	[Header("Others")]
	public UIButton NextButton;
	public UIButton skipButton;

	/// <summary>
	/// Kept from StartAnimation for the later pages: the seats by class, the line whose name and
	/// demand are shown, and the planning handed on in GoToPlanning.
	/// </summary>
	Demand planeConfig;
	LineInfoAgenda line;
	JSONNode planningNode;

	/// <summary>
	/// The sequence of the page being shown. Most steps kill it and build a new one, so one page's
	/// tweens don't run on into the next.
	/// </summary>
	Sequence seq;

	/// <summary>
	/// Counters for page three. maxCapacity picks the class, remainingDemand counts down from that
	/// class's demand, and planeCapacity is the seats of one flight.
	/// </summary>
	int maxCapacity,remainingDemand,planeCapacity;
	/// <summary>
	/// The capacity term with #CLASS already replaced and #NBLEFT kept, so the label can be rebuilt
	/// on each tween update.
	/// </summary>
	string capacityText;

	void Start()
	{
		instance = this;
		// The object needs a child named ButtonSkip: Find returns null without it and this line
		// throws.
		transform.Find("ButtonSkip").gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts page one. The panel slides to the centre after a 2 s delay, and the text background
	/// opens to 1008 wide on HD screens or 504 otherwise. Then the pin and the route fill in turn.
	/// </summary>
	public void StartAnimation(Demand planeConfig,LineInfoAgenda line, JSONNode planningNode)
	{
		seq.Kill();
		seq = DOTween.Sequence();

		this.line = line;
		this.planeConfig = planeConfig;
		this.planningNode = planningNode;

		seq.Append(
			PanelTuto.transform.DOLocalMove(Vector3.zero,1f,true)
				.SetDelay(2).SetEase(MaterialCurve));


		seq.Append(BackgroundTexte.transform.DOScale(Vector3.one,0.2f)
			.SetEase(MaterialCurve));
		seq.Append(DOTween.To(()=> BackgroundTexte.width,x=> BackgroundTexte.width = x,AMTools.isHD?1008:504,0.3f).SetEase(BouncingCurve));

		seq.Append(DOTween.To(()=> Pin.fillAmount,x=> Pin.fillAmount = x,1,0.5f).SetEase(LinearCurve).OnStart(()=>{
			// line.name must hold two codes split by " / ". For "AAA / BBB", the departure types
			// "AAA" here and the arrival "BBB" once the route is filled. RemoveEmptyEntries drops
			// empty pieces, and with fewer than two parts the index 1 below throws.
			IATADeparture.StartEffect(line.name.Split(new string[]{" / "},StringSplitOptions.RemoveEmptyEntries)[0]);
			skipButton.GetComponent<TweenScale>().PlayForward();
		}));
		seq.Append(DOTween.To(()=> Line.fillAmount,x=> Line.fillAmount = x,1,1).SetEase(LinearCurve).OnComplete(()=>{
			IATAArrival.StartEffect(line.name.Split(new string[]{" / "},StringSplitOptions.RemoveEmptyEntries)[1]);
			// The main text waits on a coroutine rather than on the sequence, so it begins 0.8 s
			// after the route is drawn.
			StartCoroutine(WaitBeforeMainText());
		}));
	}

	IEnumerator WaitBeforeMainText()
	{
		yield return new WaitForSeconds(0.8f);

		seq = DOTween.Sequence();
		seq.Append(DOTween.To(()=> CapacityContainer.alpha,x=> CapacityContainer.alpha = x,1,0.3f).SetEase(MaterialCurve));

		// The class with the most seats is used on every page. On a tie, economy wins over
		// business and business over first, since every branch tests them in that order. Example:
		// eco 150, business 20, first 0 gives 150, so economy.
		maxCapacity = Mathf.Max(new int[]{planeConfig.eco,planeConfig.buisness,planeConfig.first});

		// Once page one's text is typed, the Next button appears.
		EventDelegate.Add(Page1ContentLabel.onFinished,DisplayButtonToStep2);

		WriteMachineSound = AudioManager.Instance.PlaySound(WriteMachineEventName);

		// The capacity label shows the chosen class's demand. The main text gets the line's total
		// demand over the three classes and that class's part: a demand of 300/40/10 gives 350 and
		// 300.
		if(maxCapacity == planeConfig.eco)
		{
			CapacityLabel.text = I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Capacity").Replace("#NBLEFT",line.demand.eco.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/EcoShort"));
			Page1ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page1/MainLabel").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/EcoLong")).Replace("#NBPASSENGER",(line.demand.eco+line.demand.buisness+line.demand.first).ToString()).Replace("#NBCLASSPASSENGER",line.demand.eco.ToString()));
		}else if(maxCapacity == planeConfig.buisness)
		{
			CapacityLabel.text = I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Capacity").Replace("#NBLEFT",line.demand.buisness.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/BusShort"));
			Page1ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page1/MainLabel").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/BusLong")).Replace("#NBPASSENGER",(line.demand.eco+line.demand.buisness+line.demand.first).ToString()).Replace("#NBCLASSPASSENGER",line.demand.buisness.ToString()));
		}else {
			CapacityLabel.text = I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Capacity").Replace("#NBLEFT",line.demand.first.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/FirstShort"));
			Page1ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page1/MainLabel").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/FirstLong")).Replace("#NBPASSENGER",(line.demand.eco+line.demand.buisness+line.demand.first).ToString()).Replace("#NBCLASSPASSENGER",line.demand.first.ToString()));
		}

	}

	/// <summary>
	/// Repeated for each page: the page's text is done, and the Next button grows in with the
	/// handler for the following page.
	/// </summary>
	void DisplayButtonToStep2()
	{
		WriteMachineSound.SetParamValue("end",1f);
		// Clearing first leaves exactly one handler, so a click goes only to the next page and not
		// to a handler added for an earlier one.
		NextButton.onClick.Clear();
		EventDelegate.Add(NextButton.onClick,GoToStep2);

		NextButton.transform.DOScale(Vector3.one,0.3f).SetEase(BouncingCurve);
	}




	void GoToStep2()
	{
		seq.Kill();
		seq = DOTween.Sequence();

		seq.Append(DOTween.To(()=> Pin.alpha,x=> Pin.alpha = x,0,0.3f).SetEase(MaterialCurve));

		var Page1Label = Page1ContentLabel.GetComponent<UILabel>();

		// The label's fade drives the flow: once it is invisible, its text is emptied and page two
		// starts.
		seq.Join(DOTween.To(()=> Page1Label.alpha,x=> Page1Label.alpha = x,0,0.3f).SetEase(MaterialCurve).OnComplete(()=>{
			Page1Label.text = string.Empty;

			LaunchStep2();
		}));

		seq.Join(DOTween.To(()=> CapacityContainer.alpha,x=> CapacityContainer.alpha = x,0,0.3f).SetEase(LinearCurve));
		NextButton.transform.DOScale(Vector3.zero,0.3f).SetEase(LinearCurve);
	}

	void LaunchStep2()
	{
		// Shows the aircraft texture held in PlaneAgendaInfo and flies it to its place, 380,344 on
		// HD and half that otherwise.
		PlaneTexture.mainTexture = PlaneAgendaInfo.planeSelected;
		seq.Kill();
		seq = DOTween.Sequence();
		// OnComplete is set on the sequence, so page two's text starts only after the plane
		// arrives. The sound is stopped, reset and started again for the new text.
		seq.Append(PlaneTexture.transform.DOLocalMove(AMTools.isHD?new Vector3(380,344,0):new Vector3(190,172,0),1,false).SetEase(MaterialCurve)).OnComplete(()=>{
			WriteMachineSound.Stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			WriteMachineSound.SetParamValue("end",0f);
			WriteMachineSound.Start();
			if(maxCapacity == planeConfig.eco)
			{
				Page2ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page2/MainLabel").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/EcoLong")).Replace("#CAPACITY",planeConfig.eco.ToString()));
			}else if(maxCapacity == planeConfig.buisness)
			{
				Page2ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page2/MainLabel").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/BusLong")).Replace("#CAPACITY",planeConfig.buisness.ToString()));
			}else{
				Page2ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page2/MainLabel").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/FirstLong")).Replace("#CAPACITY",planeConfig.first.ToString()));
			}

			// Added after StartEffect, so DisplayButtonToStep3 runs when this text ends.
			EventDelegate.Add(Page2ContentLabel.onFinished,DisplayButtonToStep3);
		});
	}

	void DisplayButtonToStep3()
	{
		WriteMachineSound.SetParamValue("end",1f);
		NextButton.onClick.Clear();
		EventDelegate.Add(NextButton.onClick,GoToStep3);

		NextButton.transform.DOScale(Vector3.one,0.3f).SetEase(BouncingCurve);
	}

	void GoToStep3()
	{
		NextButton.transform.DOScale(Vector3.zero,0.3f).SetEase(LinearCurve);
		seq.Kill();
		seq = DOTween.Sequence();


		var Page2Label = Page2ContentLabel.GetComponent<UILabel>();
		// Joined onto an empty sequence, this fade is its only tween. Page three starts once the
		// label is emptied.
		seq.Join(DOTween.To(()=> Page2Label.alpha,x=> Page2Label.alpha = x,0,0.3f).SetEase(MaterialCurve).OnComplete(()=>{
			Page2Label.text = string.Empty;
			LaunchStep3Part1();
		}));
	}
	
	


	void LaunchStep3Part1()
	{
		seq.Kill();
		seq = DOTween.Sequence();

		// The counters are set from the chosen class here, before LaunchStep3Part2 animates them.
		capacityText = I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Capacity");
		if(maxCapacity == planeConfig.eco)
		{
			remainingDemand = line.demand.eco;
			planeCapacity = planeConfig.eco;
			capacityText = I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Capacity").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/EcoShort"));
		}else if(maxCapacity == planeConfig.buisness)
		{
			remainingDemand = line.demand.buisness;
			planeCapacity = planeConfig.buisness;
			capacityText = I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Capacity").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/BusShort"));
		}else {
			remainingDemand = line.demand.first;
			planeCapacity = planeConfig.first;
			capacityText = I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Capacity").Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/FirstShort"));
		}

		// The handlers are cleared and LaunchStep3Part2 set when the plane starts shrinking, so
		// only that method runs when this first text ends.
		seq.Append(PlaneTexture.transform.DOScale(0.2f,0.3f).SetEase(BouncingCurve).OnStart(()=>{
			Page3ContentLabel.onFinished.Clear();
			EventDelegate.Add(Page3ContentLabel.onFinished,LaunchStep3Part2);
			WriteMachineSound.Stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			WriteMachineSound.SetParamValue("end",0f);
			WriteMachineSound.Start();
			if(maxCapacity == planeConfig.eco)
			{
				Page3ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step1Label").Replace("#NBALLER",planeCapacity.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/EcoLong")));
			}else if(maxCapacity == planeConfig.buisness)
			{
				Page3ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step1Label").Replace("#NBALLER",planeCapacity.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/BusLong")));
			}else{
				Page3ContentLabel.StartEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step1Label").Replace("#NBALLER",planeCapacity.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/FirstLong")));
			}
		}));

		// While the text types, the pin, route and capacity box come back together, and the plane
		// moves to the route's start.
		seq.Append(DOTween.To(()=> Pin.alpha,x=> Pin.alpha = x,1,0.2f).SetEase(MaterialCurve));
		seq.Append(DOTween.To(()=> Pin.fillAmount,x=> Pin.fillAmount = x,1,0.2f).SetEase(LinearCurve));
		seq.Join(DOTween.To(()=> Line.fillAmount,x=> Line.fillAmount = x,1,0.2f).SetEase(LinearCurve));
		seq.Join(DOTween.To(()=> CapacityContainer.alpha,x=> CapacityContainer.alpha = x,1,0.2f).SetEase(LinearCurve));
		seq.Join(PlaneTexture.transform.DOLocalMove(AMTools.isHD?new Vector3(190,336,0):new Vector3(95,168,0),0.3f,false).SetEase(BouncingCurve));
	}
	
	void LaunchStep3Part2()
	{
		seq.Kill();
		seq = DOTween.Sequence();
		// Cleared so LaunchStep3Part2 isn't called again when the text below continues.
		Page3ContentLabel.onFinished.Clear();

		// The outbound flight: the demand counts down by one plane's seats while the box shakes.
		// With 300 demand and 150 seats, it goes from 300 to 150.
		seq.Append(DOTween.To(()=> remainingDemand,x=> remainingDemand = x,remainingDemand-planeCapacity,0.5f).SetDelay(0.5f).OnUpdate(()=>{
			CapacityLabel.text = capacityText.Replace("#NBLEFT",remainingDemand.ToString());
		}));
		// The sound pauses while the counter runs and resumes when the plane reaches the far end.
		WriteMachineSound.Pause(true);
		seq.Join(CapacityContainer.transform.DOShakeScale(0.5f,0.2f));

		seq.Append(PlaneTexture.transform.DOLocalMoveX((AMTools.isHD?614:307),1,false).SetDelay(1).SetEase(LinearCurve).OnComplete(()=>{
			WriteMachineSound.Pause(false);
			// For the return text, the sound pauses again when typing ends.
			EventDelegate.Add(Page3ContentLabel.onFinished,()=>{
				WriteMachineSound.Pause(true);
			});
			if(maxCapacity == planeConfig.eco)
			{
				Page3ContentLabel.ContinueEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step2Label").Replace("#NBRETOUR",planeCapacity.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/EcoLong")));
			}else if(maxCapacity == planeConfig.buisness)
			{
				Page3ContentLabel.ContinueEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step2Label").Replace("#NBRETOUR",planeCapacity.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/BusLong")));
			}else {
				Page3ContentLabel.ContinueEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step2Label").Replace("#NBRETOUR",planeCapacity.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/FirstLong")));
			}
		}));
		// A negative X scale mirrors the plane, so it faces the way back.
		seq.Append(PlaneTexture.transform.DOScaleX(-0.2f,0.3f).SetEase(BouncingCurve));
		// The end value is worked out now, from remainingDemand before the first tween ran. With
		// 300 and 150 seats it is 300 - 2*150 = 0, so the counter goes from 150 to 0 for the
		// return flight.
		seq.Append(DOTween.To(()=> remainingDemand,x=> remainingDemand = x,remainingDemand-planeCapacity*2,0.5f).SetDelay(0.5f).OnUpdate(()=>{
			CapacityLabel.text = capacityText.Replace("#NBLEFT",remainingDemand.ToString());
		}));
		seq.Join(CapacityContainer.transform.DOShakeScale(0.5f,0.2f));

		seq.Append(PlaneTexture.transform.DOLocalMoveX((AMTools.isHD?190:95),1,false).SetDelay(1).SetEase(LinearCurve).OnComplete(()=>{
			// Clearing drops the pause handler added above. Once the last text is typed, the
			// button to the planning shows.
			Page3ContentLabel.onFinished.Clear();
			WriteMachineSound.Pause(false);
			EventDelegate.Add(Page3ContentLabel.onFinished,DisplayButtonToPlanning);
			if(maxCapacity == planeConfig.eco)
			{
				// #NBLEFT takes the counter after both flights: 0 in the example.
				Page3ContentLabel.ContinueEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step3Label").Replace("#NBLEFT",remainingDemand.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/EcoLong")));
			}else if(maxCapacity == planeConfig.buisness)
			{
				Page3ContentLabel.ContinueEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step3Label").Replace("#NBLEFT",remainingDemand.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/BusLong")));
			}else {
				Page3ContentLabel.ContinueEffect(I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/Page3/Step3Label").Replace("#NBLEFT",remainingDemand.ToString()).Replace("#CLASS",I2.Loc.ScriptLocalization.Get("Prefab/NuageUI/TutoPlanning/FirstLong")));
			}
		}));


	}

	void DisplayButtonToPlanning()
	{
		WriteMachineSound.SetParamValue("end",1f);
		NextButton.onClick.Clear();
		EventDelegate.Add(NextButton.onClick,GoToPlanning);

		NextButton.transform.DOScale(Vector3.one,0.3f).SetEase(BouncingCurve);
	}
	
	
	
	/// <summary>
	/// Ends the flow from whichever page calls it. The sequence is killed, the sound fades out, and
	/// the panel slides up off screen by 2048 or 1024. The planning popup then opens with the line
	/// and planning kept from StartAnimation.
	/// </summary>
	public void GoToPlanning()
	{
		seq.Kill();
		
		seq = DOTween.Sequence();
		// WriteMachineSound is only set in WaitBeforeMainText, so it is still null if this runs
		// sooner.
		if(WriteMachineSound != null)
			WriteMachineSound.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		seq.Append(
			PanelTuto.transform.DOLocalMove(Vector3.up*(AMTools.isHD?2048:1024),1f,true)
				.SetEase(MaterialCurve));
		
		NuageManager.instance.StartSecondMove();
		
		System.Collections.Hashtable listParams = new System.Collections.Hashtable();
		listParams.Add("line",line);
		listParams.Add("planning",planningNode);
		AMPopupManager.instance.OpenPopupWithParams("Planning Agenda",listParams,false);
	}

	
	
}
