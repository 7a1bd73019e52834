/*
 * Maps a footer list selection to an account book type and period, then broadcasts both through a
 * static event. Ids 0–2 give history and 3–5 forecast, each cycling daily, weekly, monthly.
 */
using APIJSON.BFA_HUBS;
using Helper;
using UnityEngine;
using static FooterSelectAccountBookParametersButton;

public class FooterSelectAccountBookParametersButton : FooterDynamicList
{
	private const string HistoryType = "history";

	private const string ForecastType = "forecast";

	/// <summary>
	/// Static, so selections from every instance reach all subscribers.
	/// </summary>
	public static event OnAccountBookParametersChangedHandler OnAccountBookParametersChanged;

    void AccountBookParametersChanged(int category)
    {
		// Without subscribers the delegate is null and invoking it would throw.
		if (OnAccountBookParametersChanged != null) {
			OnAccountBookParametersChanged(GetTypeAccountingBy(category), GetPeriodByID(category));
		}
    }

    /// <summary>
    /// Unlisted ids fall back to daily; for example, 4 yields weekly.
    /// </summary>
    string GetPeriodByID(int id)
    {
        switch (id)
        {
            case 1:
            case 4:
                return "weekly";
            case 2:
            case 5:
                return "monthly";
            case 0:
            case 3:
            default:
                return "daily";
        }
    }

    /// <summary>
    /// Ids outside 0–5 default to history, so 9 gives history with daily.
    /// </summary>
    string GetTypeAccountingBy(int id)
    {
        switch (id)
        {
            case 0:
            case 1:
            case 2:
                return HistoryType;

            case 3:
            case 4:
            case 5:
                return ForecastType;
            default:
                return HistoryType;
        }
    }

    protected override void ElementSelected()
    {
        // The event is raised before the base selection handling runs.
        AccountBookParametersChanged(GetCurrentDataId());
        base.ElementSelected();
    }

	public delegate void OnAccountBookParametersChangedHandler(string type, string period);
}
