/*
 * Sorts and filters hub-to-buy entries, as the hub-purchase form of the generic filter handler.
 * PrepareForFilter hands the list back unchanged, so nothing is removed before sorting.
 * FilterByType orders entries by the typeFilter code, and the codes mean different orders while
 * API_AM_Info.IsInTuto is true. FilterByCategory keeps entries on one side of a category threshold
 * that is derived from categoryFilter.
 */
using System.Collections.Generic;
using System.Linq;

public class HubFilterHandler : FilterHandler<SortableHubToBuyHub>
{
    /// <summary>
    /// Returns the same list instance, because hubs have no pre-selection step.
    /// </summary>
    protected override List<SortableHubToBuyHub>
        PrepareForFilter(List<SortableHubToBuyHub> content) => content;

    protected override List<SortableHubToBuyHub> FilterByType(List<SortableHubToBuyHub> content)
    {
        // Outside tutorial mode, codes 0-5 sort by category, price and IATA code. In tutorial
        // mode, codes 2-3 sort by IATA code and 4 is TOP, so one code means different orders in
        // the two modes. Any code not listed returns the content in its incoming order.
        if (!API_AM_Info.IsInTuto)
        {
            switch (typeFilter)
            {
                case 0:
                    content = content.OrderByDescending(arg => arg.HubToBuy.category).ToList();
                    break;
                case 1:
                    content = content.OrderBy(arg => arg.HubToBuy.category).ToList();
                    break;
                case 2:
                    content = content.OrderByDescending(arg => arg.HubToBuy.priceToPay).ToList();
                    break;
                case 3:
                    content = content.OrderBy(arg => arg.HubToBuy.priceToPay).ToList();
                    break;
                case 4:     
                    content = content.OrderBy(arg => arg.HubToBuy.iata).ToList();
                    break;
                case 5:     
                    content = content.OrderByDescending(arg => arg.HubToBuy.iata).ToList();
                    break;
            }
        }
        else
        {
            switch (typeFilter)
            {
                // Descendant Category
                case 0:
                    content = content.OrderByDescending(arg => arg.HubToBuy.category).ToList();
                    break;
                // Ascendant Category
                case 1:
                    content = content.OrderBy(arg => arg.HubToBuy.category).ToList();
                    break;
                // Ascendant IATA
                case 2:
                    content = content.OrderBy(arg => arg.HubToBuy.iata).ToList();
                    break;
                // Descendant IATA
                case 3:
                    content = content.OrderByDescending(arg => arg.HubToBuy.iata).ToList();
                    break;
                // TOP
                case 4:
                    // Ties on activity are broken by higher category first; entries that still tie
                    // keep their incoming order, because LINQ ordering is stable.
                    content = content.OrderByDescending(arg => arg.HubToBuy.activity)
                        .ThenByDescending(arg => arg.HubToBuy.category).ToList();
                    break;
            }
        }

        return content;
    }

    protected override List<SortableHubToBuyHub> FilterByCategory(List<SortableHubToBuyHub> content)
    {
        // The integer division packs the threshold and its direction into one number. For example,
        // categoryFilter 0 gives 2, so nbr is 1 and the remainder is even, which keeps category >=
        // 1. categoryFilter 1 gives 3, so nbr is 1 and the remainder is odd, which keeps category
        // <= 1. categoryFilter 4 gives 6, which keeps category >= 3.
        var categoryValue = categoryFilter + 2;
        var nbr = categoryValue / 2;
        if (categoryValue % 2 == 1)
            return content.Where(arg => arg.GetCategory() <= nbr).ToList();

        return content.Where(arg => arg.GetCategory() >= nbr).ToList();
    }
}
