/*
 * Footer button backed by a popup list of items, each with an id and a translation key.
 * SetListValues fills the list, selects the default key and runs ElementSelected, which rewrites
 * the label and rebuilds the list so the current item is left out of the choices. The list's
 * onChange also calls ElementSelected. Subclasses override ElementSelected to raise their own
 * events with the selected id.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using Helper;
using NaughtyAttributes;
using UnityEngine;

public class FooterDynamicList : FooterButtonBehaviour
{
	[SerializeField]
	public UIPopupListCustom list;

	[ReorderableList]
	public List<FooterFilterItemData> datas;

	public FooterFilterItemData SelectedData { get; private set; }

    private string defaultValue = "";

    public override void Load(FooterButtonBehaviour savedButton)
    {
		base.Load(savedButton);
        FooterDynamicList savedSelection = savedButton as FooterDynamicList;
		datas = savedSelection.datas;
		SelectedData = savedSelection.SelectedData;
        defaultValue = savedSelection.list.value;
        datas = savedSelection.datas;
        list.Set(defaultValue, true);
    }

	private void UpdateLabelText()
	{
		if (list.isLocalized)
		{
			// Tries the translation of the list value and falls back to the raw value when no
			// translation is found.
			label.text = LocalizationManager.GetTermTranslation(list.value);
			if (string.IsNullOrEmpty(label.text))
			{
				label.text = list.value;
			}
		}
		else
		{
			label.text = list.value;
		}
	}

	private void UpdateSelectableValues()
	{
		var key = list.value;
		var datasCount = datas.Count;
		var selectedID = GetCurrentDataId();
		SelectedData = datas.FirstOrDefault((x) => x.id == selectedID);
		list.Clear();

		for (var i = 0; i < datasCount; ++i)
		{
			// The selected item is skipped, so the popup only offers the other entries; for
			// example, ids 1, 2 and 3 with 2 selected leave 1 and 3.
			if (datas[i].id != selectedID)
				list.AddItem(datas[i].translationKey, datas[i].id);
		}
		list.Set(key, true);
	}

	protected virtual void ElementSelected()
	{
		UpdateLabelText();
		UpdateSelectableValues();
	}

	protected override void Awake()
	{
		base.Awake();
		list.gameObject.SetActive(true);
		SetListValues(datas);
		list.onChange.Add(new EventDelegate(ElementSelected));
	}

	protected virtual void OnDestroy()
	{
		list.onChange.Clear();
	}

	public void SetListValues(List<FooterFilterItemData> data)
	{
		datas = data;

		if (data.Count <= 0)
			return;
		else
		{
			list.Clear();
			if (data.Count > 0)
			{
				foreach (FooterFilterItemData elem in data)
				{
					list.AddItem(elem.translationKey, elem.id);
				}
				// The default is taken from the first item only when none was set yet, for
				// instance by Load.
				if (defaultValue == "")
				{
					defaultValue = data[0].translationKey;
				}
				list.Set(defaultValue, false);
			}
			ElementSelected();
		}
	}

	public int GetCurrentDataId()
	{
		// Uses the id stored with the current list entry, otherwise the first item's id; that
		// fallback reads datas[0], so it needs a non-empty list.
		return list.data != null && !AMTools.IsNullEmpty(datas) ? (int)list.data : datas[0].id;
	}

	public override void Reset()
	{
		base.Reset();
		if (!AMTools.IsNullEmpty(datas))
		{
			list.Set(datas[0].translationKey, true);
			ElementSelected();
		}
	}

}
