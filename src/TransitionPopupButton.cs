/*
 * A home page button that opens a transition popup by the name set in the inspector.
 */
using UnityEngine;

public class TransitionPopupButton : HomePageButton
{
    #region Fields

    /// <summary>
    /// This name is passed unchanged to AMPopupManagerLink.OpenTransitionPopup.
    /// </summary>
    [SerializeField] string _transitionPopupName;

	#endregion

    #region Public methods

    protected override void ButtonAction()
    {
        AMPopupManagerLink.Instance.OpenTransitionPopup(_transitionPopupName);
    }

	#endregion
}
