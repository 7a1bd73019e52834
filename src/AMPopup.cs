/*
 * Builds popups that slide between three positions through a required PopupMovement component, and
 * divides their content into categories where only one is shown at a time. Init or InitWithParams
 * caches the HamburgerMenu and PopupMovement components, then SetParameters links the mover,
 * places the popup, and picks a scale from the camera aspect. Each AMPopupCat writes to its
 * parent's shared loading indicator and closes its sibling categories when displayed.
 * AMPopupLegacy destroys its root panel either at once or after the forward tween has had time to
 * play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(PopupMovement))]
public partial class AMPopup : MonoBehaviour, I_AMPopup
{
	//Public variables and Enums
	public GameObject RootPanel							= null;
	/// <summary>
	/// Forward is 1, Middle is 0 and Backward is -1, and FOREGROUND is a second name for Middle, so
	/// both compare equal.
	/// </summary>
	public enum Position {Forward = 1, Middle = 0, Backward = -1, FOREGROUND = Middle};
	public Position PopupPosition;
	
	protected HamburgerMenu 	m_hbMenu 				= null;
	private PopupMovement 	m_pMovement				= null;
	
	public GameObject PrefabLoading;
	
	public bool 		_loading					= false;
	public bool 		_refresh					= false;
	public LoadingIndicator _indicator				= null;
	public GameObject 		_loadingContainer		= null;
	public bool ResponsibleForHisSize = true;

	///Categories
	public AMPopupCat[] popupCategories;
	
	/// <summary>
	/// SetParameters calls into m_pMovement, so the components must be cached before it runs.
	/// </summary>
	public virtual void Init()
	{
		m_hbMenu 		= GetComponent<HamburgerMenu>();
		m_pMovement   	= GetComponent<PopupMovement>();

		SetParameters();
	}
	
	
	public virtual void InitWithParams(Hashtable hash)
	{
		m_hbMenu 		= GetComponent<HamburgerMenu>();
		m_pMovement   	= GetComponent<PopupMovement>();

		SetParameters();
	}
	
	/// <summary>
	/// Without a HamburgerMenu, a screen taller than 640 pixels whose aspect matches none of 1.5,
	/// 4:3 or 16:11.25 gets scale 1.1; for example 16:9 at 1080 high gives 1.1, while 1.5 leaves
	/// the scale unchanged. With a HamburgerMenu the scale follows the aspect, so 16:9 gives 1.05.
	/// </summary>
	private void SetupSizeAndPosition() {
		Camera cam = GetComponentInParent<Camera>();

		Debug.Log("Camera ratio is :" + cam.aspect);

		if (!AMTools.CloseEnoughForMe (cam.aspect, 1.5f) && !AMTools.CloseEnoughForMe (cam.aspect, 4f / 3f) && !AMTools.CloseEnoughForMe (cam.aspect, 16f / 11.25f)
			&& (Screen.height > 640) && m_hbMenu == null) {
			transform.localScale = Vector3.one * 1.1f;
		}
		else if (m_hbMenu != null) {
			if (AMTools.CloseEnoughForMe (cam.aspect, 16f/9f)) {
				transform.localScale = Vector3.one * 1.05f;
			}
			else if (AMTools.CloseEnoughForMe (cam.aspect, 1.5f)) {
				transform.localScale = Vector3.one * 0.95f;
			}
			else if (AMTools.CloseEnoughForMe (cam.aspect, 4f/3f) || AMTools.CloseEnoughForMe (cam.aspect, 16f/11.25f)) {
				transform.localScale = Vector3.one * 0.90f;
			}
			else {
				transform.localScale = Vector3.one * 1.0f;
			}
		}

		if (ResponsibleForHisSize) {

			// Both ends of every TweenPosition get the same y, so these tweens never move the
			// popup vertically; the HD value is twice the other.
			TweenPosition[] tw = GetComponents<TweenPosition>();

			for (int index = 0; index < tw.Length; index++) {
				Vector3 fromVector = tw[index].from;
				Vector3 toVector = tw[index].to;

				fromVector.y = (AMTools.isHD ? -52 : -26);
				toVector.y = (AMTools.isHD ? -52 : -26);

				tw[index].from = fromVector;
				tw[index].to = toVector;
			}
		}
	}
	
	/// <summary>
	/// The HD position values are exactly twice the non-HD ones, matching the tween offsets set
	/// later.
	/// </summary>
	public virtual void SetParameters ()
	{
		m_pMovement.SetAMPopup(this);
		
		RootPanel = this.gameObject;
		
		if (ResponsibleForHisSize) {
			transform.localPosition 	= AMTools.isHD ? new Vector3(4096, 74, 0) : new Vector3(2048, 37, 0);
		}

		SetupSizeAndPosition ();
	}

	public virtual void StartAfterReset() {
	}
	
	public PopupMovement GetMoveScript()
	{
		return m_pMovement;
	}
	
	//OpenPopup
	public virtual void Open()
	{
		// From Backward or Forward this plays the matching movement, and from Middle it only keeps
		// the position.
		GoMiddle();
	}
	
	public virtual void Close()
	{
	}
	
	public virtual void Reset()
	{
	}
	
	//Going to Backward position
	public virtual void GoBackward()
	{
		if (PopupPosition == Position.Backward)
		{
			//do nothing
		}
		else if(PopupPosition == Position.Middle)
		{
			//move to backward
			m_pMovement.FromMidleToBackward();
		}
		
		PopupPosition = Position.Backward;
	}
	
	//Going to Forward position
	public virtual void GoForward()
	{
		if (PopupPosition == Position.Backward)
		{
			//do nothing
		}
		else if(PopupPosition == Position.Middle)
		{
			//move to forward
			m_pMovement.FromMidleToForward();
		}
		
		PopupPosition = Position.Forward;
	}
	
	//Going to middle position
	public virtual void GoMiddle()
	{
		// The movement is chosen from the position before the change, so PopupPosition must be
		// updated only after the call.
		if(PopupPosition == Position.Backward)
		{
			//move to middle
			m_pMovement.FromBackwardToMidle();
		}
		else if(PopupPosition == Position.Middle)
		{
			//do nothing
		}
		else if(PopupPosition == Position.Forward)
		{
			//go to middle
			m_pMovement.FromForwardToMidle();
		}
		
		PopupPosition = Position.Middle;
	}	
	
	public virtual void	HandleOnBadConnection(){ ErrorPopup.DisplayConnectionError(_retryAction); }
}

public partial class AMPopupCat : MonoBehaviour {
	public string 						categoryName;
	public GameObject 					rootObject;
	public AMPopup 						parent;
	public UIButton 					hamburgerMenuButton;
	public bool							isActive = false;

	public virtual void SetParams() {
	}

	/// <summary>
	/// A null parent keeps the parent assigned earlier. The loading indicator is stored on the
	/// parent, so it is spawned only once and then shared by every category of that popup.
	/// </summary>
	public virtual void Display(AMPopup parent, Hashtable catParams) {
		if (parent != null) {
			this.parent = parent;
		}

		isActive = true;

		if (this.parent._indicator == null) {
			this.parent._indicator = AMTools.SpawnLoadingPrefab(this.parent.PrefabLoading, this.parent.gameObject, 1.0f, 11000);
		}

		if (HamburgerMenu.instance != null) {
			HamburgerMenu.CloseHamburgerMenuIfNecessary();	
		}

		// SetParams runs first so that a subclass can prepare its data before the category is
		// shown and its listeners are added.
		SetParams();
		DisplayCategory();
	}

	public void DisplayCategory() {
		rootObject.SetActive(true);

		if (hamburgerMenuButton != null) {
			// animateChildrens is turned off only while SetState runs and then set back to true.
			hamburgerMenuButton.animateChildrens = false;
			hamburgerMenuButton.SetState(UIButtonColor.State.Disabled, true);
			hamburgerMenuButton.animateChildrens = true;
		}

		// Categories are matched by name, so any sibling with the same categoryName as this one
		// stays open.
		for (int i = 0; i < parent.popupCategories.Length; i++) {
			if (parent.popupCategories[i].categoryName != this.categoryName) {
				parent.popupCategories[i].CloseCategory();	
			}
		}

		AddListeners();
	}

	public virtual void CloseCategory() {
		// Deactivation happens only while the root is active in the hierarchy, but isActive, the
		// button state and RemoveListeners are reset every time.
		if (rootObject != null && rootObject.activeInHierarchy) {
			rootObject.SetActive(false);	
		}

		isActive = false;

		if (hamburgerMenuButton != null) {
			hamburgerMenuButton.animateChildrens = false;
			hamburgerMenuButton.SetState(UIButtonColor.State.Normal, false);
			hamburgerMenuButton.animateChildrens = true;
		}
		
		RemoveListeners();
	}

	protected void DestroyObjectList(List<GameObject> objectList) {
		if (objectList != null) {
			for (int i = 0 ; i < objectList.Count ; i++) {
				if (objectList[i] != null) {
					DestroyImmediate(objectList[i]);
				}
			}
			// Clearing the list after destruction leaves no destroyed references in it, so the
			// same list can be filled again.
			objectList.Clear();
		}
	}

	public virtual void RemoveListeners() {
	}

	public virtual void AddListeners() {
	}
}
/// <summary>
/// AMpopup Legacy.
/// </summary>
public class AMPopupLegacy : MonoBehaviour 
{
	protected GameObject		rootPanel			= null;
	/// <summary>
	/// Gets the root panel.
	/// </summary>
	/// <returns>The root panel.</returns>
	public GameObject GetRootPanel()
	{
		return rootPanel;
	}
	
	/// <summary>
	/// The popup counts as instantiated exactly when rootPanel is non-null.
	/// </summary>
	public bool isPopupInstantiated()
	{
		if (rootPanel == null)
		{
			return	false;
		}
		
		return	true;
	}
	
	/// <summary>
	/// Forces the close when possible.
	/// </summary>
	public void ForceCloseWhenPossible()
	{
		if(rootPanel != null)
		{
			PopupMovement pMovement = rootPanel.GetComponent<PopupMovement>();
			if (pMovement != null)
			{
				// Waiting for the forward tween duration lets the closing movement finish before
				// the panel is destroyed; with no PopupMovement the wait is zero.
				StartCoroutine(DestroyMeWhenPossible(pMovement.GetForwardTweenDuration()));
			}
			else
			{
				StartCoroutine(DestroyMeWhenPossible(0f));
			}
		}

		// Listener removal and the readyToOpenPopup flag happen at once, even if rootPanel is null
		// or its destruction is still waiting.
		RemoveListener ();
		API_AM_Info.readyToOpenPopup = true;
		
		return;
	}
	
	/// <summary>
	/// Destroys the root panel when possible.
	/// </summary>
	/// <param name="duration">Duration.</param>
	IEnumerator DestroyMeWhenPossible(float duration)
	{
		yield return new WaitForSeconds(duration);
		DestroyImmediate(rootPanel);
	}
	
	/// <summary>
	/// Instantly destroys the root panel.
	/// </summary>
	public void InstantDestroy()
	{
		DestroyImmediate(rootPanel);
	}

	public virtual void RemoveListener() {
	}
}
