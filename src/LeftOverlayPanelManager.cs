/*
 * The left-side overlay panel, which registers itself as a static Instance and places its hidden
 * position 2048 units to the left of its open position. The base setup then runs as its own
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class LeftOverlayPanelManager : OverlayPanelManager
{
    public static LeftOverlayPanelManager Instance;
    #region Unity Lifecycle

    protected override IEnumerator Start()
    {
        Instance = this;

        // This runs before the base Start coroutine, which waits 0.2 seconds before capturing the
        // end point and rewinding.
        PanelTweenPosition.from = PanelTweenPosition.to + Vector3.left * 2048;

        StartCoroutine(base.Start());
        yield return null;
    }

    #endregion

    #region Public methods

    public static void StaticCloseIfOpened()
    {
        // This needs Start to have set Instance first.
        Instance.CloseIfOpened();
    }

    #endregion
}
