/*
 * Fills one row of labels from a checked aircraft record. The row shows model and aircraft name
 * joined by a dash, initial durability and current wear as two-decimal percentages, and the mark
 * text. Init also keeps the record in a field.
 */
using UnityEngine;

public class BobAircraftRepairItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _aircraftNameModelLabel;
    [SerializeField]
    private UILabel _oldWearLabel;
    [SerializeField]
    private UILabel _newWearLabel;
    [SerializeField]
    private UILabel _ageLabel;

    private APIJSON.MAINTENANCE.AircraftChecked _aircraftChecked;

    public void Init(APIJSON.MAINTENANCE.AircraftChecked aircraftChecked)
    {
        _aircraftChecked = aircraftChecked;
        _aircraftNameModelLabel.text = _aircraftChecked.model.name + " - " + _aircraftChecked.name;
        _oldWearLabel.text = AMTools.FormatDecimal(_aircraftChecked.initialDurability, 2) + "%";
        _newWearLabel.text = AMTools.FormatDecimal(_aircraftChecked.wear, 2) + "%";
        _ageLabel.text = _aircraftChecked.mark;
    }
}
