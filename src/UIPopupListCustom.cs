// The game's drop-down list (a variant of NGUI's popup list), written from its callers: items with their data, the
// selected value, onChange called when the selection changes.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIButton))]   // the list's button: a click opens it
public class UIPopupListCustom : MonoBehaviour
{
	// Where the list opens, relative to its button.
	public enum Position
	{
		Auto,
		Above,
		Below
	}

	// What opens the list: a click on it, or the code only.
	public enum OpenOn
	{
		ClickOrTap,
		Manual
	}

	public List<string> items = new List<string>();
	private readonly List<object> _itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool isLocalized;
	public OpenOn openOn = OpenOn.ClickOrTap;
	public Position position = Position.Auto;

	private string _value;
	private object _data;
	private GameObject _shown;

	public string value
	{
		get { return _value; }
		set { Set(value); }
	}

	// The data given with the selected item.
	public object data => _data;

	// Index of the selected item, -1 when none.
	public int indexValue => _value == null ? -1 : items.IndexOf(_value);

	public void AddItem(string text, object itemData = null)
	{
		items.Add(text);
		_itemData.Add(itemData);
	}

	public void Clear()
	{
		items.Clear();
		_itemData.Clear();
	}

	// A click opens the list: one button an item, under the list; a click on one closes it and selects that item.
	private void OnClick()
	{
		if (openOn != OpenOn.ClickOrTap)
		{
			return;
		}
		bool wasShown = _shown != null;
		Close();
		if (wasShown)
		{
			return;
		}
		_shown = new GameObject("items");
		_shown.transform.SetParent(transform, false);
		for (int i = 0; i < items.Count; i++)
		{
			string item = items[i];
			GameObject row = new GameObject(i.ToString());
			row.transform.SetParent(_shown.transform, false);
			row.AddComponent<UILabel>().text = isLocalized ? I2.Loc.LocalizationManager.GetTermTranslation(item) : item;
			row.AddComponent<UIButton>().onClick.Add(new EventDelegate(() =>
			{
				Close();
				Set(item);
			}));
		}
	}

	private void Close()
	{
		if (_shown != null)
		{
			Destroy(_shown);
			_shown = null;
		}
	}

	// Selects the item; _action: onChange runs when the selection changed.
	public void Set(string value, bool _action = true)
	{
		if (_value == value)
		{
			return;
		}
		_value = value;
		int index = indexValue;
		_data = index >= 0 && index < _itemData.Count ? _itemData[index] : null;
		if (_action)
		{
			EventDelegate.Execute(onChange);
		}
	}
}
