/*
 * Country choice for the line step; it logs analytics after the base setup.
 */
using UnityEngine;

public class TutoCountryLine : TutoCountries
{
    public override void SetParameters()
    {
        base.SetParameters();
        AMTools.AnalyticsTrackEvent("step13_2_country");
    }
}
