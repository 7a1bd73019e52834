using UnityEngine;

/// <summary>
/// A scrolling list: its scroll view, the panel that clips it and the grid that lays out its rows
/// </summary>
public class AMScrollList : MonoBehaviour
{
    public UIScrollView scrollview;

    public UIPanel panel;

    public UIGrid grid;
}
