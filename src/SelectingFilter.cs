/*
 * Keeps only the items for which the boolean key selector returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SelectingFilter<TContent> : Filter<TContent, bool>
    where TContent : SortableContent
{
    protected SelectingFilter()
    {
    }

    public SelectingFilter(Func<TContent, bool> keySelector) : base(keySelector)
    {
    }

    /// <summary>
    /// Keeps the input order and returns a new list.
    /// </summary>
    public override List<TContent> FilterContent(List<TContent> content)
    {
        return content.Where(keySelector).ToList();
    }
}
