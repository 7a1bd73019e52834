/*
 * Continent-choice step of line creation: it keeps the hub and an optional aircraft from its
 * parameters, then passes both on with the chosen continent to the country selection popup.
 */
using System.Collections;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_HUBS;

public class LineCreationContinentSelection : AMPopupStandard
{
    private Hub _hub;
    private SimpleAircraftProfile _aircraft;

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _hub = (Hub) hash["hub"];

        // Without an aircraft entry, _aircraft stays null and is forwarded as null.
        if (hash["aircraft"] != null)
            _aircraft = (SimpleAircraftProfile) hash["aircraft"];
    }

    public void GoToCountrySelection(string continent)
    {
        var hash = new Hashtable {{"hub", _hub}, {"continent", continent}, {"aircraft", _aircraft}};
        PopupOpener.HashOpenLineCreationCountrySelection(hash, false, false, true, false);
    }
}
