/*
 * Fills one row of five text labels from a single workers-repartition record, in one of three
 * layouts: by hub, by line, or by aircraft. Each Init method writes all five cells and formats
 * numeric values with separators. Each one also copies the record's raw retail price and worker
 * count into public fields, so other code can read them without parsing label text. Calling
 * another Init later overwrites every label and both fields.
 */
using UnityEngine;
using DG.Tweening;

public class WorkersRepartitionElement : MonoBehaviour
{


    public UILabel         desc1;
    public UILabel         desc2;
    public UILabel         desc3;
    public UILabel         desc4;
    public UILabel         desc5;
    public UISprite        background;



    /// <summary>
    /// Unformatted copy of the record's retail price, which every Init method stores; desc4 shows
    /// the same value with separators.
    /// </summary>
    public long             retailPrice;
    /// <summary>
    /// Unformatted worker count from the record, mirrored in formatted form by desc5.
    /// </summary>
    public long             employeeCount;


    #region Loading panel

    public void InitHub(APIJSON.IATA.IATAWorkersRepartitionElement element)
    {
        desc1.text = element.name;
        desc2.text = AMTools.FormatNumberWithSeparator(element.nbLines, false, false, false);
        desc3.text = AMTools.FormatNumberWithSeparator(element.nbAircraft, false, false, false);
        desc4.text = AMTools.FormatNumberWithSeparator(element.retailPrice, false, false, false);
        desc5.text = AMTools.FormatNumberWithSeparator(element.workers, false, false, false);

        retailPrice = element.retailPrice;
        employeeCount = element.workers;
    }


    public void InitLine(APIJSON.IATA.IATAWorkersRepartitionElement element)
    {
        desc1.text = element.name;
        // The line layout puts the airport name here, where InitHub shows the line count.
        desc2.text = element.airportName;
        desc3.text = AMTools.FormatNumberWithSeparator(element.nbAircraft, false, false, false);
        desc4.text = AMTools.FormatNumberWithSeparator(element.retailPrice, false, false, false);
        desc5.text = AMTools.FormatNumberWithSeparator(element.workers, false, false, false);

        retailPrice = element.retailPrice;
        employeeCount = element.workers;
    }

    public void InitAircraft(APIJSON.IATA.IATAWorkersRepartitionElement element)
    {
        // The aircraft layout shifts the columns: type name first, then the record's name, then
        // its current line.
        desc1.text = element.aircraftTypeName;
        desc2.text = element.name;
        // A null line name shows a dash; an empty string is written to the label unchanged.
        if (element.currentLineName == null)
        {
            desc3.text = "-";
        }
        else
        {
            desc3.text = element.currentLineName;
        }
        desc4.text = AMTools.FormatNumberWithSeparator(element.retailPrice, false, false, false);
        desc5.text = AMTools.FormatNumberWithSeparator(element.workers, false, false, false);

        retailPrice = element.retailPrice;
        employeeCount = element.workers;
    }



    #endregion

}
