/*
 * Runs the mail popup: the Close button on the root panel is wired to the popup manager, and
 * categories open either from their hamburger-menu buttons or by name. When it is initialised with
 * a chosenCategory entry, the matching inactive category is displayed, and the parameter hash is
 * passed on to it only if it also carries an id.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class MailUpdater : AMPopup {

	private GameObject popupPrefab;
	public GameObject ReadButton;
	public GameObject SendedButton;
	public GameObject WriteButton;
	public GameObject PanelReceivedMessages;
	public GameObject PanelSendedMessages;
	public GameObject PanelWritingMessage;
	private GameObject mailContent;
	private GameObject prefabMail;
	private System.Collections.Generic.List<GameObject> mails;
	private int pageCount;
	private IEnumerator DestroyCoroutine;
	private int actualPage = 1;

	public override void SetParameters() {
		base.SetParameters();

		// Loading indicators spawned by the categories use this root panel as their container.
		_loadingContainer = RootPanel;

		EventDelegate.Add(RootPanel.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, AMPopupManager.ClosePopup);
	}

	public override void InitWithParams(Hashtable hash) {
		base.InitWithParams(hash);

		if (hash["chosenCategory"] != null) {
			if (hash["id"] != null) {
				OpenCategoryWithString(hash["chosenCategory"].ToString(), hash);
			} else {
				OpenCategoryWithString(hash["chosenCategory"].ToString());
			}
		}
	}

	public void OpenCategory(GameObject buttonOrigin) {
		for (int i = 0; i < popupCategories.Length; i++) {
			if (buttonOrigin == popupCategories[i].hamburgerMenuButton.gameObject && !popupCategories[i].isActive) {
				popupCategories[i].Display(this, null);
			}
		}
	}

	/// <summary>
	/// Returns the category it displayed. It returns null when no inactive category has this name,
	/// so a category that is already active is not shown again.
	/// </summary>
	public AMPopupCat OpenCategoryWithString(string chosenCategory, Hashtable hash = null) {
		for (int i = 0; i < popupCategories.Length; i++) {
			if (chosenCategory == popupCategories[i].categoryName && !popupCategories[i].isActive) {
				popupCategories[i].Display(this, hash);
				return popupCategories[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Detaches the listeners of every category when the popup closes.
	/// </summary>
	override public void Close() {
		for (int i = 0; i < popupCategories.Length; i++) {
			popupCategories[i].RemoveListeners();
		}
	}
}
