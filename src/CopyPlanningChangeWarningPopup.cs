/*
 * Lists the aircraft whose planning the copy will replace under the warning text, then waits for
 * the player. Confirming closes the popup and has the copy popup carry out the copy; the second
 * button only closes it.
 */
using System.Collections.Generic;
using System.Text;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Before a planning is copied: the aircraft whose planning will be replaced (with their shift); confirming copies.
/// </summary>
public class CopyPlanningChangeWarningPopup : ConfirmationPopup
{
    [SerializeField] private PlanningCopyPlanningPopup _copyPlanningPopup;

    public void Open(Dictionary<int, PlanningCopyPlanningPopup.SelectedAircraft> selectedAircrafts)
    {
        StringBuilder content = new StringBuilder(LocalizationManager.GetTermTranslation("Popup/PlanningCopy/ChangeWarning"));
        foreach (PlanningCopyPlanningPopup.SelectedAircraft selected in selectedAircrafts.Values)
        {
            content.Append('\n').Append(selected.Aircraft.name);
            // A non-zero shift follows the name, e.g. a shift of 3 gives "A320 (+3h)"; a zero
            // shift adds nothing.
            if (selected.ShiftValue.Value != 0)
                content.Append(" (+").Append(selected.ShiftValue.Value).Append("h)");
        }
        UpdatePopupContentLabel(content.ToString());

        // Old handlers are cleared first so that a reopened popup does not keep those of an
        // earlier opening.
        Action1Button.onClick.Clear();
        SetAction1(() =>
        {
            Close();
            _copyPlanningPopup.ValidateCopy();
        });
        Action2Button.onClick.Clear();
        SetAction2(Close);
        Open("");
    }
}
