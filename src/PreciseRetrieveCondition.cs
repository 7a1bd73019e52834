/*
 * Fills one condition row: the detail text, a status sprite coloured green or red, and an optional
 * title.
 */
using UnityEngine;

public class PreciseRetrieveCondition : MonoBehaviour
{
    private static Color OkColor = new Color32(130, 194, 35, 255);
    private static Color NOkColor = new Color(255, 0, 0);

    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _detailLabel;
    [SerializeField] private UISprite _status;

    public void Init(bool isOk, string details, string title = null)
    {
        _detailLabel.text = details;
        _status.color = isOk ? OkColor : NOkColor;
        // A null or empty title leaves the title label as it already is.
        if (!AMTools.IsNullEmpty(title))
        {
            _title.text = title;
        }
    }
}
