/*
 * Switches between a normal and a selected look by activating exactly one of the two objects; each
 * method hides the old state before showing the new one.
 */
using UnityEngine;
using I2.Loc;

public class FinancialSummaryPanel : MonoBehaviour
{
    public GameObject normal;
    public GameObject selected;
    public GameObject rightPanel;

    public void OpenSelected()
    {
        normal.SetActive(false);
        selected.SetActive(true);
    }

    public void OpenNormal()
    {
        selected.SetActive(false);
        normal.SetActive(true);
    }
}
