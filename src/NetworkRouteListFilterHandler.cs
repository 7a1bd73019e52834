/*
 * Filters and sorts a list of route items with the same search and sort steps as the hub list.
 * Routes are matched and named by their second airport only. Typing in the footer search box
 * stores the text and calls the inherited ApplyFilter. typeFilter picks one of ten sort orders,
 * adding distance to the name, performance, benefits and ca sorts. Category filtering passes every
 * route through, and SortableNetworkRouteItem adapts one Route record to the shared
 * SortableContent interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_LINE;
using UnityEngine;

public class NetworkRouteListFilterHandler : FilterHandler<SortableNetworkRouteItem>
{
    private string _nameFilterString;
    
    public NetworkRouteListFilterHandler()
    {
        // OnSearchChanged is static, so this subscription keeps the handler reachable until
        // RemoveListeners detaches it.
        FooterSearchButton.OnSearchChanged += NameFilterChanged;
    }

    ~NetworkRouteListFilterHandler()
    {
        FooterSearchButton.OnSearchChanged -= NameFilterChanged;
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();
        FooterSearchButton.OnSearchChanged -= NameFilterChanged;
    }
    
    private void NameFilterChanged(string nameFilterString)
    {
        // Repeated identical search text does not re-run the filter.
        if (_nameFilterString == nameFilterString)
            return;

        _nameFilterString = nameFilterString;
        ApplyFilter();
    }
    
    protected override List<SortableNetworkRouteItem> PrepareForFilter(List<SortableNetworkRouteItem> content)
    {
        // With no search text, the original list object is returned, not a copy.
        if (string.IsNullOrEmpty(_nameFilterString))
            return content;

        // The lowercased route name must contain the lowercased query. For example, "town" keeps a
        // route whose name is "XYZ Rivertown Field".
        return content.Where(routeItem => routeItem.GetName().ToLower().Contains(_nameFilterString.ToLower())).ToList();
    }

    protected override List<SortableNetworkRouteItem> FilterByCategory(List<SortableNetworkRouteItem> content)
    {
        // Every route passes whatever category is selected.
        return content;
    }

    protected override List<SortableNetworkRouteItem> FilterByType(List<SortableNetworkRouteItem> content)
    {
        // Each sort builds a new list. Ties keep their incoming order because OrderBy and
        // OrderByDescending are stable. An unmatched button returns the input list unchanged.
        switch (typeFilter)
        {
            case TypeButton.FirstTypeButton:
                return content.OrderBy(routeItem => routeItem.GetName()).ToList();
            
            case TypeButton.SecondTypeButton:
                return content.OrderByDescending(routeItem => routeItem.GetName()).ToList();
            
            case TypeButton.ThirdTypeButton:
                return content.OrderByDescending(routeItem => routeItem.Route.performance).ToList();
            
            case TypeButton.FourthTypeButton:
                return content.OrderBy(routeItem => routeItem.Route.performance).ToList();
            
            case TypeButton.FifthTypeButton:
                return content.OrderByDescending(routeItem => routeItem.Route.benefits).ToList();
            
            case TypeButton.SixthTypeButton:
                return content.OrderBy(routeItem => routeItem.Route.benefits).ToList();
            
            case TypeButton.SeventhTypeButton:
                return content.OrderByDescending(routeItem => routeItem.Route.ca).ToList();
            
            case TypeButton.EighthTypeButton:
                return content.OrderBy(routeItem => routeItem.Route.ca).ToList();
            
            case TypeButton.NinethTypeButton:
                // The ninth and tenth buttons give the longest and shortest routes first,
                // respectively.
                return content.OrderByDescending(routeItem => routeItem.Route.distance).ToList();
            
            case TypeButton.TenthTypeButton:
                return content.OrderBy(routeItem => routeItem.Route.distance).ToList();
            
            default:
                return content;
        }
    }
}

public class SortableNetworkRouteItem : SortableContent
{
    public readonly Route Route;

    public SortableNetworkRouteItem(Route route)
    {
        Route = route;
    }

    public override string GetName()
    {
        // Only the second airport forms the name, so a search for the first airport's city finds
        // nothing.
        return Route.airportTwo.iata + " " + Route.airportTwo.city + " " + Route.airportTwo.name;
    }

    public override int GetID()
    {
        return Route.id;
    }

    public override int GetCategory()
    {
        // The category also comes from the second airport, although FilterByCategory in this
        // handler never uses it.
        return Route.airportTwo.category;
    }
}
