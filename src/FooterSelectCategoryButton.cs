/*
 * The chosen category lives in the static Category field, so it is shared by all instances.
 * OnCategoryChanged is raised only when a selection differs from that value. Start shows the entry
 * whose id equals the stored Category.
 */
using System.Linq;
using UnityEngine;

public class FooterSelectCategoryButton : FooterDynamicList
{
	public delegate void OnCategoryChangedHandler(int category);

	public static int Category;

	public static event OnCategoryChangedHandler OnCategoryChanged;

	private void CategoryChanged(int category)
	{
		if (Category != category)
		{
			Category = category;
            if (FooterSelectCategoryButton.OnCategoryChanged != null)
			{
                OnCategoryChanged(category);
			}
		}
	}

    protected void Start()
    {
        list.value = datas.FirstOrDefault((Helper.FooterFilterItemData x) => x.id == Category).translationKey;
    }

	protected override void ElementSelected()
	{
		CategoryChanged(GetCurrentDataId());
		base.ElementSelected();
	}
}
