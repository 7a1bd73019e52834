/*
 * In HD mode, doubles the UIWidget size at Awake along the axes picked by direction.
 */
using UnityEngine;

public class WidgetHD : MonoBehaviour
{
    private UIWidget widget;
    public enum Direction
    {
        Both,
        Vertical,
        Horizontal
    }
    public Direction direction;
    // Use this for initialization
    void Awake()
    {
        if (AMTools.isHD)
        {
            widget = GetComponent<UIWidget>();
            // Both turns 100x50 into 200x100; Vertical doubles only the height and Horizontal only
            // the width.
            if (direction == Direction.Both)
            {
                widget.width = widget.width * 2;
                widget.height = widget.height * 2;
            }
            else if (direction == Direction.Vertical)
            {
                widget.height = widget.height * 2;
            }
            else if (direction == Direction.Horizontal)
            {
                widget.width = widget.width * 2;
            }
        }
    }
}
