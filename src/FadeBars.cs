// The home page's bars (header and footer): hidden behind a popup and shown again on the home page, written from its
// callers; the present Footer and MenuHeaderHandler do the showing.
using UnityEngine;

public class FadeBars : MonoBehaviour
{
	private static FadeBars _instance;

	public static FadeBars Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<FadeBars>();
			}
			if (_instance == null)
			{
				_instance = new GameObject("FadeBars").AddComponent<FadeBars>();
			}
			return _instance;
		}
	}

	public bool BarsShown { get; private set; }

	// A popup comes in front: the header and footer of the popups are shown.
	public void PlayTweenForward()
	{
		Footer footer = FindObjectOfType<Footer>();
		if (footer != null)
		{
			footer.DisplayFooter();
		}
		if (Header.MenuHeaderHandler.Instance != null)
		{
			Header.MenuHeaderHandler.Instance.DisplayHeader();
		}
		BarsShown = true;
	}

	// Back on the home page: the popup bars are closed (force closes them even when not marked open).
	public void PlayTweenReverse(bool force)
	{
		Footer footer = FindObjectOfType<Footer>();
		if (footer != null)
		{
			footer.CloseFooter(force);
		}
		if (Header.MenuHeaderHandler.Instance != null)
		{
			Header.MenuHeaderHandler.Instance.CloseHeader();
		}
		BarsShown = false;
	}
}
