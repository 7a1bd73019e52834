/*
 * Category buttons that act like radio buttons. Each instance joins a static list in Start and
 * leaves it in OnDestroy. A click marks only the clicked button as selected among all registered
 * buttons, then raises OnCategorySwitched with its serialized category.
 */
using System.Collections.Generic;

public class FooterSwitchCatStaffSalaryBonusButton : FooterSimpleButton
{
	public delegate void OnSwitchCatHandler(int category);
	public static event OnSwitchCatHandler OnCategorySwitched;

	[UnityEngine.SerializeField]
	private int _category;

	[UnityEngine.SerializeField]
	private ButtonSelector _buttonSelector;

	private static List<FooterSwitchCatStaffSalaryBonusButton> _buttons;

	private void Awake()
	{
		base.Awake();
		// Drops the ButtonPressed handler added by the base Awake, so a click only runs SwitchCat.
		Button.onClick.Clear();
		EventDelegate.Add(Button.onClick, SwitchCat);
	}

	private void Start()
	{
		if (_buttons == null)
		{
			_buttons = new List<FooterSwitchCatStaffSalaryBonusButton>();
		}

		_buttons.Add(this);
	}

	private void OnDestroy()
	{
		_buttons.Remove(this);
		base.OnDestroy();
	}

	private void SwitchCat()
	{
		SelectButton(this);
		OnCategorySwitched?.Invoke(_category);
	}

	public void SetState(bool selected)
	{
		_buttonSelector.ChangeButtonState(selected);
	}

	private void SelectButton(FooterSwitchCatStaffSalaryBonusButton b)
	{
		foreach (FooterSwitchCatStaffSalaryBonusButton button in _buttons)
		{
			button.SetState(button == b);
		}
	}

	public override void Load(FooterButtonBehaviour savedButton)
	{
		base.Load(savedButton);
		SetState(((FooterSwitchCatStaffSalaryBonusButton)savedButton)._buttonSelector.IsSelected);
	}
}
