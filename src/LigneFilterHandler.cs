/*
 * Filters and sorts open hub lines for a chosen aircraft. PrepareForFilter drops lines beyond
 * CurrentAircraft's range, then lines below its category, so CurrentAircraft must be assigned
 * before filtering. FilterByType orders the remaining lines by the typeFilter code.
 * FilterByCategory passes categoryFilter to SelectingCategoryFilter, which decides what that value
 * selects.
 */
using System.Collections.Generic;
using System.Linq;

public class LigneFilterHandler : FilterHandler<SortableOpenHubLigne>
{
    /// <summary>
    /// Only distance and cat are read by this class; name and speed are carried along unused here.
    /// </summary>
    public struct Aircraft
    {
        public int distance;
        public string name;
        public int cat;
        public int speed;
    }

    /// <summary>
    /// This is a struct field, so assigning it copies all four values. The selection lambdas read
    /// it through this at the moment they run, not when the filter objects are built.
    /// </summary>
    public Aircraft CurrentAircraft;

    /// <summary>
    /// The range check is inclusive: with distance 5000, a line of 5000 is kept and one of 5001 is
    /// dropped.
    /// </summary>
    private List<SortableOpenHubLigne> SelectByAircraftDistance(List<SortableOpenHubLigne> content) =>
        new SelectingFilter<SortableOpenHubLigne>(
            arg => arg.OpenHubLine.distance <= CurrentAircraft.distance).FilterContent(content);

    /// <summary>
    /// Keeps lines whose category is equal to or higher than the aircraft's cat.
    /// </summary>
    private List<SortableOpenHubLigne> SelectByAircraftCategory(List<SortableOpenHubLigne> content) =>
        new SelectingFilter<SortableOpenHubLigne>(
            arg => arg.OpenHubLine.category >= CurrentAircraft.cat).FilterContent(content);

    /// <summary>
    /// The distance selection runs first and the category selection second. Both only remove items,
    /// so swapping them gives the same result.
    /// </summary>
    protected override List<SortableOpenHubLigne> PrepareForFilter(List<SortableOpenHubLigne> content) =>
        SelectByAircraftCategory(SelectByAircraftDistance(content));


    protected override List<SortableOpenHubLigne> FilterByType(List<SortableOpenHubLigne> content)
    {
        // Codes 0-7 mean the same orders in both modes; only tutorial mode adds code 8. A code
        // that is not listed leaves the content unsorted.
        if (!API_AM_Info.IsInTuto)
        {
            switch (typeFilter)
            {
                // Descendant Category
                case 0:
                    content = content.OrderByDescending(arg => arg.OpenHubLine.category).ToList();
                    break;
                // Ascendant Category
                case 1:
                    content = content.OrderBy(arg => arg.OpenHubLine.category).ToList();
                    break;
                // Descendant Distance
                case 2:
                    content = content.OrderByDescending(arg => arg.OpenHubLine.distance).ToList();
                    break;
                // Ascendant Distance
                case 3:
                    content = content.OrderBy(arg => arg.OpenHubLine.distance).ToList();
                    break;
                // Descendant Price
                case 4:
                    // Sorts on the final price, not on any other part of the price object.
                    content = content.OrderByDescending(arg => arg.OpenHubLine.price.final).ToList();
                    break;
                // Ascendant Price
                case 5:
                    content = content.OrderBy(arg => arg.OpenHubLine.price.final).ToList();
                    break;
                // Ascendant IATA
                case 6:
                    content = content.OrderBy(arg => arg.OpenHubLine.iata).ToList();
                    break;
                // Descendant IATA
                case 7:
                    content = content.OrderByDescending(arg => arg.OpenHubLine.iata).ToList();
                    break;
            }
        }
        else
        {
            switch (typeFilter)
            {
                // Descendant Category
                case 0:
                    content = content.OrderByDescending(arg => arg.OpenHubLine.category).ToList();
                    break;
                // Ascendant Category
                case 1:
                    content = content.OrderBy(arg => arg.OpenHubLine.category).ToList();
                    break;
                // Descendant Distance
                case 2:
                    content = content.OrderByDescending(arg => arg.OpenHubLine.distance).ToList();
                    break;
                // Ascendant Distance
                case 3:
                    content = content.OrderBy(arg => arg.OpenHubLine.distance).ToList();
                    break;
                // Descendant Price
                case 4:
                    content = content.OrderByDescending(arg => arg.OpenHubLine.price.final).ToList();
                    break;
                // Ascendant Price
                case 5:
                    content = content.OrderBy(arg => arg.OpenHubLine.price.final).ToList();
                    break;
                // Ascendant IATA
                case 6:
                    content = content.OrderBy(arg => arg.OpenHubLine.iata).ToList();
                    break;
                // Descendant IATA
                case 7:
                    content = content.OrderByDescending(arg => arg.OpenHubLine.iata).ToList();
                    break;
                // TOP
                case 8:
                    // Ties on activity fall back to higher category, and remaining ties keep their
                    // incoming order because LINQ ordering is stable.
                    content = content.OrderByDescending(arg => arg.OpenHubLine.activity)
                        .ThenByDescending(arg => arg.OpenHubLine.category).ToList();
                    break;
            }
        }

        return content;
    }

    /// <summary>
    /// Unlike HubFilterHandler, which decodes categoryFilter inline, this class leaves its meaning
    /// to SelectingCategoryFilter.
    /// </summary>
    private List<SortableOpenHubLigne> SelectByLineCategory(List<SortableOpenHubLigne> content) =>
        new SelectingCategoryFilter<SortableOpenHubLigne>(categoryFilter).FilterContent(content);


    protected override List<SortableOpenHubLigne> FilterByCategory(List<SortableOpenHubLigne> content) =>
        SelectByLineCategory(content);
}
