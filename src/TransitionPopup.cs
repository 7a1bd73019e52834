/*
 * Popup that registers itself with the popup manager on Awake, switches category from its init
 * hash, and replays the last hash after a reset.
 */
using System.Collections;


public class TransitionPopup : AMPopupWithCat
{
	public string popupName;

	private Hashtable lastHash;
	private void Awake()
	{
		AMPopupManager.instance.RegisterTransitionPopup(this);
	}

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		SwitchCat(hash);
		lastHash = hash;
	}

	public override void StartAfterReset()
	{
		base.StartAfterReset();
		if (lastHash != null)
			SwitchCat(lastHash);
	}
}
