/*
 * A gazette category that shows the current events and never reports itself active.
 */
using APIJSON.GAZETTE;
using UnityEngine;

public class GazetteHeadlines : GazetteCat
{
    protected override CompanyEvent[] GetEventType()
    {
        return _gazette.currentEvents;
    }

    protected override bool IsActive()
    {
        return false;
    }
}
