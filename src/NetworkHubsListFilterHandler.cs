/*
 * Filters and sorts a list of hub items for display. Typing in the footer search box stores the
 * text and triggers the inherited ApplyFilter, which re-runs the overrides here. The name step
 * keeps hubs whose display name contains the text. The type step sorts by name, performance,
 * benefits or ca, as chosen by typeFilter. SortableNetworkHubItem wraps one Hub record and exposes
 * its name, id and airport category to the shared filter code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_HUBS;
using UnityEngine;

public class NetworkHubsListFilterHandler : FilterHandler<SortableNetworkHubItem>
{
    public const int MAX_OBJECT_IN_LIST = 10;

    private string _nameFilterString;

    public NetworkHubsListFilterHandler()
    {
        // The event is reached through the type name, so it is static, and its handler list keeps
        // this instance alive until the handler is removed.
        FooterSearchButton.OnSearchChanged += NameFilterChanged;
    }

    ~NetworkHubsListFilterHandler()
    {
        FooterSearchButton.OnSearchChanged -= NameFilterChanged;
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();
        // Detaching here, after the base listeners, is what lets a discarded handler be collected
        // and stop reacting to searches.
        FooterSearchButton.OnSearchChanged -= NameFilterChanged;
    }

    private void NameFilterChanged(string nameFilterString)
    {
        // Skips a full re-filter when the search text has not actually changed.
        if (_nameFilterString == nameFilterString)
            return;

        _nameFilterString = nameFilterString;
        ApplyFilter();
    }

    protected override List<SortableNetworkHubItem> PrepareForFilter(List<SortableNetworkHubItem> content)
    {
        // A null or empty search returns the same list instance untouched, so every hub stays
        // visible.
        if (string.IsNullOrEmpty(_nameFilterString))
            return content;

        // Matching is a case-insensitive substring test on the full display name. For example,
        // "river" matches "XYZ Rivertown Field", and so does "xyz river", because the code and
        // city are joined by a space.
        return content.Where(hub => hub.GetName().ToLower().Contains(_nameFilterString.ToLower())).ToList();
    }

    //All
    protected override List<SortableNetworkHubItem> FilterByCategory(List<SortableNetworkHubItem> content)
    {
        return content;
    }
    
    protected override List<SortableNetworkHubItem> FilterByType(List<SortableNetworkHubItem> content)
    {
        // Buttons come in pairs over one key: name sorts ascending first, while the numeric keys
        // sort descending first. Any other button leaves the incoming order as it is. OrderBy is
        // stable, so tied hubs keep their filtered order.
        switch (typeFilter)
        {
            case TypeButton.FirstTypeButton:
                return content.OrderBy(hub => hub.GetName()).ToList();
            
            case TypeButton.SecondTypeButton:
                return content.OrderByDescending(hub => hub.GetName()).ToList();
            
            case TypeButton.ThirdTypeButton:
                return content.OrderByDescending(hub => hub.HubProfile.performance).ToList();
            
            case TypeButton.FourthTypeButton:
                return content.OrderBy(hub => hub.HubProfile.performance).ToList();
            
            case TypeButton.FifthTypeButton:
                return content.OrderByDescending(hub => hub.HubProfile.benefits).ToList();
            
            case TypeButton.SixthTypeButton:
                return content.OrderBy(hub => hub.HubProfile.benefits).ToList();
            
            case TypeButton.SeventhTypeButton:
                return content.OrderByDescending(hub => hub.HubProfile.ca).ToList();
            
            case TypeButton.EighthTypeButton:
                return content.OrderBy(hub => hub.HubProfile.ca).ToList();
            
            default:
                return content;
        }
    }
}

public class SortableNetworkHubItem : SortableContent
{
    public readonly Hub HubProfile;

    public SortableNetworkHubItem(Hub hubProfile)
    {
        HubProfile = hubProfile;
    }

    public override string GetName()
    {
        // The display name joins the code, city and airport name with single spaces, for example
        // "XYZ Rivertown Field". Search and name sorting both use this string.
        return HubProfile.airport.iata + " " + HubProfile.airport.city + " " + HubProfile.airport.name;
    }

    public override int GetID()
    {
        return HubProfile.id;
    }

    public override int GetCategory()
    {
        return HubProfile.airport.category;
    }
}
