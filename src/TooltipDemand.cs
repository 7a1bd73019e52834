/*
 * Shows the remaining demand per cabin class and cargo for one line on one day in a tooltip,
 * colours each figure by its sign, and widens the tooltip to fit. One component registers itself
 * through Init into a static field, which the static SetValues then writes to, so Init must run
 * before any SetValues call.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class TooltipDemand
{
    public UILabel prefix;
    public UILabel EcoValue;
    public UILabel EcoLabel;
    public UILabel AffValue;
    public UILabel AffLabel;
    public UILabel PremValue;
    public UILabel PremLabel;
    public UILabel CargoValue;
    public UILabel CargoLabel;

    /// <summary>
    /// Shared by SetValues; it stays null until Init runs, and the last Init call wins.
    /// </summary>
    static TooltipDemand instance;
	
	// Use this for initialization
	public void Init () {
        instance = this;
	}

    public static void SetValues(int lineID, int day, bool delete, bool sameDay)
    {
        LineInfoAgenda line = LineAgendaProgUpdater.lines.Find(element => element.id == lineID);
        Demand dem = line.remainingDemand[day];
        Demand used = line.remainingDemand[day];
        APIJSON.AIRCRAFTS.AircraftProfile currentPlanePrams = API_AM_Info.currentPlaneInPlanning;
        // Capacity of the plane being planned: its seats per class, plus its payload as cargo.
        Demand newDem = new Demand(currentPlanePrams.seats.eco, currentPlanePrams.seats.business, currentPlanePrams.seats.first, (int)currentPlanePrams.payload);

        // On a different day, placing the plane subtracts twice its capacity from the day's
        // remaining demand and deleting it adds that back; on the same day the figures are shown
        // unchanged.
        if (!sameDay)
        {
            if (!delete)
                used = dem - newDem * 2;
            else
                used = dem + newDem * 2;
        }
        else
            used = dem;

        instance.EcoValue.text = used.eco.ToString();
        // Zero counts as a positive figure.
        if (used.eco >= 0)
            instance.EcoValue.color = API_AM_Info._positiveFigureColor;
        else
            instance.EcoValue.color = API_AM_Info._negativeFigureColor;

        instance.AffValue.text = used.buisness.ToString();
        if (used.buisness >= 0)
            instance.AffValue.color = API_AM_Info._positiveFigureColor;
        else
            instance.AffValue.color = API_AM_Info._negativeFigureColor;

        instance.PremValue.text = used.first.ToString();
        if (used.first >= 0)
            instance.PremValue.color = API_AM_Info._positiveFigureColor;
        else
            instance.PremValue.color = API_AM_Info._negativeFigureColor;

        instance.CargoValue.text = used.cargo.ToString();
        if (used.cargo >= 0)
            instance.CargoValue.color = API_AM_Info._positiveFigureColor;
        else
            instance.CargoValue.color = API_AM_Info._negativeFigureColor;

        // The tooltip width is the sum of all nine label widths plus padding, which is doubled to
        // 60 on HD screens.
        AircraftPlanningUpdater.GetDemandTooltip().GetComponent<UIWidget>().width = instance.prefix.width + instance.EcoValue.width + instance.EcoLabel.width + instance.AffValue.width + instance.AffLabel.width + instance.PremValue.width + instance.PremLabel.width
            + instance.CargoValue.width + instance.CargoLabel.width + (AMTools.isHD ? 60 : 30);
    }
}
