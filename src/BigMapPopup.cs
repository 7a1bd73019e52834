/*
 * Popup that draws route lines on an earth map. Callers add lines with AddLine, then Open shows
 * the popup and draws them one frame later. Close clears the lines before the base close.
 */
using APIJSON.AIRLINE;
using System.Collections;
using UnityEngine;

public class BigMapPopup : MicroPopup
{
    float precision = 20;
    [SerializeField] private UITexture earthMap;
    [SerializeField] protected LinesHandler linesHandler;
    float coef;

    // ==============================
    // = UNITY FONCTION ============
    // ==============================
    void Awake()
    {
        // Ratio of the planisphere width to this map's width, passed to DrawLine to scale
        // coordinates onto the smaller map.
        coef = (float)FlightsInit.planisphereStatic.width / (float)earthMap.width;
    }

    public void AddLine(Airport departure, Airport arrival)
    {
        linesHandler.AddLine(departure, arrival, departure.coord, arrival.coord, precision, 1);
    }
    public void Open(int lineCount, int hubCount)
    {
        Open("");
        StartCoroutine(DrawLines(lineCount, hubCount));
    }
    public IEnumerator DrawLines(int lineCount, int hubCount)
    {
        yield return null;
        linesHandler.DrawLine(coef, earthMap, earthMap.gameObject, false,lineCount, hubCount);
    }

    public void ResetData()
    {
        linesHandler.ResetData();
    }

    public void Clear()
    {
        linesHandler.ClearLines();
    }
    
    public override void Close()
    {
        Clear();
        base.Close();
    }
}
