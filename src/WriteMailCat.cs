/*
 * Drives a compose-mail popup. For a new mail, Display hooks the recipient input so that typing
 * three or more characters asks AM.API.Messages for autocompletion. Update watches the on-screen
 * keyboard to slide the popup and fade in the suggestion list, and the autocomplete handler syncs
 * the rows with the ids it gets back. Tapping a row stores it through the static instance, and
 * ChooseDestinataire copies its id into the form. SendMail checks the recipient, subject and
 * content in that order and locks the inputs; the success or failure handler then unlocks them.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

public class WriteMailCat : AMPopupCat {

	public UIInput DestinataireInput;
	public UIInput InputMailContent;
	public UIInput InputSubject; 
	public TweenPosition GlobalTweenPosition;
	public TweenAlpha ListDestinataireAlphaTween;
	public UIPanel PanelListDestinataire;
	public UISprite SpriteInputDestinataire;
	public GameObject RootPopup;
	public GameObject ContainerDestinatairePrefab;
	public List<Destinataire> Destinataires;
	/// <summary>
	/// True while the suggestion list is open; it stops Update from replaying the open animation
	/// every frame the keyboard stays visible.
	/// </summary>
	private bool IsAutoCompleteUp = false;
	/// <summary>
	/// Set in Display so the static SelectDestinataire can reach the popup's fields.
	/// </summary>
	private static WriteMailCat instance;
	/// <summary>
	/// The row last tapped in SelectDestinataire; ChooseDestinataire reads it, so a row must have
	/// been selected first.
	/// </summary>
	private Destinataire lastDestinataireSaved;
	/// <summary>
	/// Recipient id passed to SendMessage; DismissMail and a successful send set it to -1, which
	/// SendMail treats as "no recipient".
	/// </summary>
	private int idDestinataire;
	public GameObject BlueBackground;
	public GameObject ValidateButton;
	public GameObject CrossButton;
	public TweenScale TweenScaleLoading;

	/// <summary>
	/// Set when the keyboard is dismissed and cleared by Update only once
	/// TouchScreenKeyboard.visible turns false, so a keyboard that is still on screen is not taken
	/// as a new opening.
	/// </summary>
	private bool KeyboardClosing = false ;

	public UIScrollView ScrollViewMailContent;
	public UIPanel PanelMailContent;
	private Vector3 ScrollViewMailContentInitialPos;
	public TweenScale SendingIndicatorMail;
	/// <summary>
	/// Untouched tween target, kept so ProcessGlobalTweenPositionOffset can start from it each time
	/// instead of adding offsets onto an already shifted value.
	/// </summary>
	private Vector3 SavePositionGlobalTweenTo;
	private EventDelegate ChangeEvent;
	/// <summary>
	/// Mail id sent with the message; it is 0 for a fresh mail and is reset to 0 on every Display.
	/// </summary>
	static public int mailID;

	public TweenAlpha ReadingMailAlphaTween;

	// COULEURS

	private Color InputFailColor = new Color( 1f, 0.6745098f, 0.6745098f );

	public override void Display(AMPopup parent, Hashtable catParams) {
		base.Display(parent, catParams);

		// Removes the loading indicator by destroying its parent object.
		AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);

		if(catParams != null && catParams["id"] != null) // Cas réponse
		{
			// For a reply, the text "[id] ceoName (companyName)" is built from the parameters; for
			// example, id 42 gives "[42] " followed by the names. It is passed as the second
			// argument, so it lands in the recipient input, and the subject field is cleared.
			string subject = "[#ID] #CEONAME (#COMPANYNAME)".Replace("#ID", catParams["id"].ToString()).Replace("#CEONAME", catParams["ceoName"].ToString()).Replace("#COMPANYNAME", catParams["companyName"].ToString());

			ManuallyAssignSettings((int)catParams["id"], subject, string.Empty, 0);
		}

		mailID = 0;

		ScrollViewMailContentInitialPos = PanelMailContent.transform.localPosition;
		instance = this;
		SavePositionGlobalTweenTo = GlobalTweenPosition.to;
		ChangeEvent = new EventDelegate (OnInputChange);
		// The click trigger is disabled and StartListeningToInput is unhooked from it, so
		// reopening the popup does not stack a second click handler.
		DestinataireInput.GetComponent<UIEventTrigger> ().enabled = false;
		if (DestinataireInput.GetComponent<UIEventTrigger> ().onClick.Count > 0) {
			Debug.Log ("Deleting previous event");
			EventDelegate.Remove (DestinataireInput.GetComponent<UIEventTrigger> ().onClick, StartListeningToInput);
		}
		if(catParams == null || catParams["id"] == null) // a reply keeps the recipient set above
			StartListeningToInput ();
	}

	public void ManuallyAssignSettings(int recipientID, string recipientName, string subject, int mailId) {
		DestinataireInput.value = recipientName;
		idDestinataire 			= recipientID;
		InputSubject.value 		= subject;
		mailID 					= mailId;
	}

	private void ProcessGlobalTweenPositionOffset(){
	

		UIRoot root = GetComponentInParent<UIRoot> ();
		Camera cam = GetComponentInParent<Camera> ();
		// Recomputes from the saved target, shifting x by half the recipient sprite's width and
		// back by the sprite's and popup's local x. For example, saved x 0, width 400, sprite x 50
		// and popup x 100 give 0 + 200 − 50 − 100 = 50.
		GlobalTweenPosition.to = SavePositionGlobalTweenTo;
		GlobalTweenPosition.to.x += SpriteInputDestinataire.width / 2f;
		GlobalTweenPosition.to.x -= SpriteInputDestinataire.transform.localPosition.x;
		GlobalTweenPosition.to.x -= RootPopup.transform.localPosition.x;
	}

	// Override
	public override void RemoveListeners()
	{
		base.RemoveListeners ();

		// The send-result events are removed in OnDestroy rather than here.
		AM.API.Messages.OnAutocompleteFinished -= AM_API_Messages_OnAutocompleteFinished;
	}

	
	public void StartListeningToInput()
	{
		// Removing before adding keeps exactly one subscription, however many times this runs.
		AM.API.Messages.OnAutocompleteFinished -= AM_API_Messages_OnAutocompleteFinished;
		AM.API.Messages.OnAutocompleteFinished += AM_API_Messages_OnAutocompleteFinished;
		// Clears both the NGUI value and any open native keyboard's text, so the next change event
		// starts from an empty query.
		DestinataireInput.value 				= string.Empty;
		if (UIInput.mKeyboard != null) {
			
			
			UIInput.mKeyboard.text 				= string.Empty;
		}
		DestinataireInput.hideInput			= false;
		Debug.Log ("ADDING INPUT CHANGE LISTENER");
		// Same remove-then-add pattern, so OnInputChange fires once per edit.
		DestinataireInput.onChange.Remove (ChangeEvent);
		DestinataireInput.onChange.Add (ChangeEvent);

	}
	void Update()
	{
		if (KeyboardClosing && !TouchScreenKeyboard.visible) {
			KeyboardClosing = false;
		}
		if (UIInput .mKeyboard!=null) {
			// A finished or cancelled keyboard closes the autocomplete state and slides the popup
			// back. The early return skips the opening check for this frame.
			if (UIInput.mKeyboard.done ||  UIInput.mKeyboard.wasCanceled) {
				Debug.Log ("Keyboard was closed by user");
				UIInput.mKeyboard.active = false;
				IsAutoCompleteUp = false;
				GlobalTweenPosition.PlayReverse();
				KeyboardClosing = true;
				return;
			}
		}
		if(TouchScreenKeyboard.visible && !KeyboardClosing && !IsAutoCompleteUp)
		{

			Debug.Log("CURRENT INPUT:"+UICamera.selectedObject);
			// Only the recipient input opens the suggestion list; the subject and body inputs also
			// raise the keyboard but are ignored here.
			if(UICamera.selectedObject == DestinataireInput.gameObject)
			{
				Debug.Log ("Keyboard is opening");
				Destinataires = new List<Destinataire>();
				IsAutoCompleteUp = true;
				ProcessGlobalTweenPositionOffset();
				GlobalTweenPosition.PlayForward();
				ListDestinataireAlphaTween.PlayForward();
				CrossButton.SetActive(true);
			}
		}
	}

	public void CloseAutoCompletion()
	{
		// The highlight and validate button may be parented under a suggestion row (see
		// SelectDestinataire). They are moved back to the panel first so that destroying the rows
		// below does not destroy them too.
		BlueBackground.transform.parent = PanelListDestinataire.transform;
		ValidateButton.transform.parent = PanelListDestinataire.transform;
		BlueBackground.SetActive (false);
		ValidateButton.SetActive (false);
		KeyboardClosing = true;
		// Dropping the keyboard reference keeps Update from seeing its done or cancelled state
		// again on later frames.
		UIInput.mKeyboard = null;
		IsAutoCompleteUp = false;
    	GlobalTweenPosition.PlayReverse();
		ListDestinataireAlphaTween.PlayReverse();
		for (int i=0; i<Destinataires.Count; i++) {
			Destroy(Destinataires[i].gameObject);
		}
		Destinataires = new List<Destinataire> ();
		CrossButton.SetActive(false);
	}

	public void ChooseDestinataire()
	{
		// Throws if no row has been selected, since lastDestinataireSaved is still null.
		idDestinataire = lastDestinataireSaved.id;
		DestinataireInput.value = lastDestinataireSaved.labelUser.text;
		BlueBackground.transform.parent = PanelListDestinataire.transform;
		ValidateButton.transform.parent = PanelListDestinataire.transform;
		BlueBackground.SetActive (false);
		ValidateButton.SetActive (false);
		CloseAutoCompletion ();
	}

	static public void SelectDestinataire (Destinataire destinataire) {
		for (int i=0; i<instance.Destinataires.Count; i++) {
			// Every other row's color is restored, so only the tapped row stays highlighted.
			if (instance.Destinataires[i] != destinataire) {
				instance.Destinataires[i].RestoreColor();
			}
		}
		instance.lastDestinataireSaved = destinataire;
	
		instance.BlueBackground.SetActive (true);
		instance.ValidateButton.SetActive (true);
		// Parents the highlight and validate button under the chosen row and anchors them to it,
		// so they follow the row as the list scrolls.
		instance.BlueBackground.transform.parent = destinataire.transform;
		instance.ValidateButton.transform.parent = destinataire.transform;

		instance.BlueBackground.GetComponent<UIAnchor> ().container = destinataire.gameObject;
		instance.ValidateButton.GetComponent<UIAnchor> ().container = destinataire.gameObject;

		// Tells NGUI the widgets changed parent, so they are redrawn under their new panel.
		NGUITools.MarkParentAsChanged (instance.BlueBackground);
		NGUITools.MarkParentAsChanged (instance.ValidateButton);
		NGUITools.MarkParentAsChanged (instance.CrossButton);

		// The keyboard is dismissed and the popup slides back, but the list's alpha tween is not
		// reversed, so the suggestions stay visible for confirmation.
		UIInput.mKeyboard = null;
		instance.KeyboardClosing = true;
		instance.IsAutoCompleteUp = false;
		instance.GlobalTweenPosition.PlayReverse();
	}

	// Events

	void OnInputChange()
	{
		// Queries shorter than three characters send nothing. Each further edit at three or more
		// characters sends a new request and restarts the loading animation.
		if (DestinataireInput.label.text.Length >= 3) {
			TweenScaleLoading.PlayForward();
			Debug.Log("Submitting:"+DestinataireInput.label.text);
			AM.API.Messages.AutoComplete(DestinataireInput.label.text);
		}
	}

	public void OnContentInputChange()
	{
		// When the text grows taller than the clip region, the view is scrolled so the bottom
		// stays visible. For example, label height 500 and clip height 300 need 200; if the view
		// has already moved 150 from its start, it moves by 50 more.
		int label = InputMailContent.label.height;
		float clip = PanelMailContent.baseClipRegion.w;
		if (label > clip) {
			float value = label - clip;
			value -= ScrollViewMailContent.transform.localPosition.y - ScrollViewMailContentInitialPos.y;
			ScrollViewMailContent.MoveRelative (new Vector3 (0.0f, value, 0.0f));
		}
	}

	#region Binded stuf

	/// <summary>
	/// Clears the form and unlocks it; -1 marks that no recipient is chosen.
	/// </summary>
	public void DismissMail() {
		SpriteInputDestinataire.color 							 = Color.white;
		InputMailContent.GetComponent<UISprite> ().color 		 = Color.white;
		InputSubject.GetComponent<UISprite>().color 			 = Color.white;
		SpriteInputDestinataire.GetComponent<BoxCollider>().enabled = true;
		InputMailContent.GetComponent<BoxCollider>().enabled    	 = true;
		InputSubject.GetComponent<BoxCollider>().enabled  		 = true;
		DestinataireInput.value                          		 = string.Empty;
		idDestinataire									 		 = -1;
		InputMailContent.value                           		 = string.Empty;
		InputSubject.value                               		 = string.Empty;

	}

	public void SendMail() {
		// Each result event is re-subscribed once, using the same remove-then-add pattern as the
		// autocomplete event.
		AM.API.Messages.OnMailSended -= AM_API_Messages_OnMailSended;
		AM.API.Messages.OnMailSended += AM_API_Messages_OnMailSended;
		AM.API.Messages.OnRecipientNotFound -= AM_API_Messages_OnRecipientNotFound;
		AM.API.Messages.OnRecipientNotFound += AM_API_Messages_OnRecipientNotFound;
		AM.API.Messages.OnMailSendFailed -= AM_API_Messages_OnMailSendFailed;
		AM.API.Messages.OnMailSendFailed += AM_API_Messages_OnMailSendFailed;
		// Inputs are greyed and their colliders disabled while a send is in progress; every result
		// handler below turns them back on.
		SpriteInputDestinataire.color 							= Color.grey;
		InputMailContent.GetComponent<UISprite>().color 		= Color.grey;
		InputSubject.GetComponent<UISprite>().color 			= Color.grey;
		SpriteInputDestinataire.GetComponent<BoxCollider>().enabled = false;
		InputMailContent.GetComponent<BoxCollider>().enabled    	= false;
		InputSubject.GetComponent<BoxCollider>().enabled  		= false;

		// Only the first failing check is reported: recipient, then subject, then content.
		if (idDestinataire < 0) {
			AM_API_Messages_OnRecipientNotFound();
		}else if (InputSubject.value == string.Empty) {
			Messages_EmptySubject();
		}else if (InputMailContent.value == string.Empty) {
			Messages_EmptyContent();
		}else {
			SendingIndicatorMail.PlayForward();
			AM.API.Messages.SendMessage(idDestinataire, InputSubject.value, InputMailContent.value, mailID);
		}
	}

	#endregion


	private void AM_API_Messages_OnRecipientNotFound(){
		MainRouter.MessagerieNotificationHandler.NotifyFailed (I2.Loc.ScriptLocalization.Get("Popup/PopupIncomeMessages/PanelWriteMessage/Message1"));
		SendingIndicatorMail.PlayReverse ();
		// All fields are reset to white before the failing one is tinted, so a tint from an
		// earlier attempt does not linger.
		SpriteInputDestinataire.color 							= Color.white;
		InputMailContent.GetComponent<UISprite>().color 		= Color.white;
		InputSubject.GetComponent<UISprite>().color 			= Color.white;
		SpriteInputDestinataire.GetComponent<BoxCollider>().enabled = true;
		InputMailContent.GetComponent<BoxCollider>().enabled    	= true;
		InputSubject.GetComponent<BoxCollider>().enabled  		= true;
		SpriteInputDestinataire.color 		= InputFailColor;
	}

	private void AM_API_Messages_OnMailSendFailed(string message){
		MainRouter.MessagerieNotificationHandler.NotifyFailed (message);
		SendingIndicatorMail.PlayReverse ();
		SpriteInputDestinataire.color 							= Color.white;
		InputMailContent.GetComponent<UISprite>().color 		= Color.white;
		InputSubject.GetComponent<UISprite>().color 			= Color.white;
		SpriteInputDestinataire.GetComponent<BoxCollider>().enabled = true;
		InputMailContent.GetComponent<BoxCollider>().enabled    	= true;
		InputSubject.GetComponent<BoxCollider>().enabled  		= true;
	}

	private void Messages_EmptySubject(){
		MainRouter.MessagerieNotificationHandler.NotifyFailed (I2.Loc.ScriptLocalization.Get("Popup/PopupIncomeMessages/PanelWriteMessage/Message2"));
		SendingIndicatorMail.PlayReverse ();
		SpriteInputDestinataire.color 							= Color.white;
		InputMailContent.GetComponent<UISprite>().color 		= Color.white;
		InputSubject.GetComponent<UISprite>().color 			= Color.white;
		SpriteInputDestinataire.GetComponent<BoxCollider>().enabled = true;
		InputMailContent.GetComponent<BoxCollider>().enabled    	= true;
		InputSubject.GetComponent<BoxCollider>().enabled  		= true;
		// The subject field is tinted last so it stays marked after the white reset above.
		InputSubject.GetComponent<UISprite>().color 			= InputFailColor;
	}

	private void Messages_EmptyContent(){
		MainRouter.MessagerieNotificationHandler.NotifyFailed (I2.Loc.ScriptLocalization.Get("Popup/PopupIncomeMessages/PanelWriteMessage/Message3"));
		SendingIndicatorMail.PlayReverse ();
		SpriteInputDestinataire.color 							= Color.white;
		InputMailContent.GetComponent<UISprite>().color 		= Color.white;
		InputSubject.GetComponent<UISprite>().color 			= Color.white;
		SpriteInputDestinataire.GetComponent<BoxCollider>().enabled = true;
		InputMailContent.GetComponent<BoxCollider>().enabled    	= true;
		InputSubject.GetComponent<BoxCollider>().enabled  		= true;
		InputMailContent.GetComponent<UISprite>().color 			= InputFailColor;
	}

	private void AM_API_Messages_OnMailSended()
	{
		MainRouter.MessagerieNotificationHandler.NotifySuccess();

		SpriteInputDestinataire.color 							= Color.white;
		InputMailContent.GetComponent<UISprite>().color 		= Color.white;
		InputSubject.GetComponent<UISprite>().color 			= Color.white;
		SpriteInputDestinataire.GetComponent<BoxCollider>().enabled = true;
		InputMailContent.GetComponent<BoxCollider>().enabled    	= true;
		InputSubject.GetComponent<BoxCollider>().enabled  		= true;
		// On success the form is hidden and cleared, and the sending indicator is rewound rather
		// than reversed so it starts fresh next time.
		ReadingMailAlphaTween.PlayReverse();
		DestinataireInput.value 					= string.Empty;
		idDestinataire								= -1;
		InputMailContent.value 						= string.Empty;
		InputSubject.value 							= string.Empty;
		SendingIndicatorMail.ResetToBeginning();
		// The indicator may already have been destroyed in Display, hence the null check.
		if (parent._indicator != null) {
			AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
		}
	}

	private void AM_API_Messages_OnAutocompleteFinished(SimpleJSON.JSONNode json)
	{
		// Missing serialized references are looked up by their hierarchy path under the popup
		// instance.
		if (TweenScaleLoading == null)
			TweenScaleLoading = instance.transform.Find ("InputDestinataire/PanelInput/Input/PanelListDestinataire/Loading").GetComponent<TweenScale> ();
		TweenScaleLoading.PlayReverse ();

		if (BlueBackground == null)
			BlueBackground = instance.transform.Find ("InputDestinataire/PanelInput/Input/PanelListDestinataire/Background").gameObject;

		// The "no recipient found" label fades in for an empty result and out otherwise.
		if (json ["recipients"].AsArray.Count == 0) {
			instance.transform.Find ("InputDestinataire/PanelInput/Input/PanelListDestinataire/NoRecipientFound").GetComponent<TweenAlpha> ().PlayForward ();
		} else {
			instance.transform.Find ("InputDestinataire/PanelInput/Input/PanelListDestinataire/NoRecipientFound").GetComponent<TweenAlpha> ().PlayReverse ();
		}
		for (int i=0; i<Destinataires.Count; i++) {
			if(Destinataires[i] != null)
			{
				Debug.Log ("Destinataire:"+Destinataires[i].id);
				// Rows whose id is missing from the new results are removed. For example, existing
				// rows {1, 2} and results {2, 3} remove row 1, keep row 2 and later add row 3.
				if (json ["recipients"].AsArray.m_List.Find(element => element ["id"].AsInt == Destinataires [i].id) == null) {
					// If the highlight sits on this row, it is moved back to the panel before the
					// row is destroyed, so it survives.
					if(BlueBackground.transform.parent == Destinataires[i].transform)
					{
						BlueBackground.transform.parent = PanelListDestinataire.transform;
						ValidateButton.transform.parent = PanelListDestinataire.transform;
						BlueBackground.SetActive (false);
						ValidateButton.SetActive (false);
					}
					// DestroyImmediate plus RemoveAt change the list during the scan, so i = -1
					// restarts it from index 0 after the loop's increment.
					DestroyImmediate(Destinataires[i].gameObject);
					Destinataires.RemoveAt (i);
					i = -1;
				}
			}
		}
		Debug.Log (Destinataires.Count);

		if(PanelListDestinataire == null)
			PanelListDestinataire = instance.transform.Find ("InputDestinataire/PanelInput/Input/PanelListDestinataire").GetComponent<UIPanel> ();

		for (int i=0; i<json["recipients"].Count; i++) {
			// Rows are only added for ids not already shown, so kept rows and any selection on
			// them stay as they are.
			if(Destinataires.Find(u => u.id == json["recipients"][i]["id"].AsInt)==null){
				#region Nouveaux destinataires
				GameObject go = NGUITools.AddChild (PanelListDestinataire.GetComponentInChildren<UIScrollView> ().gameObject, instance.ContainerDestinatairePrefab);
				Destinataires.Add (go.GetComponent<Destinataire>() );
				go.GetComponent<Destinataire> ().SetText (json ["recipients"] [i] ["label"].Value);
				go.GetComponent<Destinataire> ().id = json ["recipients"] [i] ["id"].AsInt;
				go.name = go.GetComponent<Destinataire> ().labelUser.text;
				#endregion
			}
		}

		// The scroll view is reset and the grid rearranged after rows were added or removed.
		PanelListDestinataire.GetComponentInChildren<UIScrollView> ().ResetPosition ();
		PanelListDestinataire.GetComponentInChildren<UIGrid> ().Reposition ();
	}

	void OnDestroy()
	{
		// Removes the three send-result subscriptions that SendMail adds; the autocomplete one is
		// removed in RemoveListeners.
		AM.API.Messages.OnMailSended -= AM_API_Messages_OnMailSended;
		AM.API.Messages.OnRecipientNotFound -= AM_API_Messages_OnRecipientNotFound;
		AM.API.Messages.OnMailSendFailed -= AM_API_Messages_OnMailSendFailed;
	}
}
