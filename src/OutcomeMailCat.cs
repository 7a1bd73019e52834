/*
 * Lists sent messages page by page inside a scroll view. Display records this object as the static
 * instance, resets its handlers and requests a page if nothing is listed yet. The request-finished
 * handler adds one row per message, stores pageCount and repositions the grid. A drag whose spring
 * target lands far enough above the panel clears the list and reloads page 1. A drag whose target
 * lands below it fetches the next page while pages remain.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class OutcomeMailCat : AMPopupCat {
	public GameObject messageRoot;
	public GameObject mailList;
	public UIPanel PanelMailList;
	private GameObject mailContent;
	public GameObject prefabMail;
	private System.Collections.Generic.List<GameObject> mails;
	private int pageCount;
	public UILabel PullToRefreshLabel;

	private int actualPage = 1;

	private static OutcomeMailCat instance;

	public override void Display(AMPopup parent, Hashtable catParams) {
		instance = this;

		// Drops handlers left over from an earlier display, so that subscribing again does not
		// stack duplicate handlers.
		RemoveListeners();

		base.Display(parent, catParams);

		OpenOutcomeMessages();
	}

	public void OpenOutcomeMessages() {
		// A request is sent only when nothing is listed, so rows that are still present survive a
		// redisplay. The list is created right after the request is sent.
		if (mails == null || mails.Count == 0) {
			parent._loading = true;
			AM.API.Messages.RequestOutcomeMessages(instance.actualPage);

			mails = new System.Collections.Generic.List<GameObject>();
		}
	}

	public override void CloseCategory() {
		base.CloseCategory();

		DestroyObjectList(mails);
	}

	override public void AddListeners() {
		base.AddListeners();

		AM.API.User.OnBadConnection += HandleOnBadConnection;
		messageRoot.GetComponent<UIScrollView>().onDragFinished += OnDragFinished;
		AM.API.Messages.OnOutcomeMessagesRequestFinished += OnOutcomeMessagesRequestFinished;
	}

	override public void RemoveListeners() {
		base.RemoveListeners();

		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		AM.API.Messages.OnOutcomeMessagesRequestFinished -= OnOutcomeMessagesRequestFinished;
		messageRoot.GetComponent<UIScrollView>().onDragFinished -= OnDragFinished;
	}

	/// <summary>
	/// Gives the shared error handler the request kind and the current page.
	/// </summary>
	private void HandleOnBadConnection() {
		ErrorHandler handler = MainRouter.ErrorHandler;
		Hashtable arg = new Hashtable();
		arg.Add("Request", "MailOutcome");
		arg.Add("page", actualPage);
		handler.OpenError(arg);
	}

	private void OnDragFinished() {
		if (messageRoot.GetComponent<SpringPanel>().enabled) {
			if (messageRoot.GetComponent<SpringPanel>().target.y > messageRoot.transform.localPosition.y) {
				// Refresh threshold is 100 units on HD and 50 otherwise. For example, a 60-unit
				// gap refreshes only on a non-HD display.
				if (messageRoot.GetComponent<SpringPanel>().target.y - messageRoot.transform.localPosition.y > ((AMTools.isHD)?100:50)) {
					DestroyObjectList(mails);
					actualPage = 1;
					parent._loading = true;
					AM.API.Messages.RequestOutcomeMessages(instance.actualPage);
				}
			}
			// Stays idle while a loading indicator exists or no pages remain; with pageCount 3 and
			// actualPage 3 nothing is requested. The spring panel is disabled while the indicator
			// shows.
			if (messageRoot.GetComponent<SpringPanel>().target.y < messageRoot.transform.localPosition.y && parent._indicator == null && actualPage < pageCount) {
				Debug.Log("Loading next messages");
				actualPage++;
				AM.API.Messages.RequestOutcomeMessages(actualPage);
				messageRoot.GetComponent<SpringPanel>().enabled = false;
				parent._indicator = AMTools.SpawnLoadingPrefab(parent.PrefabLoading, parent._loadingContainer, 1F, 11000);
			}
		}
	}

	private void OnOutcomeMessagesRequestFinished(APIJSON.MESSAGES.MessageOutcome outcomeMessage) {
		// A null messages array only removes the indicator, leaving the rows and pageCount
		// unchanged.
		if(outcomeMessage.messages == null) {
			AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
			return;
		}

		for (int i = 0; i < outcomeMessage.messages.Length; i++) {
			var obj = NGUITools.AddChild(mailList, prefabMail);
			obj.transform.Find("Icon").GetComponent<UISprite>().spriteName = "message_lu";
			obj.transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();

			obj.transform.Find("Emitter").GetComponent<UILabel>().text = outcomeMessage.messages[i].recipient;
			obj.transform.Find("Subject").GetComponent<UILabel>().text = outcomeMessage.messages[i].title;
			// Turns HTML line breaks into newlines and turns u, b and i tags into NGUI bracket
			// markup.
			string content = outcomeMessage.messages[i].content.Replace("<br />", "\n").Replace("<br/>", "\n").Replace("<br>", "\n").Replace("<u>", "[u]").Replace("</u>", "[/u]").Replace("<b>", "[b]").Replace("</b>", "[/b]");
			content = content.Replace("<i>", "[i]").Replace("</i>", "[/i]");

			obj.GetComponent<Mail>().mailContent = content;

			obj.GetComponent<Mail>().id = outcomeMessage.messages[i].id;
			// Sent rows put the recipient in the Emitter slot.
			obj.GetComponent<Mail>().emitter = outcomeMessage.messages[i].recipient;
			obj.GetComponent<Mail>().subject = outcomeMessage.messages[i].title;
			System.DateTime date = AMTools.GetDateTime(outcomeMessage.messages[i].sentDate.date);
			obj.GetComponent<Mail>().date = date;
			obj.GetComponent<Mail>().Create();
			// The pull-to-refresh label anchors to the first row of each page that arrives.
			if (i == 0)
				PullToRefreshLabel.GetComponent<UIAnchor>().container = obj;
			mails.Add(obj);
		}

		pageCount = outcomeMessage.paging.pageCount;

		// Repositions the grid so that newly added rows are laid out in order.
		AMTools.CallBackFunction<System.NullReferenceException>("OutcomeMail.OnOutcomeMessagesRequestFinished", rootObject, new System.Collections.Generic.Dictionary<string, object> {
			{ "mailList", mailList },
			{ "mailList.GetComponent<UIGrid> ()", mailList.GetComponent<UIGrid>() }
		}, () => {
			mailList.GetComponent<UIGrid>().Reposition();
		});

		AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
		GameObject.FindObjectOfType<MailUpdater>()._loading = false;
	}

	void Update() {
		if (PanelMailList != null) {
			// Label opacity follows the vertical clip offset; an offset of 50 gives an alpha of
			// 0.5.
			PullToRefreshLabel.alpha = PanelMailList.clipOffset.y / 100;
		}
	}
}
