/*
 * Builds a category predicate from an index into a sequence of alternating "at least n" and "at
 * most n" choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SelectingCategoryFilter<TContent> : SelectingFilter<TContent>
    where TContent : SortableContent
{
    public SelectingCategoryFilter(int category)
    {
        // The value is shifted by 2 and halved, so the parity picks the comparison. Index 2 gives
        // 4, so the predicate is category at least 2. Index 3 gives 5, so it is at most 2.
        var category1 = category + 2;
        var nbr = category1 / 2;

        if (category1 % 2 == 1)
        {
            this.keySelector = arg => arg.GetCategory() <= nbr;
        }
        else
        {
            this.keySelector = arg => arg.GetCategory() >= nbr;
        }
    }

    /// <summary>
    /// Uses the given predicate as is, without deriving one from category.
    /// </summary>
    public SelectingCategoryFilter(Func<TContent, bool> keySelector, int category) : base(keySelector)
    {
    }

    public override List<TContent> FilterContent(List<TContent> content)
    {
        return content.Where(keySelector).ToList();
    }
}
