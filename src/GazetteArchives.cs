/*
 * Gazette category that shows the old events and is marked as not active.
 */
using APIJSON.GAZETTE;

public class GazetteArchives : GazetteCat
{
	protected override CompanyEvent[] GetEventType()
	{
		return _gazette.oldEvents;
	}

	protected override bool IsActive()
	{
		return false;
	}
}
