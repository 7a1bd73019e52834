/*
 * Finance category panel of a transition popup with four buttons, each opening one finance popup
 * through PopupOpener: bank, account book, finance statement or financial summary. SetParams wires
 * the clicks, Display plays a menu sound before the base display, and each position change
 * re-anchors every button.
 */
using I2.Loc;
using System.Collections;
using UnityEngine.Serialization;

public class FinancesCat : TransitionAMPopupCat
{
	public UIButton BanquesButton;
	public UIButton LivreComptableButton;
	public UIButton TresorerieButton;
	public UIButton ResumeFinancierButton;

	public override void SetParams()
	{
		base.SetParams();

		// The Count check keeps repeated SetParams calls from stacking a second handler on the
		// same button.
		if (BanquesButton.onClick.Count == 0)
			EventDelegate.Add(BanquesButton.onClick, () =>
			{
				PopupOpener.OpenBank(false, true);
			});

		if (LivreComptableButton.onClick.Count == 0)
			EventDelegate.Add(LivreComptableButton.onClick, () =>
			{
				PopupOpener.OpenAccountBook(false, true);
			});

		if (TresorerieButton.onClick.Count == 0)
			EventDelegate.Add(TresorerieButton.onClick, () =>
			{
				PopupOpener.OpenFinanceStatement(false, true);
			});

		if (ResumeFinancierButton.onClick.Count == 0)
			EventDelegate.Add(ResumeFinancierButton.onClick, () =>
			{
				PopupOpener.OpenFinancialSummary(false, true);
			});
	}

	public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
	{
		AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_Finances");
		return base.Display(parent, catParams, withLoading);
	}


	protected override void OnPositionChanged(AMPopup.Position position)
	{
		base.OnPositionChanged(position);

		UpdateButtonAnchor(BanquesButton);
		UpdateButtonAnchor(LivreComptableButton);
		UpdateButtonAnchor(TresorerieButton);
		UpdateButtonAnchor(ResumeFinancierButton);
	}
}
