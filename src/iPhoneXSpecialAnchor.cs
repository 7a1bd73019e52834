/*
 * When it starts, copies one set of four offsets into the widget's absolute bottom, top, left and
 * right anchors. It uses the iPhone X set when iPhoneXLayoutHandler.IsiPhoneX is true and the
 * standard set otherwise.
 */
using UnityEngine;
using I2.Loc;

public class iPhoneXSpecialAnchor : MonoBehaviour
{
    #region Variables
    ////Public references
    public DeviceAnchor iPhoneXAnchor;
    public DeviceAnchor standardAnchor;
    public UIWidget widget;
    #endregion
    #region Mono Behaviour's Callback Functions
    void Start()
    {
        if (iPhoneXLayoutHandler.IsiPhoneX)
            SetiPhoneXAnchors();
        else
            SetStandardAnchors();
    }
    #endregion 
    #region Manager Functions
    void SetiPhoneXAnchors()
    {
        widget.bottomAnchor.absolute = iPhoneXAnchor.bottom;
        widget.topAnchor.absolute = iPhoneXAnchor.top;
        widget.leftAnchor.absolute = iPhoneXAnchor.left;
        widget.rightAnchor.absolute = iPhoneXAnchor.right;
    }

    void SetStandardAnchors()
    {
        widget.bottomAnchor.absolute = standardAnchor.bottom;
        widget.topAnchor.absolute = standardAnchor.top;
        widget.leftAnchor.absolute = standardAnchor.left;
        widget.rightAnchor.absolute = standardAnchor.right;
    }
    #endregion

}

/// <summary>
/// DeviceAnchor adds nothing to DeviceLayout; being serializable, its bottom, top, left and right
/// values can be set in the inspector.
/// </summary>
[System.Serializable]
public class DeviceAnchor : DeviceLayout
{
}
