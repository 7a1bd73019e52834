/*
 * Drives a slide-up agenda drawer built on NGUI: it requests the achievement list from the agenda
 * API, fills up to five horizontally paged grids with objective prefabs, and shows a detail panel
 * and a completion popup with reward icons and localized reward text. Opening the drawer, by
 * button or by dragging, clears the list, requests fresh data and shows a loader; the list
 * callback rebuilds everything and removes the loader. A tutorial mode (first agenda flagged as
 * tuto) locks paging to one page, shows a count badge of unfinished objectives, and can run a
 * looping pointing-hand animation and a guided-tour button. The shared fields isOpened,
 * detailOpen, TutoState, currentPage and recompenseText link these paths, so their order of
 * updates matters.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using APIJSON.AGENDA;

/// <summary>
/// Expects the page children of scrollViewObjectifs and the children of patches to be named with
/// integers, because page navigation and the page dots parse those names with int.Parse.
/// </summary>
public class AgendaUpdater : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Scroll view whose drag moves the whole drawer; its drag end is handled by OnDragFinished to
	/// snap the drawer open or closed.
	/// </summary>
	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>
	/// Only its width is read, in OnDragFinished, as the drag distance past which a released drawer
	/// snaps open.
	/// </summary>
	[SerializeField]
	public UIWidget BackgroundWidget;

	[SerializeField]
	private GameObject prefabLoading;

	/// <summary>
	/// Parent of the objective pages; child i is page i and holds a UIGrid filled by the list
	/// callback.
	/// </summary>
	[SerializeField]
	private UIScrollView scrollViewObjectifs;

	[SerializeField]
	private GameObject prefabObjectif;

	[SerializeField]
	private TweenPosition tweenPositionLanguette;

	/// <summary>
	/// Suffix appended after the reward amount, set by the reward-type switches; the completion
	/// popup and the detail panel both write and read this one field.
	/// </summary>
	private String recompenseText;

	/// <summary>
	/// Loader spawned when the drawer opens and destroyed when the list arrives or the drawer
	/// closes; a non-null value prevents a second loader from being spawned.
	/// </summary>
	private LoadingIndicator indicator;

	public bool isOpened;

	/// <summary>
	/// The page object currently centered; its name is parsed as the page number by UpdatePatches,
	/// GoLeft and GoRight.
	/// </summary>
	private GameObject currentPage;

	/// <summary>
	/// Every objective instance created by the list callback, kept so Unpopulate can destroy them
	/// before a rebuild.
	/// </summary>
	private List<GameObject> objectifs;

	[SerializeField]
	private UIScrollBar scrollbar;

	/// <summary>
	/// Page-indicator dots; each child's name must parse to the page number it marks.
	/// </summary>
	[SerializeField]
	private Transform patches;

	/// <summary>
	/// Set while the group-2 tweens are pushed forward by ShouldBeInCustomState; while it is set,
	/// closing springs the drawer to y = -30 instead of 0.
	/// </summary>
	private bool specialState;

	[SerializeField]
	private GameObject bottom;

	#region Detail

	[SerializeField]
	private TweenPosition detailAnim;
	/// <summary>
	/// True while the detail panel is shown or being swapped; decides whether OpenDetail opens
	/// fresh or runs the swap coroutine.
	/// </summary>
	private bool detailOpen;
	
	[SerializeField]
	private UILabel reward;
	[SerializeField]
	private UILabel descriptionObjectif;
	[SerializeField]
	private UILabel progressObjectif;

    [SerializeField]
    private GameObject dollar_Icon;
    [SerializeField]
    private GameObject rDollar_Icon;
    [SerializeField]
    private GameObject amplus_Icon;
    [SerializeField]
    private GameObject amcoins_Icon;

	[SerializeField]
	private TweenHeight backgroundDetailTween;

	[SerializeField]
	private TweenHeight effetDetailTween;

	[SerializeField]
	private GameObject guidedTourButton;

	#endregion

	#region Tuto

	[SerializeField]
	GameObject handTuto;

	/// <summary>
	/// True when the first received agenda is a tutorial; disables the nearest-page snapping in
	/// OnObjectifDragFinished.
	/// </summary>
	private bool TutoState;

	/// <summary>
	/// Agenda ids whose unfinished tutorial objectives get a guided-tour button on click.
	/// </summary>
	private static readonly int[] guidedAgendas = new int[] {1, 2, 3, 4, 5, 6};

	/// <summary>
	/// Set when the last tutorial objective is completed, so the next list result opens the drawer
	/// if it is closed; cleared after every list result.
	/// </summary>
	private bool autoOpenTutoAgenda;

    #endregion

    #region PopupValidationAgenda

    [SerializeField]
    private GameObject PopupValidationAgenda;

    #endregion

    #region Nombre Objectif

    [SerializeField]
    private GameObject CountPastille;
	/// <summary>
	/// Number of unfinished objectives in the tutorial agenda, shown on CountPastille; recomputed
	/// from each list result and decremented on each completion event.
	/// </summary>
	private int objectiveCount;

	#endregion

	#region Audio
	[FMODUnity.EventRefAttribute]
	public string OpenSlideSoundEventName;
	[FMODUnity.EventRefAttribute]
	public string CloseSlideSoundEventName;
	#endregion

	#endregion

	/// <summary>
	/// Last AgendaUpdater that ran Start; assigned there with no check for an existing instance.
	/// </summary>
	public static AgendaUpdater instance;

	#region Start

	/// <summary>
	/// Order here matters: handTutoCoroutine must exist before any ResetHandTuto call stops it, and
	/// objectifs must be created before the list callback can call Unpopulate.
	/// </summary>
	public void Start()
	{
		instance = this; 

		// 4:3 OVERWRITE 
		if(AMTools.CloseEnoughForMe(transform.GetComponentInParent<Camera>().aspect, 1.3333334f, 0.1f))
		{
			// Only the y range of the hand and shadow tweens is doubled, so on screens near 4:3
			// the pointing motion travels twice as far vertically.
			this.handTuto.transform.Find("Main").GetComponent<TweenPosition>().from.y *= 2;
			this.handTuto.transform.Find("Main").GetComponent<TweenPosition>().to.y *= 2;
			this.handTuto.transform.Find("Ombre").GetComponent<TweenPosition>().from.y *= 2;
			this.handTuto.transform.Find("Ombre").GetComponent<TweenPosition>().to.y *= 2;
		}

		// Creates the enumerator without starting it; ResetHandTuto and the list callback pass it
		// to StopCoroutine, so it must be non-null from here on.
		handTutoCoroutine = ShowHandTuto(this.handTuto.transform.Find("Main"), this.handTuto.transform.Find("Ombre"), this.handTuto.transform.Find("Main/ClickEffect"));

		AM.API.Agenda.OnAgendaAchievementListRequestFinished += OnAgendaAchievementListRequestFinished;

		scrollView.onDragFinished += OnDragFinished;
		scrollViewObjectifs.onDragFinished += OnObjectifDragFinished;

		// GetComponentsInChildren also returns scrollViewObjectifs itself, in addition to each
		// nested page scroll view.
		foreach(UIScrollView scrollviewChange in scrollViewObjectifs.transform.GetComponentsInChildren<UIScrollView>())
		{
			scrollviewChange.onDragFinished += OnObjectifDragFinished;
		}

		// The drawer starts on the first page; UpdatePatches reads this reference when scrolling
		// stops.
		currentPage = scrollViewObjectifs.transform.GetChild(0).gameObject;

		objectifs = new List<GameObject>();

		// The list is requested before the completion event is subscribed; the list result is
		// delivered to the handler subscribed above.
		AM.API.Agenda.RequestAgendaAchievementList();
		AM.API.Agenda.OnRequestEndedAgendaFinished += AM_API_Agenda_OnRequestEndedAgendaFinished;

		scrollViewObjectifs.onStoppedMoving += UpdatePatches;
	}

	/// <summary>
	/// Snaps the paged list to the page nearest the current scroll offset once the user lets go,
	/// outside tutorial mode.
	/// </summary>
	private void OnObjectifDragFinished()
	{
		Debug.Log("Drag Finished");
		if(!TutoState)
		{
			UIScrollView[] allScrollViews = scrollViewObjectifs.transform.GetComponentsInChildren<UIScrollView>();

			float minDistance = 100000000f;
			GameObject nearest = null;

			// The container moves opposite to its content, so the negated local position is the
			// content coordinate now at the view's origin; the page whose local position is
			// closest to it is the one in view.
			Vector3 distFromZero = scrollViewObjectifs.transform.localPosition*-1;

			foreach(UIScrollView o in allScrollViews)
			{
				// Skips the container itself, which is among the components returned, so only
				// pages are candidates.
				if(o != scrollViewObjectifs)
				{
					float d = Vector3.Distance(o.transform.localPosition, distFromZero);
					if(d < minDistance)
					{
						minDistance = d;
						nearest = o.gameObject;
					}
				}
			}

			if(nearest != null)
			{
				Debug.Log("Nearest:"+nearest);
				currentPage = nearest;
				// Springs horizontally to the chosen page and keeps the current y. Example: a page
				// at x = 640 gives a target x of -640.
				SpringPanel.Begin(scrollViewObjectifs.gameObject, new Vector3(-nearest.transform.localPosition.x, scrollViewObjectifs.transform.localPosition.y), 10f);
			}
		}
	}

    /// <summary>
    /// Handles a completed objective: updates the tutorial counter, refreshes resources and the
    /// agenda list, and shows the completion popup for the first objective in the event.
    /// </summary>
    private void AM_API_Agenda_OnRequestEndedAgendaFinished(AchievementDone achievement)
    {
        if (achievement.status == 1 && achievement.objective.Length > 0)
        {
			objectiveCount--;
			// When the count reaches zero, the badge label is left as is and the drawer is flagged
			// to open on the next list result. Example: count 1 becomes 0 and sets
			// autoOpenTutoAgenda; count 3 becomes 2 and the badge shows "2".
			if(objectiveCount == 0)
			{
				autoOpenTutoAgenda = true;
				Debug.Log("Requesting again agenda");
			}
			else if(objectiveCount+1 > 0)
			{
				CountPastille.GetComponentInChildren<UILabel>().text = objectiveCount.ToString();
			}

			// The list re-request rebuilds the pages and, in tutorial mode, recounts
			// objectiveCount from server data, correcting the local decrement.
			AM.API.Finance.RequestResources();
			AM.API.Agenda.RequestAgendaAchievementList();

            // SHOW POPUP VALIDATION OBJECTIF
            PopupValidationAgenda.GetComponent<UITweener>().PlayForward();
            PopupValidationAgenda.transform.Find("Content").GetComponent<UILabel>().text = achievement.objective[0].label;

            UILabel endAgendaReward = PopupValidationAgenda.transform.Find("Separation/Reward").GetComponent<UILabel>();
			GameObject DollarsIcon = PopupValidationAgenda.transform.Find("Separation/Reward/Dollar_Icon").gameObject;
			GameObject R_DollarsIcon = PopupValidationAgenda.transform.Find("Separation/Reward/R_Dollar_Icon").gameObject;
			GameObject AMplusIcon = PopupValidationAgenda.transform.Find("Separation/Reward/AM+_Icon").gameObject;
			GameObject AMCoinsIcon = PopupValidationAgenda.transform.Find("Separation/Reward/AMC_Icon").gameObject;

			// Each case shows at most one currency icon; the carac types show none, shrink the
			// label to a fixed width (668 in HD, 334 otherwise) and append a localized uppercase
			// suffix. Any other type leaves icons, width and recompenseText as the last call set
			// them.
			switch (achievement.objective [0].rewardType) 
			{
			case "dollar":
				Debug.Log ("DOLLAR TYPE");
                DollarsIcon.SetActive(true);
                R_DollarsIcon.SetActive(false);
                AMplusIcon.SetActive(false);
                AMCoinsIcon.SetActive(false);
                endAgendaReward.overflowMethod = UILabel.Overflow.ResizeFreely;
				recompenseText = String.Empty;
				break;
			case "researchDollar":
                DollarsIcon.SetActive(false);
                R_DollarsIcon.SetActive(true);
                AMplusIcon.SetActive(false);
                AMCoinsIcon.SetActive(false);
                endAgendaReward.overflowMethod = UILabel.Overflow.ResizeFreely;
                recompenseText = String.Empty;
				break;
			case "amcoin":
                DollarsIcon.SetActive(false);
                R_DollarsIcon.SetActive(false);
                AMplusIcon.SetActive(false);
                AMCoinsIcon.SetActive(true);
                endAgendaReward.overflowMethod = UILabel.Overflow.ResizeFreely;
                recompenseText = String.Empty;
				break;
			case "amplusMonthly":
                DollarsIcon.SetActive(false);
                R_DollarsIcon.SetActive(false);
                AMplusIcon.SetActive(true);
                AMCoinsIcon.SetActive(false);
                endAgendaReward.overflowMethod = UILabel.Overflow.ResizeFreely;
                recompenseText = String.Empty;
				break;
			case "caracShort":
                DollarsIcon.SetActive(false);
                R_DollarsIcon.SetActive(false);
                AMplusIcon.SetActive(false);
                AMCoinsIcon.SetActive(false);
                endAgendaReward.overflowMethod = UILabel.Overflow.ShrinkContent;
				endAgendaReward.width = AMTools.isHD ? 668 : 334;
				recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward2").ToUpperInvariant();
				break;
			case "caracLong":
                DollarsIcon.SetActive(false);
                R_DollarsIcon.SetActive(false);
                AMplusIcon.SetActive(false);
                AMCoinsIcon.SetActive(false);
                endAgendaReward.overflowMethod = UILabel.Overflow.ShrinkContent;
                endAgendaReward.width = AMTools.isHD ? 668 : 334;
				recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward3").ToUpperInvariant();
				break;
			case "caracEco":
                DollarsIcon.SetActive(false);
                R_DollarsIcon.SetActive(false);
                AMplusIcon.SetActive(false);
                AMCoinsIcon.SetActive(false);
                endAgendaReward.overflowMethod = UILabel.Overflow.ShrinkContent;
                endAgendaReward.width = AMTools.isHD ? 668 : 334;
				recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward4").ToUpperInvariant();
				break;
			case "caracFirst":
                DollarsIcon.SetActive(false);
                R_DollarsIcon.SetActive(false);
                AMplusIcon.SetActive(false);
                AMCoinsIcon.SetActive(false);
                endAgendaReward.overflowMethod = UILabel.Overflow.ShrinkContent;
                endAgendaReward.width = AMTools.isHD ? 668 : 334;
				recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward5").ToUpperInvariant();
				break;
			}

			// The label reads as the localized prefix, the amount formatted with space separators,
			// then the suffix chosen above.
			endAgendaReward.text = ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward") + AMTools.FormatNumberWithSpace(achievement.objective [0].rewardAmount, false, false) + recompenseText;
        }
    }

    /// <summary>
    /// Collapses the completion popup by reversing the tween that showed it.
    /// </summary>
    public void CloseEndedAgenda()
    {
        PopupValidationAgenda.GetComponent<UITweener>().PlayReverse();
    }

    #endregion

    #region PanelLastEvents Methods

    /// <summary>
    /// Toggles the drawer. Closing hides the hand, loader and detail, then springs to the rest
    /// height; opening clears the objectives, resets to the first page, requests fresh data through
    /// SwitchLanguette and springs up.
    /// </summary>
    public void OpenDrawer()
	{
		Debug.Log ("plop");
		if(isOpened)
		{
            AudioManager.Instance.PlayOneShot(CloseSlideSoundEventName);

			if(handTuto.activeSelf == true)
			{
				ResetHandTuto();
				handTuto.SetActive(false);
				handTuto.GetComponent<UIAnchor>().enabled = true;
			}

			if(indicator != null)
			{
				AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
			}

			if(detailOpen == true)
			{
				CloseDetail();
			}

			isOpened = false;
			SwitchLanguette(isOpened);


			// The closed rest height is -30 while the custom 16:9 state is active, and 0
			// otherwise.
			if(specialState)
			{
				SpringPanel.Begin(this.gameObject, new Vector3(0f, -30, 0f), 10f);
			}
			else
			{
				SpringPanel.Begin(this.gameObject, new Vector3(0f, 0f, 0f), 10f);
			}
		}
		else
		{
			AudioManager.Instance.PlayOneShot(OpenSlideSoundEventName);

			isOpened = true;
			// Old objectives are destroyed before the request is sent, so the list stays empty
			// until the callback rebuilds it.
			Unpopulate();

			currentPage = scrollViewObjectifs.transform.GetChild(0).gameObject;
			scrollViewObjectifs.GetComponent<UICenterOnChild>().CenterOn(currentPage.transform);
			UpdatePatches();

			SwitchLanguette(isOpened);
			// Open heights are doubled in HD: 976 instead of 488 for the drawer and -298 instead
			// of -149 for the waiting list.
			SpringPanel.Begin(this.gameObject, new Vector3(0, AMTools.isHD ? 976f : 488f, 0), 10f);
			SpringPanel.Begin(this.transform.Find("DrawerBackground/BackgroundList/WaitingList").gameObject, new Vector3(0f, AMTools.isHD ? -298f : -149f, 0f), 10f);
			// Sets the first page's local position to zero directly after asking UICenterOnChild
			// to center on it.
			currentPage.transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// DestroyImmediate removes the instances in the same frame, so a grid reposition in the same
	/// frame no longer counts them.
	/// </summary>
	private void Unpopulate()
	{
		for(int i = 0; i < objectifs.Count; i++)
		{
			DestroyImmediate(objectifs[i]);
		}
		objectifs.Clear();
	}

	/// <summary>
	/// Marks the dot whose name equals the current page number as full and every other dot as
	/// empty; a dot or page name that is not an integer throws from int.Parse.
	/// </summary>
	private void UpdatePatches()
	{
		int currentPageNumber = int.Parse(currentPage.name);
		foreach(Transform t in patches)
		{
			if(int.Parse(t.name) == currentPageNumber)
			{
				t.GetComponent<UISprite>().spriteName = "pastille_pleine";
			}
			else
			{
				t.GetComponent<UISprite>().spriteName = "pastille_vide";
			}
		}
	}

	/// <summary>
	/// Moves one page right while the page number is below 4, so pages 0 to 4 are reachable; it
	/// assumes a page's name matches its sibling index.
	/// </summary>
	public void GoRight()
	{
		int pageNumber = int.Parse(currentPage.name);
		if(pageNumber < 4)
		{	
			currentPage = scrollViewObjectifs.transform.GetChild(pageNumber+1).gameObject;
			scrollViewObjectifs.GetComponent<UICenterOnChild>().CenterOn(currentPage.transform);
			UpdatePatches();
		}
	}

	/// <summary>
	/// Moves one page left down to page 0, with the same name-equals-index assumption as GoRight.
	/// </summary>
	public void GoLeft()
	{
		int pageNumber = int.Parse(currentPage.name);
		if(pageNumber > 0)
		{	
			currentPage = scrollViewObjectifs.transform.GetChild(pageNumber-1).gameObject;
			scrollViewObjectifs.GetComponent<UICenterOnChild>().CenterOn(currentPage.transform);
			UpdatePatches();
		}
	}

	/// <summary>
	/// Shows the detail panel for an objective. When it is closed, the content is set and it slides
	/// in over 0.5 s; when it is already open, the coroutine slides it out and back in with the new
	/// content.
	/// </summary>
	public void OpenDetail(string description, string reward, string progress, string rewardType)
	{
		if(detailOpen == false)
		{
			AudioManager.Instance.PlayOneShot(OpenSlideSoundEventName);

			SwitchRewardType(rewardType);
			// SwitchRewardType runs first because it sets recompenseText, which is appended here.
			this.reward.text = reward +  recompenseText;
			this.descriptionObjectif.text = description;
			this.progressObjectif.text = progress;
			detailOpen = true;
			this.detailAnim.duration = 0.5f;
			detailAnim.PlayForward();
		}
		else
		{
			StartCoroutine(ChangeDetailRoutine(description, reward, progress, rewardType));
		}
	}

	/// <summary>
	/// Always plays the close sound and reverses the slide, even if the panel is already closed;
	/// OnDragFinished relies on this when it calls it unconditionally.
	/// </summary>
	public void CloseDetail()
	{
		AudioManager.Instance.PlayOneShot(CloseSlideSoundEventName);

		this.detailOpen = false;
		this.detailAnim.duration = 0.5f;
		detailAnim.PlayReverse();
	}

    #endregion

    #region Helpers

	/// <summary>
	/// Sets the detail panel's icons, overflow, width and recompenseText in the same way the
	/// completion popup handler does for its own label; an unknown type changes nothing.
	/// </summary>
	private void SwitchRewardType(string rewardType)
    {
        switch (rewardType)
        {
            case "dollar":
                Debug.Log("DOLLAR TYPE");
                dollar_Icon.SetActive(true);
                rDollar_Icon.SetActive(false);
                amplus_Icon.SetActive(false);
                amcoins_Icon.SetActive(false);
                reward.overflowMethod = UILabel.Overflow.ResizeFreely;
                recompenseText = String.Empty;
                break;
			case "researchDollar":
                dollar_Icon.SetActive(false);
                rDollar_Icon.SetActive(true);
                amplus_Icon.SetActive(false);
                amcoins_Icon.SetActive(false);
                reward.overflowMethod = UILabel.Overflow.ResizeFreely;
                recompenseText = String.Empty;
                break;
            case "amcoin":
                dollar_Icon.SetActive(false);
                rDollar_Icon.SetActive(false);
                amplus_Icon.SetActive(false);
                amcoins_Icon.SetActive(true);
                reward.overflowMethod = UILabel.Overflow.ResizeFreely;
                recompenseText = String.Empty;
                break;
            case "amplusMonthly":
                dollar_Icon.SetActive(false);
                rDollar_Icon.SetActive(false);
                amplus_Icon.SetActive(true);
                amcoins_Icon.SetActive(false);
                reward.overflowMethod = UILabel.Overflow.ResizeFreely;
                recompenseText = String.Empty;
                break;
			case "caracShort":
                dollar_Icon.SetActive(false);
                rDollar_Icon.SetActive(false);
                amplus_Icon.SetActive(false);
                amcoins_Icon.SetActive(false);
                reward.overflowMethod = UILabel.Overflow.ShrinkContent;
                reward.width = AMTools.isHD ? 668 : 334;
                recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward2").ToUpperInvariant();
				break;
			case "caracLong":
                dollar_Icon.SetActive(false);
                rDollar_Icon.SetActive(false);
                amplus_Icon.SetActive(false);
                amcoins_Icon.SetActive(false);
                reward.overflowMethod = UILabel.Overflow.ShrinkContent;
                reward.width = AMTools.isHD ? 668 : 334;
                recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward3").ToUpperInvariant();
				break;
			case "caracEco":
                dollar_Icon.SetActive(false);
                rDollar_Icon.SetActive(false);
                amplus_Icon.SetActive(false);
                amcoins_Icon.SetActive(false);
                reward.overflowMethod = UILabel.Overflow.ShrinkContent;
                reward.width = AMTools.isHD ? 668 : 334;
                recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward4").ToUpperInvariant();
				break;
			case "caracFirst":
                dollar_Icon.SetActive(false);
                rDollar_Icon.SetActive(false);
                amplus_Icon.SetActive(false);
                amcoins_Icon.SetActive(false);
                reward.overflowMethod = UILabel.Overflow.ShrinkContent;
                reward.width = AMTools.isHD ? 668 : 334;
                recompenseText = " " + ScriptLocalization.Get("MenuRoot/AnchorAgenda/PanelLastsEvents/Sprite/Separation/Reward5").ToUpperInvariant();
				break;
			default:
                break;
		}
	}

	#endregion

	#region Coroutines

	/// <summary>
	/// Swaps the contents of an open detail panel: it slides out over 0.2 s, updates the text, then
	/// slides back in.
	/// </summary>
	IEnumerator ChangeDetailRoutine(string description, string reward, string progress, string rewardType)
	{
		// Any click that reaches this swap also records the first-time hand tutorial as done and
		// hides the hand.
		DisableHandTuto();
		// detailOpen stays true across the swap, so a new OpenDetail during the wait starts
		// another swap instead of a fresh open.
		detailOpen = true; 
		// The 0.2 s duration stays in effect for the forward play below; the next open or close
		// from OpenDetail or CloseDetail sets it back to 0.5 s.
		this.detailAnim.duration = 0.2f;
		this.detailAnim.PlayReverse();
		yield return new WaitForSeconds(this.detailAnim.duration);

		SwitchRewardType(rewardType);
		this.reward.text = reward + recompenseText;
		this.descriptionObjectif.text = description;
		this.progressObjectif.text = progress;
		AudioManager.Instance.PlayOneShot(OpenSlideSoundEventName);
		this.detailAnim.PlayForward();
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// Rebuilds every page from a list result: it picks tutorial or normal mode from the first
	/// agenda, creates and sorts objective prefabs, wires their click handlers, removes the loader
	/// and decides whether the pointing hand runs.
	/// </summary>
	private void OnAgendaAchievementListRequestFinished (Agendas agendas)
	{
        Unpopulate();
        Debug.Log("Get Achievments List : " + agendas.agendasList.Length);

		// Named references handed to AMTools.CallBackFunction together with the rebuild lambda
		// below.
		Dictionary<string, System.Object> successParams = new Dictionary<string, System.Object>();
		successParams.Add("CountPastille", CountPastille);
		successParams.Add("scrollViewObjectifs", scrollViewObjectifs);
		successParams.Add("handTuto", handTuto);
		successParams.Add("handTutoCoroutine", handTutoCoroutine);

		AMTools.CallBackFunction<NullReferenceException>("AgendaUpdater.OnAgendaAchievementListRequestFinished", 
		                                                                    gameObject, successParams, () => {

			int PageMax = 0;

			// Tutorial mode depends only on the first agenda; its unfinished objectives set the
			// badge count, and paging is frozen by custom movement with a zero vector.
			if (agendas [0].agenda.isTuto)
			{
				CountPastille.SetActive(true);

				objectiveCount = agendas [0].agenda.achievementList.Where (ac => ac.isCompleted == false).Count ();
				CountPastille.GetComponentInChildren <UILabel> ().text = objectiveCount.ToString ();

				if (autoOpenTutoAgenda && isOpened == false)
				{
					OpenDrawer ();
				}
				
				TutoState = true;
				scrollViewObjectifs.movement = UIScrollView.Movement.Custom;
				scrollViewObjectifs.customMovement = Vector2.zero;
				bottom.SetActive (false);

				// Only one page is filled in tutorial mode, against five in normal mode, matching
				// the five pages GoRight allows.
				PageMax = 1;
            }
			else
			{
				CountPastille.SetActive(false);

				TutoState = false;
				scrollViewObjectifs.movement = UIScrollView.Movement.Horizontal;
				bottom.SetActive (true);
				
				PageMax = 5;
			}

			// Cleared on every result, so the auto-open request applies to the first list received
			// after the count reaches zero.
			autoOpenTutoAgenda = false;
			int pageAgenda = -1;
			for (int page = 0; page < PageMax; page ++)
			{
				if (agendas[page].agenda != null)
				{
					Transform childTransform = scrollViewObjectifs.transform.GetChild(page);
					UIGrid grid = childTransform.GetComponent<UIGrid>();

					Debug.Log("Agenda I: " + agendas[page].agenda.achievementList);
					// Objectives are created in displayOrder and named by that position; the grid
					// later orders them by each Objectif's sortOrder.
					List<Achievement> orderedChievements = agendas [page].agenda.achievementList.OrderBy(s => s.displayOrder).ToList();
					for (int i = 0; i < orderedChievements.Count; i++)
					{
						GameObject go = NGUITools.AddChild(childTransform.gameObject, prefabObjectif);
						go.name = i.ToString();

						go.GetComponent<Objectif>().Init(orderedChievements[i], agendas[page].agenda.isTuto, this);
						go.GetComponent<UIDragScrollView>().scrollView = scrollViewObjectifs;
						objectifs.Add(go);

						// The click delegate reads pageAgenda when clicked, not when created, so
						// the id it builds is the last agendaId assigned during this pass.
						// Example: agenda 2, index 3 gives the id "23".
						if(agendas[page].agenda.isTuto && orderedChievements[i].isCompleted == false && guidedAgendas.Contains(agendas[page].agenda.agendaId))
						{
							int indice = i;
							pageAgenda = agendas[page].agenda.agendaId;
							EventDelegate.Add(go.GetComponent<Objectif>().eventTrigger.onClick, delegate() {

								ShowGuidedTourButton(pageAgenda + indice.ToString());

							});
						}
						else
						{
							EventDelegate.Add(go.GetComponent<Objectif>().eventTrigger.onClick, HideGuidedTourButton);
						}
						
						// Until the FirstTimeAgenda preference exists, objectives on the first
						// page also get the hand-tutorial handler.
						if(!PlayerPrefs.HasKey("FirstTimeAgenda"))
						{
							if(page == 0)
							{
								go.GetComponent<Objectif>().AddHandTutoDel(this);
							}
						}
					}

					// Removing before adding keeps exactly one SortObjectifs subscription on each
					// grid across repeated list results.
					grid.onCustomSort -= SortObjectifs;
					grid.onCustomSort += SortObjectifs;

					grid.sorting = UIGrid.Sorting.Custom;
					grid.Reposition();
				}
			}

			if (indicator != null)
			{
				AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
			}

			// The hand loop restarts at step 1 only on first use, with the drawer open, in
			// tutorial mode, and when the last guided agenda seen had id 1.
			if(!PlayerPrefs.HasKey("FirstTimeAgenda") && isOpened == true && TutoState == true && pageAgenda == 1) // Active that for the first fime
			{
				handTuto.SetActive(true);
				
				// Stops the previous loop before replacing the enumerator; otherwise the old one
				// would keep running and could no longer be stopped.
				StopCoroutine(handTutoCoroutine);
				animationStep = 1;
				handTutoCoroutine = ShowHandTuto(handTuto.transform.Find("Main"), handTuto.transform.Find("Ombre"), handTuto.transform.Find("Main/ClickEffect"));
				StartCoroutine(handTutoCoroutine);
			}
			else
			{
				handTuto.SetActive(false);
			}
		} );
	}

	/// <summary>
	/// Orders objectives by ascending sortOrder and never returns 0: when two values are equal, it
	/// reports x before y.
	/// </summary>
	private int SortObjectifs(Transform x, Transform y)
	{
		Objectif ob1 = x.GetComponent<Objectif>();
		Objectif ob2 = y.GetComponent<Objectif>();

		if(ob1.sortOrder > ob2.sortOrder)
			return 1;
		else
			return -1;
	}

	/// <summary>
	/// Writing the preference turns the first-time hand tutorial off for all later list results,
	/// then stops and hides the hand.
	/// </summary>
	public void DisableHandTuto()
	{
		PlayerPrefs.SetString("FirstTimeAgenda", "Done");
		
		ResetHandTuto();
		handTuto.SetActive(false);
	}

	/// <summary>
	/// When a popup is already open, the guided-tour button is hidden instead of shown.
	/// </summary>
	private void ShowGuidedTourButton(string id)
	{
		if(!AMPopupManager.isPopupOpen)
		{
			StartCoroutine(ShowGuidedTourButtonRoutine(id));
		}
		else
		{
			HideGuidedTourButton();
		}
	}
	
	/// <summary>
	/// Expands the detail background, binds the button to start the guided tour with this id, waits
	/// for the expansion, then moves the hand loop to step 2 next to the button and shows it.
	/// </summary>
	IEnumerator ShowGuidedTourButtonRoutine(string id)
	{
		this.backgroundDetailTween.PlayForward();
		this.effetDetailTween.PlayForward();

		// Clearing first leaves only the handler for this id, since the same button is reused for
		// every guided objective.
		guidedTourButton.GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(guidedTourButton.GetComponent<UIEventTrigger>().onClick, delegate() {
			
			GuidedTourManager.instance.StartGuidedTour(this, id);
			
		});

		yield return new WaitForSeconds(backgroundDetailTween.duration);

		// ResetHandTuto stops the current loop, so setting animationStep and starting a new
		// enumerator is needed to resume the hand at the button.
		this.ResetHandTuto();
		animationStep = 2;
		handTutoCoroutine = ShowHandTuto(handTuto.transform.Find("Main"), handTuto.transform.Find("Ombre"), handTuto.transform.Find("Main/ClickEffect"));
		StartCoroutine(handTutoCoroutine);

		guidedTourButton.SetActive(true);
	}

	/// <summary>
	/// Hides the guided-tour button and collapses the expanded detail background.
	/// </summary>
	private void HideGuidedTourButton()
	{
		guidedTourButton.SetActive(false);
		this.backgroundDetailTween.PlayReverse();
		this.effetDetailTween.PlayReverse();
	}
	
	#region CoroutinesAndHandTutoFunctions
	
	/// <summary>
	/// The running hand loop; ShowHandTuto replaces it with a new enumerator on each cycle so
	/// StopCoroutine on this field always targets the live one.
	/// </summary>
	IEnumerator handTutoCoroutine;
	/// <summary>
	/// Selects where the hand points: 1 is its default free position, 2 is anchored to the
	/// guided-tour button; any other value makes ShowHandTuto end at once.
	/// </summary>
	private int animationStep = 1;
	
	/// <summary>
	/// Stops the loop and puts every hand tween back at its start; PlayForward before
	/// ResetToBeginning sets the tween direction to forward before snapping to the start.
	/// </summary>
	private void ResetHandTuto()
	{
		StopCoroutine(handTutoCoroutine);
		this.handTuto.transform.Find("Main").GetComponent<TweenPosition>().PlayForward();
		this.handTuto.transform.Find("Main").GetComponent<TweenPosition>().ResetToBeginning();
		
		this.handTuto.transform.Find("Ombre").GetComponent<TweenPosition>().PlayForward();
		this.handTuto.transform.Find("Ombre").GetComponent<TweenPosition>().ResetToBeginning();
		
		this.handTuto.transform.Find("Main/ClickEffect").GetComponent<TweenScale>().ResetToBeginning();
		this.handTuto.transform.Find("Main/ClickEffect").GetComponent<TweenAlpha>().ResetToBeginning();
	}
	
	/// <summary>
	/// One cycle of the pointing hand (move in, click pulse, move back), after which it starts a
	/// fresh copy of itself, so it repeats until ResetHandTuto stops it.
	/// </summary>
	private IEnumerator ShowHandTuto(Transform hand, Transform ombre, Transform clickEffect)
	{
		if (animationStep == 1)
		{
			UIAnchor anchor = hand.parent.GetComponent<UIAnchor>();
			
			// Step 1 detaches the hand's anchor and clears its offset, so it sits at its
			// unanchored position.
			anchor.container = null;
			anchor.pixelOffset = Vector2.zero;

			
			clickEffect.GetComponent<TweenScale>().ResetToBeginning();
			clickEffect.GetComponent<TweenAlpha>().ResetToBeginning();
			
			hand.GetComponent<TweenPosition>().PlayForward();
			ombre.GetComponent<TweenPosition>().PlayForward();
			// Each wait adds 0.1 s to the tween duration so the next phase starts only after the
			// previous one has finished.
			yield return new WaitForSeconds(hand.GetComponent<TweenPosition>().duration + 0.1f);
			
			clickEffect.GetComponent<TweenScale>().PlayForward();
			clickEffect.GetComponent<TweenAlpha>().PlayForward();
			yield return new WaitForSeconds(clickEffect.GetComponent<TweenScale>().duration + 0.1f);
			
			hand.GetComponent<TweenPosition>().PlayReverse();
			ombre.GetComponent<TweenPosition>().PlayReverse();
			yield return new WaitForSeconds(hand.GetComponent<TweenPosition>().duration);
			
			StopCoroutine(handTutoCoroutine);
			handTutoCoroutine = ShowHandTuto(hand, ombre, clickEffect);
			StartCoroutine(handTutoCoroutine);
		}
		else if (animationStep == 2)
		{
			UIAnchor anchor = hand.parent.GetComponent<UIAnchor>();

			// Step 2 anchors the hand to the guided-tour button, with offsets chosen by aspect
			// ratio and HD.
			anchor.container = guidedTourButton;

			// 4:3 OVERWRITE
			if(AMTools.CloseEnoughForMe(transform.GetComponentInParent<Camera>().aspect, 1.3333334f, 0.1f))
			{
				if(AMTools.isHD)
				{
					anchor.pixelOffset = new Vector2(-140f, 60);
				}
				else
				{
					anchor.pixelOffset = new Vector2(-115f, 35f);
				}
			}
			else
			{
				anchor.pixelOffset = new Vector2(-115f, -14);
			}

			
			clickEffect.GetComponent<TweenScale>().ResetToBeginning();
			clickEffect.GetComponent<TweenAlpha>().ResetToBeginning();
			
			hand.GetComponent<TweenPosition>().PlayForward();
			ombre.GetComponent<TweenPosition>().PlayForward();
			yield return new WaitForSeconds(hand.GetComponent<TweenPosition>().duration + 0.1f);
			
			clickEffect.GetComponent<TweenScale>().PlayForward();
			clickEffect.GetComponent<TweenAlpha>().PlayForward();
			yield return new WaitForSeconds(clickEffect.GetComponent<TweenScale>().duration + 0.1f);
			
			hand.GetComponent<TweenPosition>().PlayReverse();
			ombre.GetComponent<TweenPosition>().PlayReverse();
			yield return new WaitForSeconds(hand.GetComponent<TweenPosition>().duration);
			
			StopCoroutine(handTutoCoroutine);
			handTutoCoroutine = ShowHandTuto(hand, ombre, clickEffect);
			StartCoroutine(handTutoCoroutine);
		}
	}
	
	#endregion

    /// <summary>
    /// Snaps the drawer after a manual drag: above zero and past a third of BackgroundWidget's
    /// width it opens, otherwise it closes. Example: width 900 gives a 300 threshold, so a release
    /// at y = 250 closes.
    /// </summary>
    private void OnDragFinished()
    {
		if(transform.localPosition.y > 0)
		{ 
			if(transform.localPosition.y > (BackgroundWidget.width/3))
			{
				isOpened = true;
				// This open path clears the objectives and requests data through SwitchLanguette,
				// but unlike OpenDrawer it does not reset the page or spring the waiting list.
				Unpopulate();
                
				SwitchLanguette(isOpened);
				SpringPanel.Begin(this.gameObject, new Vector3(0, AMTools.isHD ? 976f : 488f, 0), 10f);
			}
			else
			{
				if(handTuto.activeSelf == true)
				{
					ResetHandTuto();
					handTuto.SetActive(false);
					handTuto.GetComponent<UIAnchor>().enabled = true;
				}

				isOpened = false;
				if(indicator != null)
				{
					AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
				}

				// Called without checking detailOpen, so the close sound plays on every
				// snap-closed, whether or not the detail panel was open.
				CloseDetail();
				SwitchLanguette(isOpened);

				if(specialState)
				{
					SpringPanel.Begin(this.gameObject, new Vector3(0f, -30, 0f), 10f);
				}
				else
				{
					SpringPanel.Begin(this.gameObject, new Vector3(0f, 0f, 0f), 10f);
				}
			}
		}
		else
		{
			if(handTuto.activeSelf == true)
			{

				ResetHandTuto();
				handTuto.SetActive(false);
				handTuto.GetComponent<UIAnchor>().enabled = true;
			}

			isOpened = false;
			if(indicator != null)
			{
				AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
			}

			CloseDetail();
			SwitchLanguette(isOpened);

			if(specialState)
			{
				SpringPanel.Begin(this.gameObject, new Vector3(0f, -30, 0f), 10f);
			}
			else
			{
				SpringPanel.Begin(this.gameObject, new Vector3(0f, 0f, 0f), 10f);
			}

		}
    }

	/// <summary>
	/// A true argument means the drawer has just opened: the tab tween plays forward, the list is
	/// requested and a loader is spawned if none exists; false only reverses the tab tween.
	/// </summary>
	private void SwitchLanguette(bool hide)
	{
		if(hide)
		{
			tweenPositionLanguette.PlayForward();   

			AM.API.Agenda.RequestAgendaAchievementList();      
			if(indicator == null)
			{
				indicator = AMTools.SpawnLoadingPrefab(prefabLoading, this.transform.Find("DrawerBackground").gameObject, 1f, 12000); 
			}
		}
		else
		{
			tweenPositionLanguette.PlayReverse();
		}		
	}
	
	/// <summary>
	/// Restarts and plays forward every tweener on this object in the given group.
	/// </summary>
	public void HideLanguette(int groupTween)
	{
		UITweener[] ListOfTween = GetComponents<UITweener>();
		
		
		foreach (UITweener Component in ListOfTween)
		{
			if(Component.tweenGroup == groupTween)
			{
				Component.ResetToBeginning();
				Component.PlayForward();
			}
		}
	}

	/// <summary>
	/// Plays the group's tweeners in reverse and can open the drawer afterwards; the wait uses the
	/// duration of the last matching tweener, or 0 if none match.
	/// </summary>
	public void DisplayLanguette(int groupTween, bool OpenDrawerAfter)
	{
		float waitDuration = 0f;
		UITweener[] ListOfTween = GetComponents<UITweener>();
		
		
		foreach (UITweener Component in ListOfTween)
		{
			if(Component.tweenGroup == groupTween)
			{
				Component.ResetToBeginning();
				Component.PlayReverse();
				waitDuration = Component.duration;
			}
		}
		
		if(OpenDrawerAfter)
		{
			StartCoroutine(LateOpenDrawer(waitDuration));
		}
	}

	IEnumerator LateOpenDrawer(float waitDuration)
	{
		yield return new WaitForSeconds(waitDuration);

		OpenDrawer();
	}



    /// <summary>
    /// Removes the handlers added in Start to the agenda API events and to the drag-end events of
    /// the two main scroll views.
    /// </summary>
    private void OnDestroy()
    {
		AM.API.Agenda.OnAgendaAchievementListRequestFinished -= OnAgendaAchievementListRequestFinished;

		scrollView.onDragFinished -= OnDragFinished;
		scrollViewObjectifs.onDragFinished -= OnObjectifDragFinished;
		AM.API.Agenda.OnRequestEndedAgendaFinished -= AM_API_Agenda_OnRequestEndedAgendaFinished;
    }

	/// <summary>
	/// Only on non-HD screens near 16:9: the group-2 tweens play forward and specialState is set,
	/// which moves the closed rest position to y = -30; an open drawer also reverses its tab tween.
	/// </summary>
	public void ShouldBeInCustomState()
	{
		// 16:9 OVERWRITE 
		if (AMTools.CloseEnoughForMe(transform.GetComponentInParent<Camera>().aspect, 1.7777778f, 0.1f) && AMTools.isHD == false)
		{
			if(isOpened)
			{
				tweenPositionLanguette.PlayReverse();
			}

			UITweener[] ListOfTween = GetComponents<UITweener>();
			
			
			foreach (UITweener Component in ListOfTween)
			{
				if(Component.tweenGroup == 2)
				{
					specialState = true;
					Component.PlayForward();
				}
			}
		}
	}

	/// <summary>
	/// Reverses the group-2 tweens and clears specialState under the same aspect and HD check, so
	/// the drawer closes back to y = 0.
	/// </summary>
	public void ShouldGoBackFromCustomState()
	{
		// 16:9 OVERWRITE 
		if (AMTools.CloseEnoughForMe(transform.GetComponentInParent<Camera>().aspect, 1.7777778f, 0.1f) && AMTools.isHD == false)
		{
			UITweener[] ListOfTween = GetComponents<UITweener>();

			foreach (UITweener Component in ListOfTween)
			{
				if(Component.tweenGroup == 2)
				{
					specialState = false;
					Component.PlayReverse();
				}
			}
		}
	}
    #endregion
}
