/*
 * Singleton two-choice popup. Below three stars it fades in its close widget and offers creating a
 * route or a hub; at three stars or more it skips the popup and opens hub purchase directly.
 */
using DG.Tweening;

public class HubBuyMicroPopup : TwoChoicesMicroPopup
{
	private static HubBuyMicroPopup _instance;

	void Awake()
	{
		_instance = this;
	}

	public static void OpenBuyHub()
	{
		_instance.Open();
	}
	
	public override void Open(string overrideTitleTranslationKey = "")
	{
		if (AirlineInfo.Stars<3)
		{
			DOTween.To(() => CloseWidget.alpha, x => CloseWidget.alpha = x, 1, FADE_DURATION);
			base.Open(overrideTitleTranslationKey);
			
			// The actions are added after base.Open, and Close clears both buttons' handlers, so
			// each Open registers them again.
			SetAction1(OpenNewRouteInterface);
			SetAction2(OpenNewHubInterface);
		}
		else
		{
			OpenCreateNewHub();
		}
	}

	public override void Close()
	{
		base.Close();
		DOTween.To(() => CloseWidget.alpha, x => CloseWidget.alpha = x, 0, FADE_DURATION);
	}

	private void OpenNewRouteInterface()
	{
		Close();
		PopupOpener.OpenLineCreationHubSelection();
	}

	private void OpenNewHubInterface()
	{
		Close();
		HubBuyMicroPopup.OpenCreateNewHub();
	}


	private static void OpenCreateNewHub()
	{
		PopupOpener.OpenHubPurchaseContinentSelection();
	}
}
