/*
 * Wraps a HubToBuyHub for the sortable-content code. The name joins IATA code, city and hub name
 * with " - ", and the id and category are read straight from the hub.
 */
using System;
using APIJSON.HUBS;

[Serializable]
public class SortableHubToBuyHub : SortableContent
{
    public HubToBuyHub HubToBuy;

    public SortableHubToBuyHub(HubToBuyHub hubToBuy)
    {
        HubToBuy = hubToBuy;
    }

    public override string GetName()
    {
        return HubToBuy.iata + " - " + HubToBuy.city + " - " + HubToBuy.name;
    }

    public override int GetID()
    {
        return HubToBuy.id;
    }

    public override int GetCategory()
    {
        return HubToBuy.category;
    }
}
