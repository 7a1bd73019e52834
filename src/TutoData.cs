// One step of the tutorial in the TutoList: the popup (by its name in AMPopupManager) that the step opens.
using System;

[Serializable]
public class TutoData
{
	public string PopupName;
}
