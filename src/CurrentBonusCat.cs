/*
 * Fills a grid with one BoutiqueBonusElement per current bonus and shows it as an overlay on top
 * of the workshop or card-holder category. Building the list activates the bonus panel at zero
 * scale. It also wires the currentEffectButton of whichever host category exists to
 * AffCurrentBonus, which hides that host's root and scales the panel up to full size.
 * ReturnFromCurrentBonus reverses this by redisplaying a host and shrinking the panel back to
 * zero. The static instance is set in Display so other categories can reach it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.SHOP;
using APIJSON.USER;
using static AM; // AM is the API root class
using I2.Loc;

public class CurrentBonusCat : AMPopupCat
{
	public GameObject _currentBonus;
	public GameObject _gridBonus;
	public GameObject _itemBonusPrefab;


	public static CurrentBonusCat instance;

    public override void SetParams()
    {
        base.SetParams();
    }

    public override void Display(AMPopup parent, Hashtable catParams)
    {
		instance = this;

        base.Display(parent, catParams);
    }

	private void ClearGrids()
	{
		// DestroyImmediate removes the child at once, so childCount drops on each pass; with a
		// deferred Destroy the count would not change inside the loop and it would never end.
		while (_gridBonus.transform.childCount > 0)
			DestroyImmediate(_gridBonus.transform.GetChild(0).gameObject);
	}

	/// <summary>
	/// Spawns elements over several frames, yielding after items 0, 10, 20 and so on, so 25 bonuses
	/// cost three yields. After a two-second wait it starts a short delayed grid reposition.
	/// </summary>
	public IEnumerator CreateCurrentBonuses(CurrentBonus[] currentBonuses, DateTime dt2)
	{
		ClearGrids();
		_currentBonus.SetActive(true);
		// Zero scale keeps the panel active but invisible until AffCurrentBonus scales it to one.
		_currentBonus.transform.localScale = Vector3.zero;

		if (WorkshopCat.instance != null)
		{
			WorkshopCat.instance.currentEffectButton.SetActive(true);
			EventDelegate.Add(WorkshopCat.instance.currentEffectButton.GetComponent<UIEventTrigger>().onClick, AffCurrentBonus);
		}
		
		if (CardHolderCat.instance != null)
		{
			CardHolderCat.instance.currentEffectButton.SetActive(true);
			EventDelegate.Add(CardHolderCat.instance.currentEffectButton.GetComponent<UIButton>().onClick, AffCurrentBonus);
		}
		
		for (int i = 0; i < currentBonuses.Length; i++)
		{
			GameObject elem = NGUITools.AddChild(_gridBonus, _itemBonusPrefab);
			elem.GetComponent<BoutiqueBonusElement>().Init(currentBonuses[i], dt2);
			if (i % 10 == 0)
				yield return null;
		}
		yield return new WaitForSeconds(2f);

		StartCoroutine(RefreshGrid(0.01f));
		yield break;
	}

	/// <summary>
	/// Single-item variant: unlike CreateCurrentBonuses it does not clear the grid, so the element
	/// is appended to any existing ones, and the reposition starts without the two-second wait.
	/// </summary>
	public void CreateCurrentBonus(CurrentBonus currentBonus, DateTime dt2)
	{
		_currentBonus.SetActive(true);
		_currentBonus.transform.localScale = Vector3.zero;

		if (WorkshopCat.instance != null)
		{
			WorkshopCat.instance.currentEffectButton.SetActive(true);
			EventDelegate.Add(WorkshopCat.instance.currentEffectButton.GetComponent<UIEventTrigger>().onClick, AffCurrentBonus);
		}
		
		if (CardHolderCat.instance != null)
		{
			CardHolderCat.instance.currentEffectButton.SetActive(true);
			EventDelegate.Add(CardHolderCat.instance.currentEffectButton.GetComponent<UIButton>().onClick, AffCurrentBonus);
		}
		
		GameObject elem = NGUITools.AddChild(_gridBonus, _itemBonusPrefab);
		elem.GetComponent<BoutiqueBonusElement>().Init(currentBonus, dt2);

		StartCoroutine(RefreshGrid(0.01f));
	}

	public IEnumerator RefreshGrid(float timer)
	{
		yield return new WaitForSeconds(timer);
		// The grid may have been destroyed during the wait, so it is checked before repositioning.
		if (_gridBonus != null)
			_gridBonus.GetComponent<UIGrid>().Reposition();
	}

	public void ReturnFromCurrentBonus()
	{
		// A multiplier above 1 returns to the card holder; otherwise the workshop is redisplayed
		// with the current workshop id passed as ChosenWorkshop.
		if (AuthenticatedUser.Instance.multiplier > 1)
		{
			if (CardHolderCat.instance != null)
				CardHolderCat.instance.Display(null, null);
		}
		else
		{
			if (WorkshopCat.instance != null)
			{
				Hashtable param = new Hashtable();
				param.Add("ChosenWorkshop", (int)WorkshopCat.CurrentWorkshop);
				WorkshopCat.instance.Display(parent, param);
			}
		}
		_currentBonus.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Repositions first so the list is laid out, then hides whichever host roots exist and reveals
	/// the panel by restoring its scale to one.
	/// </summary>
	void AffCurrentBonus()
	{
		_gridBonus.GetComponent<UIGrid>().Reposition();
		if (WorkshopCat.instance != null)
			WorkshopCat.instance.rootObject.SetActive(false);
		if (CardHolderCat.instance)
			CardHolderCat.instance.rootObject.SetActive(false);
		_currentBonus.transform.localScale = Vector3.one;
	}

    public override void CloseCategory()
    {
        base.CloseCategory();
    }

    public override void AddListeners()
    {
        base.AddListeners();
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();
    }
}
