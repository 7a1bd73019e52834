/*
 * Network category panel with buttons for hub list management, hub purchase and line creation.
 * SetParams wires each click once, Display plays the network menu sound before showing, and each
 * position change re-anchors the buttons.
 */
using I2.Loc;
using System.Collections;
using UnityEngine.Serialization;

public class ReseauCat : TransitionAMPopupCat
{
	public UIButton GestionReseauButton;
	public UIButton AchatHubButton;
	public UIButton CreationLigneButton;

	public AMPopupManagerLink AmPopupManagerLink;


	public override void SetParams()
	{
		base.SetParams();

		if (GestionReseauButton.onClick.Count == 0)
			EventDelegate.Add(GestionReseauButton.onClick, () =>
			{
				PopupOpener.OpenNetworkHubList(false, true);
			});

		// Hub purchase goes through the buy-hub micro popup rather than PopupOpener, using a
		// static method group.
		if (AchatHubButton.onClick.Count == 0)
			EventDelegate.Add(AchatHubButton.onClick, OpenHubPurchase);

		if (CreationLigneButton.onClick.Count == 0)
			EventDelegate.Add(CreationLigneButton.onClick, () =>
			{
				PopupOpener.OpenLineCreationHubSelection(false, true);
			});
	}

	/// <summary>
	/// The sound plays on every display, before the base class runs.
	/// </summary>
	public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
	{
		AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_network");
		return base.Display(parent, catParams, withLoading);
	}

	protected override void OnPositionChanged(AMPopup.Position position)
	{
		base.OnPositionChanged(position);

		UpdateButtonAnchor(GestionReseauButton);
		UpdateButtonAnchor(AchatHubButton);
		UpdateButtonAnchor(CreationLigneButton);
	}

	private static void OpenHubPurchase()
	{
		HubBuyMicroPopup.OpenBuyHub();
	}
}
