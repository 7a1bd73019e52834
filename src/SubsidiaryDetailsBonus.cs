/*
 * Shows a frozen hub's bonus breakdown. The hub passed under "hub" is matched by id against the
 * loaded hub list for its flag and IATA code. Its caracs fill four category items, and those
 * items' local positions become the scrolling selector's separators. InitWithParams must run
 * first, because every other method uses the _hub or _items it sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_HUBS;
using APIJSON.HUBS;
// using APIJSON.UNITS;
using Helper;
using UnityEngine;

public class SubsidiaryDetailsBonus : AMPopupStandard
{
	[SerializeField]
	private UILabel _hubLabel;

	[SerializeField]
	private UITexture _flag;

	[SerializeField]
	private List<ButtonSelector> _selectors;

	[SerializeField]
	private ScrollingButtonSelectors _scrollingButtonSelectors;

	[SerializeField]
	private SubsidiaryDetailsBonusItem _generalItem;

	[SerializeField]
	private SubsidiaryDetailsBonusItem _servicesItem;

	[SerializeField]
	private SubsidiaryDetailsBonusItem _iataItem;

	[SerializeField]
	private SubsidiaryDetailsBonusItem _researchItem;

	private List<SubsidiaryDetailsBonusItem> _items;

	private FrozenHub _hub;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		_hub = (FrozenHub)hash["hub"];
		// The order here sets the separator order in InitScrollingButtonSelector, one position per
		// item: general, iata, services, research.
		_items = new List<SubsidiaryDetailsBonusItem> { _generalItem, _iataItem, _servicesItem, _researchItem };
		Hub bfaHub = LoadingHandler.Hubs.hubList.Where((Hub x) => x.id == _hub.id).FirstOrDefault();
		InitHub(bfaHub);
		InitSubCategories(_hub.caracs);
		InitScrollingButtonSelector(_items);
	}

	private void InitHub(Hub bfaHub)
	{
		WebTextureHelper.Instantiate(bfaHub.airport.country.flagPath, _flag);
		_hubLabel.text = bfaHub.airport.iata;
	}

	private void InitScrollingButtonSelector(List<SubsidiaryDetailsBonusItem> items)
	{
		_scrollingButtonSelectors.InitializeSelectors(_selectors);
		_scrollingButtonSelectors.InitializeSeparatorPositions(items.Select((SubsidiaryDetailsBonusItem x) => x.transform.localPosition).ToArray());
	}

	private void InitSubCategories(Caracs caracs)
	{
		_servicesItem.Init(caracs.services);
		_iataItem.Init(caracs.iata);
		CaracCategory[] researchAndAchievement = caracs.research.Add(caracs.achievement);
		_researchItem.Init(researchAndAchievement);
		// The general item gets the research-plus-achievement array combined through Add with
		// services and iata, so its lookups run over all four categories.
		_generalItem.Init(researchAndAchievement.Add(caracs.services).Add(caracs.iata));
	}
}
