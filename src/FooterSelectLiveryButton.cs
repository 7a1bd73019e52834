/*
 * Livery list that keeps the chosen id in the static LiverySelection, which all instances share,
 * and raises OnLiverySelectionChanged only when that id actually changes. Start shows the entry
 * matching the stored selection.
 */
using System.Linq;

public class FooterSelectLiveryButton : FooterDynamicList
{
	public static int LiverySelection;

	public delegate void OnLiverySelectionChangedHandler(int category);
	public static event OnLiverySelectionChangedHandler OnLiverySelectionChanged;

	private void LiverySelectionChanged(int liverySelection)
	{
		if (LiverySelection == liverySelection)
			return;
		LiverySelection = liverySelection;
		OnLiverySelectionChanged?.Invoke(liverySelection);
	}

	protected void Start()
	{
		list.value = datas.FirstOrDefault((x) => x.id == LiverySelection).translationKey;
	}

	protected override void ElementSelected()
	{
		LiverySelectionChanged(GetCurrentDataId());
		base.ElementSelected();
	}
}
