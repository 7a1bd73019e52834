/*
 * On iPhone X, copies one safe-area inset from the layout handler onto one anchor of the widget;
 * From picks the inset, to picks the anchor.
 */
using UnityEngine;
using I2.Loc;

public class iPhoneXMicroManagement : MonoBehaviour
{
    public enum Side
    {
        Left,
        Right,
        Bottom,
        Top
    }

    #region Variables
    ////Public references
    public iPhoneXLayoutHandler iPhoneXLayout;
    public UIWidget widget;
    ////Properties
    //Publics
    public Side From;
    public Side to;
    #endregion
    #region Mono Behaviour's Callback Functions
    private void Start()
    {
        // On other devices the anchors are left unchanged.
        if (iPhoneXLayoutHandler.IsiPhoneX)
            SetLayout();
    }
    #endregion
    void SetLayout()
    {
        // Stays 0 only in the default branch, which no Side value reaches.
        int Value = 0;
        switch (From)
        {
            case Side.Left:
                Value = iPhoneXLayout.iPhoneXLayout.left;
                break;
            case Side.Right:
                Value = iPhoneXLayout.iPhoneXLayout.right;
                break;
            case Side.Bottom:
                Value = iPhoneXLayout.iPhoneXLayout.bottom;
                break;
            case Side.Top:
                Value = iPhoneXLayout.iPhoneXLayout.top;
                break;
            default:
                break;
        }

        // From Top with to Left sets the left anchor's absolute offset to the top inset.
        switch (to)
        {
            case Side.Left:
                widget.leftAnchor.absolute = Value;
                break;
            case Side.Right:
                widget.rightAnchor.absolute = Value;
                break;
            case Side.Bottom:
                widget.bottomAnchor.absolute = Value;
                break;
            case Side.Top:
                widget.topAnchor.absolute = Value;
                break;
            default:
                break;
        }
    }
}
