/*
 * The most recently awakened instance is kept in a static field, so SetFilterTypes can fill its
 * list from anywhere; the call is ignored while no instance exists. Selecting an entry raises
 * OnCashAccountPeriodChanged with the entry's id before the base selection handling runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class FooterSelectCashAccountPeriodButton : FooterDynamicList
{
	private static FooterSelectCashAccountPeriodButton instance;

	public static event OnCashAccountPeriodChangedHandler OnCashAccountPeriodChanged;

	private void Awake()
	{
		base.Awake();
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
		base.OnDestroy();
	}

	public static void SetFilterTypes(List<Helper.FooterFilterItemData> values)
	{
		if (instance != null)
		{
			instance.SetListValues(values);
		}
	}

	private void CashAccountChanged(int filterType)
	{
		if (FooterSelectCashAccountPeriodButton.OnCashAccountPeriodChanged != null)
		{
            FooterSelectCashAccountPeriodButton.OnCashAccountPeriodChanged(filterType);
		}
	}

	protected override void ElementSelected()
	{
		CashAccountChanged(GetCurrentDataId());
		base.ElementSelected();
	}

	public delegate void OnCashAccountPeriodChangedHandler(int filterType);
}
