/*
 * The right-side overlay panel, which registers itself as a static Instance and places its hidden
 * position 2048 units to the right of its open position. The base setup then runs as its own
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class RightOverlayPanelManager : OverlayPanelManager
{
    #region Fields
    public static RightOverlayPanelManager Instance;
    #endregion

	#region Unity Lifecycle

	protected override IEnumerator Start() 
	{
	    Instance = this;

		// This sets the start point before the base Start coroutine captures the open end and
		// rewinds to it.
		PanelTweenPosition.from = PanelTweenPosition.to + Vector3.right * 2048;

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
