/*
 * Dynamic list that raises OnAvailableAircraftChanged with the selected item's id before the base
 * refreshes the label and list; its Awake only forwards to the base Awake.
 */
using APIJSON;

public class FooterSwitchAvailableAircraftButton : FooterDynamicList
{
	public delegate void OnAvailableAircraftChangedHandler(int index);
	public static event OnAvailableAircraftChangedHandler OnAvailableAircraftChanged;

	private void AvailableAircraftChanged(int index)
	{
		if (OnAvailableAircraftChanged != null)
		{
			OnAvailableAircraftChanged(index);
		}
	}

	protected override void ElementSelected()
	{
		AvailableAircraftChanged(GetCurrentDataId());
		base.ElementSelected();
	}

	private new void Awake()
	{
		base.Awake();
	}
}
