/*
 * Gazette category that shows the published events and is marked as active.
 */
using APIJSON;
using APIJSON.GAZETTE;

public class GazetteComingSoon : GazetteCat
{
	protected override CompanyEvent[] GetEventType()
	{
		return _gazette.publishedEvents;
	}

	protected override bool IsActive()
	{
		return true;
	}
}
