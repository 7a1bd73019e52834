// The back key (Android's back button, Escape elsewhere), written from its callers and the screens' own back hooks:
// while DoNotClose is set (a request is running) the key does nothing; otherwise it reaches the launch screen's help
// or quit confirmation, the top micro popup, the top popup, an open side overlay, then the home page's quit confirmation.
using UnityEngine;

public class AndroidExit : MonoBehaviour
{
	public static bool DoNotClose;

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackPressed();
		}
	}

	private static void BackPressed()
	{
		if (DoNotClose)
		{
			return;
		}
		if (MicroPopup.IsMicroPopupOpen)
		{
			MicroPopup.ReturnButtonUse();
			return;
		}
		if (LaunchScreen.Instance != null && LaunchScreen.Instance.gameObject.activeInHierarchy)
		{
			if (LaunchScreen.Instance.HelpIsOpen)
			{
				LaunchScreen.Instance.CloseHelp();
			}
			else
			{
				LaunchScreen.OpenClosingConfirmation();
			}
			return;
		}
		if (AMPopupManager.instance != null && AMPopupManager.instance.GetCurrentPopup() != null)
		{
			AMPopupManager.BackButtonPressed();
			return;
		}
		foreach (OverlayPanelManager overlay in FindObjectsOfType<OverlayPanelManager>())
		{
			if (overlay.IsOpened)
			{
				overlay.Close();
				return;
			}
		}
		HomePageLayoutManager.OpenClosingConfirmation();
	}
}
