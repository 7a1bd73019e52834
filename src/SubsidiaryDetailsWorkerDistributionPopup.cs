/*
 * Popup showing one hub's worker distribution: a header with the airport's IATA code, city, name
 * and flag, then recruit and agency-worker totals and one row per staff entry. InitWithParams
 * stores the hub id and IATA data from the hashtable before building either panel, since both read
 * those fields.
 */
using System.Collections;
using System.Linq;
using APIJSON.BFA_HUBS;
using APIJSON.HUBS;
using Helper;
using UnityEngine;

public class SubsidiaryDetailsWorkerDistributionPopup : AMPopupStandard
{
	[Header("Top panel")]
	[SerializeField]
	private UILabel _hubNameLabel;

	[SerializeField]
	private UITexture _flag;

	[Header("Table")]
	[SerializeField]
	private UILabel _recruitsAmountLabel;

	[SerializeField]
	private UILabel _agencyWorkersAmountLabel;

	[SerializeField]
	private SubsidiaryDetailsWorkerListElement[] _courseListElements;

	private Iata _iataData;

	private int _hubId;

	/// <summary>
	/// Searched afresh on every access, and null when no hub has the stored id.
	/// </summary>
	private Hub Hub => LoadingHandler.Hubs.hubList.FirstOrDefault((Hub x) => x.id == _hubId);

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		_hubId = (int)hash["hubId"];
		_iataData = (Iata)hash["iataData"];
		InitTopPanel();
		InitTable();
	}

	public void InitTopPanel()
	{
		_hubNameLabel.text = $"{Hub.airport.iata} - {Hub.airport.city} - {Hub.airport.name}";
		WebTextureHelper.Instantiate(Hub.airport.country.flagPath, _flag).Load();
	}

	public void InitTable()
	{
		_recruitsAmountLabel.text = AMTools.FormatNumberWithSeparator(_iataData.recruits.workers);
		_agencyWorkersAmountLabel.text = AMTools.FormatNumberWithSeparator(_iataData.agencyWorker.workers);
		// Needs at least one list element per staff entry.
		for (int i = 0; i < _iataData.staff.Length; i++)
		{
			_courseListElements[i].Init(_iataData.staff[i]);
		}
	}
}
