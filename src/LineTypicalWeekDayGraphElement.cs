/*
 * Sets up one graph element by showing or hiding its cargo object and re-laying out its table,
 * then turning on each warning icon whose matching value exceeds the threshold.
 */
using UnityEngine;

public class LineTypicalWeekDayGraphElement : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _warningIcons;
    [SerializeField]
    private GameObject _cargoObject;
    [SerializeField]
    private UITable _table;

    private float[] _values;
    private int _warningThreshold;
    
    public void Init(float[] values, int warningThreshold, bool hasCargo)
    {
        _values = values;
        _warningThreshold = warningThreshold;
        ShowCargo(hasCargo);
        DisplayWarningIcons();
    }

    private void DisplayWarningIcons()
    {
        for (int i = 0; i < _warningIcons.Length; i++)
        {
            // Needs at least as many values as icons, and the test is strict, so a value of 5
            // against a threshold of 5 hides the icon.
            _warningIcons[i].SetActive(_values[i] > _warningThreshold);
        }
    }

    private void ShowCargo(bool show)
    {
        _cargoObject.SetActive(show);
        // Re-lays out the table after the cargo object is shown or hidden.
        _table.Reposition();
    }
}
