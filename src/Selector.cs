/*
 * Radio-style selection: clicking the button moves a shared highlight sprite onto this selector
 * and clears Selected on every selector in _otherSelectors. Selecting an already selected selector
 * does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Selector : MonoBehaviour
{
	[SerializeField] private UIButton _selectButton;
	[SerializeField] private Transform _selectSprite;
	[SerializeField] private List<Selector> _otherSelectors;
	
	public bool Selected { get; set; }

	private void Start()
	{
		EventDelegate.Add(_selectButton.onClick, Select);
	}

	public void SetOtherSelectors(List<Selector> selectors)
	{
		_otherSelectors = selectors;
	}
	
	public virtual void Select()
	{
		if (Selected)
		{
			return;
		}
		
		_selectSprite.position = transform.position;
		foreach (var selector in _otherSelectors)
		{
			selector.Selected = false;
		}
		Selected = true;
	}
	
	/// <summary>
	/// Added actions run on the same onClick as Select.
	/// </summary>
	public void AddAction(EventDelegate.Callback action)
	{
		EventDelegate.Add(_selectButton.onClick, action);
	}
}
