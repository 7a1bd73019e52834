/*
 * Dynamic list that raises the static OnOwnModeChanged with the selected item's id before the base
 * refreshes the label and list.
 */
using APIJSON;

public class FooterSelectOwnModeButton : FooterDynamicList
{
	public delegate void OnOwnModeChangedHandler(int category);
	public static event OnOwnModeChangedHandler OnOwnModeChanged;

	private void OwnModeChanged(int category)
	{
		if (OnOwnModeChanged != null)
		{
			OnOwnModeChanged(category);
		}
	}

	protected override void ElementSelected()
	{
		OwnModeChanged(GetCurrentDataId());
		base.ElementSelected();
	}
}
