/*
 * Shows or hides the flights, income and ranking widgets and gives all three a shared width based
 * on how many are visible. GetWidth picks a smaller width when more widgets share the row.
 * RepositionTable lets callers relayout the table after the sizes change.
 */
using UnityEngine;


public class ElementResizer : MonoBehaviour
{

    const int Base = 500;
    const int Resized = 750;
    const int Max = 1500;

    #region Fields

    [SerializeField] UITable _table;
    [SerializeField] UIWidget _flightsWidget;
    [SerializeField] UIWidget _incomeWidget;
    [SerializeField] UIWidget _rankingWidget;

    #endregion

    #region Public methods

    public void SetSize(bool showFlights, bool showIncome, bool showRanking)
    {
        _flightsWidget.gameObject.SetActive(showFlights);
        _incomeWidget.gameObject.SetActive(showIncome);
        _rankingWidget.gameObject.SetActive(showRanking);

	    int width = GetWidth(showFlights, showIncome, showRanking);

	    // The width is also written to hidden widgets, so they already have the right size if they
	    // are shown later.
	    _flightsWidget.width = width;
	    _incomeWidget.width = width;
	    _rankingWidget.width = width;
    }

    public void RepositionTable()
    {
        _table.Reposition();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// With all three shown the width is 500. With exactly two shown it is 750, for example flights
    /// and ranking. With one or none shown it is 1500.
    /// </summary>
    static int GetWidth(bool showFlights, bool showIncome, bool showRanking)
    {
        if (showFlights && showIncome && showRanking)
        {
            return Base;
        }
        if (showFlights && showIncome || showIncome && showRanking || showFlights && showRanking)
        {
            return Resized;
        }

        return Max;
    }

    #endregion
}
