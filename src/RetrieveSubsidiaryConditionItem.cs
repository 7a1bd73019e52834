/*
 * Fills one condition row with a green or red status sprite and an optional title.
 */
using UnityEngine;

public class RetrieveSubsidiaryConditionItem : MonoBehaviour
{
    private static Color OkColor = new Color32(130, 194, 35, 255);
    private static Color NOkColor = new Color(255, 0, 0);

    [SerializeField] private UILabel _title;
    [SerializeField] private UISprite _status;

    public void Init(bool isOk, string title = null)
    {
        _status.color = isOk ? OkColor : NOkColor;
        // A null or empty title keeps whatever text the label already has.
        if (!AMTools.IsNullEmpty(title))
        {
            _title.text = title;
        }
    }
}
