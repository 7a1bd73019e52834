/*
 * Abstract base that pairs a key selector with one list-filtering operation each subclass defines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Filter<TContent, TSelector> : I_Filter<TContent, TSelector>
    where TContent : SortableContent
{
    /// <summary>
    /// Left unset by the parameterless constructor, so subclasses using it assign it themselves.
    /// </summary>
    protected Func<TContent, TSelector> keySelector;

    protected Filter()
    {
    }

    public Filter(Func<TContent, TSelector> keySelector)
    {
        this.keySelector = keySelector;
    }

    public abstract List<TContent> FilterContent(List<TContent> content);
}
