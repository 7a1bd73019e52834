/*
 * Keeps a saved list of content and rebuilds a filtered view of it whenever the footer's search
 * text, category or filter type changes. The constructor subscribes to the footer buttons' static
 * events and reads their current values. Each change handler stores the new value and reruns
 * ApplyFilter. ApplyFilter matches names, then hands the list to the subclass's preparation step,
 * the shared category step and the subclass's type step, in that order. Listeners get the result
 * through OnFilterChanged. Callers should use RemoveListeners when done, because the static events
 * keep the handler reachable.
 */
using System.Collections.Generic;
using System.Linq;
using APIJSON;

public abstract class FilterHandler<T> where T : SortableContent
{
    /// <summary>
    /// The enum's order matters: categoryFilter holds its index, so index 0 keeps everything and
    /// index 5 (ThreeMinus) keeps categories up to 3.
    /// </summary>
    public enum CategoryFilter
    {
        OnePlus,
        One,
        TwoPlus,
        TwoMinus,
        ThreePlus,
        ThreeMinus,
        FourPlus,
        FourMinus,
        FivePlus,
        FiveMinus,
        SixPlus,
        SixMinus,
        SevenPlus,
        SevenMinus,
        EightPlus,
        EightMinus,
        NinePlus,
        NineMinus,
        Ten
    }

    /// <summary>
    /// The category starts from the footer button's current value, not from a fixed default.
    /// </summary>
    public int categoryFilter;
    public int typeFilter;
    /// <summary>
    /// The search text is not read from the footer here, so it starts empty until the search
    /// changes.
    /// </summary>
    public string nameFilter = string.Empty;
    public List<T> savedContent;
    public const int MAX_OBJECT_IN_LIST = 16;

    protected FilterHandler()
    {
        FooterSearchButton.OnSearchChanged += OnResearchChange;
        FooterSelectCategoryButton.OnCategoryChanged += OnCategoryChange;
        FooterSelectFilterTypeButton.OnFilterTypeChanged += OnFilterTypeChange;

        categoryFilter = FooterSelectCategoryButton.Category;
        typeFilter = FooterSelectFilterTypeButton.FilterType;
    }

    /// <summary>
    /// Runs only if RemoveListeners was never called. Setting the shared category back to 0 selects
    /// OnePlus, which keeps everything.
    /// </summary>
    ~FilterHandler()
    {
        FooterSearchButton.OnSearchChanged -= OnResearchChange;
        FooterSelectCategoryButton.OnCategoryChanged -= OnCategoryChange;
        FooterSelectFilterTypeButton.OnFilterTypeChanged -= OnFilterTypeChange;

        FooterSelectCategoryButton.Category = 0;
    }

    /// <summary>
    /// Unsubscribing by hand is needed because the static events hold references to this handler
    /// and would keep it from being collected.
    /// </summary>
    public virtual void RemoveListeners()
    {
        FooterSearchButton.OnSearchChanged -= OnResearchChange;
        FooterSelectCategoryButton.OnCategoryChanged -= OnCategoryChange;
        FooterSelectFilterTypeButton.OnFilterTypeChanged -= OnFilterTypeChange;
        // released: its finalizer would reset the shared category later, under the filter of a list opened since
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Reruns the filter only when the text actually differs, which skips redundant rebuilds and
    /// events.
    /// </summary>
    protected void OnResearchChange(string input)
    {
        if (nameFilter != input)
        {
            nameFilter = input;
            ApplyFilter();
        }
    }

    protected void OnCategoryChange(int category)
    {
        if (categoryFilter != category)
        {
            categoryFilter = category;
            ApplyFilter();
        }
    }

    protected void OnFilterTypeChange(int type)
    {
        if (typeFilter != type)
        {
            typeFilter = type;
            ApplyFilter();
        }
    }

    public delegate void OnFilterChangedHandler(T[] content);

    public event OnFilterChangedHandler OnFilterChanged;

    private void FilterChanged(T[] content)
    {
        OnFilterChanged?.Invoke(content);
    }

    /// <summary>
    /// Always raises OnFilterChanged, even when nothing matched; a null savedContent yields an
    /// empty array.
    /// </summary>
    public T[] ApplyFilter()
    {
        // Dictionary.Add throws if two saved items share an ID.
        var contentIDs = new Dictionary<int, string>();
        if (savedContent != null)
        {
            foreach (var s in savedContent)
            {
                contentIDs.Add(s.GetID(), s.GetName());
            }
        }

        // Only IDs in the returned set survive, and the second pass keeps savedContent's original
        // order.
        var foundedIDs = AMTools.FindValuesInDictionary(nameFilter, contentIDs);

        var content = new List<T>();

        if (savedContent != null)
        {
            foreach (var s in savedContent)
            {
                if (foundedIDs.Contains(s.GetID()))
                {
                    content.Add(s);
                }
            }
        }


        // The subclass may reorder or trim here before the shared category step runs.
        content = PrepareForFilter(content);

        content = FilterByCategory(content);

        content = FilterByType(content);



        var array = content.ToArray();

        FilterChanged(array);

        return array;
    }

    protected abstract List<T> PrepareForFilter(List<T> content);

    protected virtual List<T> FilterByCategory(List<T> content)
    {
        // categoryFilter is an int, so any value outside the enum's 0 to 18 range reaches default
        // and throws.
        switch ((CategoryFilter) categoryFilter)
        {
            // OnePlus returns the same list instance instead of a copy.
            case CategoryFilter.OnePlus:
                return content;
            case CategoryFilter.One:
                return content.Where(line => line.GetCategory() == 1).ToList();
            case CategoryFilter.TwoPlus:
                return content.Where(line => line.GetCategory() >= 2).ToList();
            case CategoryFilter.TwoMinus:
                return content.Where(line => line.GetCategory() <= 2).ToList();
            case CategoryFilter.ThreePlus:
                return content.Where(line => line.GetCategory() >= 3).ToList();
            case CategoryFilter.ThreeMinus:
                return content.Where(line => line.GetCategory() <= 3).ToList();
            case CategoryFilter.FourPlus:
                return content.Where(line => line.GetCategory() >= 4).ToList();
            case CategoryFilter.FourMinus:
                return content.Where(line => line.GetCategory() <= 4).ToList();
            case CategoryFilter.FivePlus:
                return content.Where(line => line.GetCategory() >= 5).ToList();
            case CategoryFilter.FiveMinus:
                return content.Where(line => line.GetCategory() <= 5).ToList();
            case CategoryFilter.SixPlus:
                return content.Where(line => line.GetCategory() >= 6).ToList();
            case CategoryFilter.SixMinus:
                return content.Where(line => line.GetCategory() <= 6).ToList();
            case CategoryFilter.SevenPlus:
                return content.Where(line => line.GetCategory() >= 7).ToList();
            case CategoryFilter.SevenMinus:
                return content.Where(line => line.GetCategory() <= 7).ToList();
            case CategoryFilter.EightPlus:
                return content.Where(line => line.GetCategory() >= 8).ToList();
            case CategoryFilter.EightMinus:
                return content.Where(line => line.GetCategory() <= 8).ToList();
            case CategoryFilter.NinePlus:
                return content.Where(line => line.GetCategory() >= 9).ToList();
            case CategoryFilter.NineMinus:
                return content.Where(line => line.GetCategory() <= 9).ToList();
            case CategoryFilter.Ten:
                return content.Where(line => line.GetCategory() == 10).ToList();
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The last step; its output becomes the array handed to listeners.
    /// </summary>
    protected abstract List<T> FilterByType(List<T> content);

}
