/*
 * Fills the list on Awake from LoadingHandler.Hubs.hubList, so the hub list must already be
 * loaded. The list holds an "all hubs" entry with id 0, then one entry per hub labelled with its
 * airport IATA code and carrying the hub id. Selecting raises OnHubChanged with null for id 0.
 */
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_HUBS;
using Helper;
using UnityEngine;
using static FooterSelectHubButton;

public class FooterSelectHubButton : FooterDynamicList
{
	private APIJSON.BFA_HUBS.Hub[] hubs;

	public static event OnHubChangedHandler OnHubChanged;

	private void HubChanged(int index)
	{
		if (OnHubChanged != null)
		{
			if (index == 0)
			{
				OnHubChanged(null);
			}
			else
			{
				// Otherwise passes the hub with that id, or null if none matches.
				OnHubChanged(hubs.FirstOrDefault((APIJSON.BFA_HUBS.Hub hub) => hub.id == index));
			}
		}
	}

	protected override void ElementSelected()
	{
		HubChanged(GetCurrentDataId());
		base.ElementSelected();
	}

	private void Awake()
	{
		base.Awake();
		LoadHubs();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
	}

	private void LoadHubs()
	{
		hubs = LoadingHandler.Hubs.hubList;
		List<FooterFilterItemData> list = new List<FooterFilterItemData>(hubs.Length + 1);
		list.Add(new FooterFilterItemData("Prefab/Hubs_Button/AllHubs", 0));
		list.AddRange(hubs.Select((APIJSON.BFA_HUBS.Hub t) => new FooterFilterItemData(t.airport.iata, t.id)));
		SetListValues(list);
	}

	public delegate void OnHubChangedHandler(APIJSON.BFA_HUBS.Hub hub);
}
