/*
 * Gives every home page button one base that, in Start, takes the required UIButton and registers
 * the subclass's ButtonAction as a click listener. Most subclasses open one overlay through
 * PopupOpener, and ComingSoonButton opens a coming-soon popup instead. AgendaButton first clears
 * the tutorial-end flag and hides guided tour effects when that flag is set. ShopPopupButton sends
 * its serialized category name under the "catName" key.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class AgendaButton : HomePageButton
{
	protected override void ButtonAction()
	{
		if (TutoManager.IsFromTutoEnd) {
			// The flag is reset so later clicks skip hiding the effects.
			TutoManager.IsFromTutoEnd = false;
			GuidedTourManager.HideEffects();
		}
		PopupOpener.OpenOverlayAgenda();
	}
}

public class AllianceButton : HomePageButton
{
	protected override void ButtonAction()
	{
		PopupOpener.OpenOverlayAlliance();
	}
}

public class CashFlowButton : HomePageButton
{
	protected override void ButtonAction()
	{
		PopupOpener.OpenOverlayCashflow();
	}
}

public class ComingSoonButton : HomePageButton
{
	protected override void ButtonAction()
	{
		NotInCLE.OpenComingSoonInformationPopup("");
	}
}

public class GazetteButton : HomePageButton
{
	protected override void ButtonAction()
	{
		PopupOpener.OpenOverlayGazette();
	}
}

/// <summary>
/// Guarantees a UIButton exists, so GetComponent in Start finds one.
/// </summary>
[RequireComponent(typeof(UIButton))]
public abstract class HomePageButton : MonoBehaviour
{
	private UIButton _button;

	private void Start()
	{
		_button = GetComponent<UIButton>();
		// Registration happens in Start, so clicks before Start has run trigger nothing.
		EventDelegate.Add(_button.onClick, ButtonAction);
	}

	protected abstract void ButtonAction();
}

public class MailboxButton : HomePageButton
{
	protected override void ButtonAction()
	{
		PopupOpener.OpenOverlayMailbox();
	}
}

public class ProfileButton : HomePageButton
{
	protected override void ButtonAction()
	{
		PopupOpener.OpenOverlayProfile();
	}
}

public class SettingsButton : HomePageButton
{
	protected override void ButtonAction()
	{
		PopupOpener.OpenOverlayOptions();
	}
}

public class ShopPopupButton : HomePageButton
{
	[SerializeField] private string _shopCatName;
	protected override void ButtonAction()
	{
		Hashtable ht = new Hashtable();
		ht.Add("catName", _shopCatName);
		PopupOpener.HashOpenShopPopup(ht, false, false, true);
	}
}
