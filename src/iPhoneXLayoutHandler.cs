/*
 * Sets the absolute anchor offsets of a UIWidget at start from one of two inspector-set
 * DeviceLayout values, chosen by the screen size.
 */
using System;
using UnityEngine;

public class iPhoneXLayoutHandler : MonoBehaviour
{
    public DeviceLayout iPhoneXLayout;
    public DeviceLayout standardLayout;
    public static bool IsiPhoneX
    {
        get
        {
            // Only this exact landscape resolution matches; the same screen in portrait, 1125 by
            // 2436, gives false.
            if (Screen.width == 2436 && Screen.height == 1125)
            {
                return true;
            }
            return false;
        }
    }

    void Start()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (IsiPhoneX)
        {
            SetIphoneXLayout(widget);
        }
        else
        {
            SetStandardLayout(widget);
        }
    }

    public void SetIphoneXLayout(UIWidget widget)
    {
        // Only anchored sides are changed; an unanchored side keeps its current value.
        if (widget.topAnchor.target != null)
            widget.topAnchor.absolute = iPhoneXLayout.top;
        if (widget.bottomAnchor.target != null)
            widget.bottomAnchor.absolute = iPhoneXLayout.bottom;
        if (widget.rightAnchor.target != null)
            widget.rightAnchor.absolute = iPhoneXLayout.right;
        if (widget.leftAnchor.target != null)
            widget.leftAnchor.absolute = iPhoneXLayout.left;
    }

    public void SetStandardLayout(UIWidget widget)
    {
        if (widget.topAnchor.target != null)
            widget.topAnchor.absolute = standardLayout.top;
        if (widget.bottomAnchor.target != null)
            widget.bottomAnchor.absolute = standardLayout.bottom;
        if (widget.rightAnchor.target != null)
            widget.rightAnchor.absolute = standardLayout.right;
        if (widget.leftAnchor.target != null)
            widget.leftAnchor.absolute = standardLayout.left;
    }
}

/// <summary>
/// Holds one absolute anchor offset per side, copied as is onto the matching anchor of the widget.
/// </summary>
[Serializable]
public class DeviceLayout
{
    public int left;
    public int right;
    public int bottom;
    public int top;
}
