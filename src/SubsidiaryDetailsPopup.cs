/*
 * Fills a frozen hub's summary popup and opens its sub-popups. Init matches the FrozenHub by id to
 * the loaded Hub for airport data, and takes counts, description and distance from the FrozenHub
 * itself. _frozenHub is stored there and read by each GoTo method, so Init must run before any of
 * them.
 */
using System.Collections;
using System.Linq;
using APIJSON.BFA_HUBS;
using APIJSON.HUBS;
using Helper;
using I2.Loc;
using UnityEngine;

public class SubsidiaryDetailsPopup : AMPopupStandard
{
	[Header("Header")]
	[SerializeField]
	private UILabel _iataCode;

	[SerializeField]
	private UILabel _name;

	[SerializeField]
	private UITexture _flag;

	[SerializeField]
	private HubAndLineCategoryTextureAdapter _categoryTexture;

	[Header("Info")]
	[SerializeField]
	private UIInput _description;

	[SerializeField]
	private UILabel _aircraftCount;

	[SerializeField]
	private UILabel _routeCount;

	[SerializeField]
	private UILabel _staffCount;

	[SerializeField]
	private UILabel _lineDistance;

	private FrozenHub _frozenHub;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		Init((FrozenHub)hash["hub"]);
	}

	public void Init(FrozenHub hub)
	{
		_frozenHub = hub;
		Hub hub2 = LoadingHandler.Hubs.hubList.FirstOrDefault((Hub x) => x.id == hub.id);
		_iataCode.text = hub2.airport.iata;
		// The header reads "IATA - City" when a city is set, else just the IATA code.
		if (!string.IsNullOrEmpty(hub2.airport.city))
		{
			_iataCode.text = _iataCode.text + " - " + hub2.airport.city;
		}
		_name.text = hub2.airport.name;
		WebTextureHelper.Instantiate(hub2.airport.country.flagPath, _flag).Load();
		_categoryTexture.SetCategoryTexture(hub2.airport.category);
		// A null or empty description falls back to the localized default text.
		_description.value = (AMTools.IsNullEmpty(hub.description) ? LocalizationManager.GetTermTranslation("Popup/SubsidiaryDetails/DefaultInput") : hub.description);
		_aircraftCount.text = AMTools.FormatNumberWithSeparator(hub.countAircrafts);
		_routeCount.text = AMTools.FormatNumberWithSeparator(hub.lines.Length);
		// Total staff is the recruits' workers plus every staff entry's workers; e.g. 3 recruits
		// with entries of 10 and 5 gives 18, written into #COUNT.
		int num = hub.iata.recruits.workers;
		Staff[] staff = hub.iata.staff;
		foreach (Staff staff2 in staff)
		{
			num += staff2.workers;
		}
		_staffCount.text = LocalizationManager.GetTermTranslation("Popup/SubsidiaryDetails/Employees").Replace("#COUNT", AMTools.FormatNumberWithSeparator(num));
		_lineDistance.text = AMTools.FormatNumberWithSeparator(hub.lineDistance);
	}

	public void GoToLines()
	{
	}

	public void GoToBonusStrategy()
	{
		Hashtable hashtable = new Hashtable();
		// "hub" is the key that SubsidiaryDetailsBonus.InitWithParams casts back to FrozenHub.
		hashtable.Add("hub", _frozenHub);
		PopupOpener.HashOpenSubsidiaryDetailsBonusPopup(hashtable);
	}

	public void GoToStaff()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("hubId", _frozenHub.id);
		hashtable.Add("iataData", _frozenHub.iata);
		PopupOpener.HashOpenSubsidiaryDetailsWorkerDistributionPopup(hashtable);
	}

	public void GoToRecuperation()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("hubId", _frozenHub.id);
		// These are the two keys SubsidiaryDetailsRetrieveConditionsPopup.InitWithParams reads:
		// "hubId" for its request and "hub" for passing on.
		hashtable.Add("hub", _frozenHub);
		PopupOpener.HashOpenSubsidiaryDetailsRetrieveConditionsPopup(hashtable);
	}
}
