using UnityEngine;

/// <summary>
/// One flight of the day in the Daily Flights popup: a bar in its line's colour, with the line's name when wide enough.
/// </summary>
public class DailyPlanningFlight : MonoBehaviour
{
    [SerializeField] private UIWidget _itemWidget;
    [SerializeField] private UISprite _background;
    [SerializeField] private UILabel _nameLabel;

    public UIWidget ItemWidget => _itemWidget;

    // The line's colour, as the server sends it ("#RRGGBB").
    public void SetBackgroundColor(string hexColor)
    {
        _background.color = AMTools.HexToColor(hexColor);
    }

    public void SetName(string lineName)
    {
        _nameLabel.text = lineName;
    }
}
