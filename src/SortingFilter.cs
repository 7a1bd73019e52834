/*
 * Base for filters whose selector yields a sort key.
 */
using System;

public abstract class SortingFilter<TContent, TSelector> : Filter<TContent, TSelector>
    where TContent : SortableContent

{
    public SortingFilter(Func<TContent, TSelector> keySelector) : base(keySelector)
    {
    }


}
