/*
 * Extends an anchor so its target can come from a shared header or footer rect instead of its own
 * rect field, with linkedRect choosing the source by AnchorLinkType.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LinkedAnchor:AnchoringRule.Anchor
{
    public LinkType AnchorLinkType;

    public enum LinkType
    {
        None,
        Footer,
        Header,
        StartHeader,
    }

    public UIRect linkedRect
    {
        get
        {
            if (AnchorLinkType == LinkType.None)
            {
                return rect;
            }
            else
            {
                return GetRect();
            }
        }
    }

    UIRect GetRect()
    {
        switch (AnchorLinkType)
        {
            // Not reached through linkedRect, which returns the plain rect for None before calling
            // this.
            case LinkType.None:
                return null;
            case LinkType.Footer:
                return Footer.GetFooterRect();
            case LinkType.Header:
                return Header.MenuHeaderHandler.GetHeaderRect();
            case LinkType.StartHeader:
                return LaunchScreen.Instance.GetHeaderRect();
            default:
                // Only an enum value outside the four listed, such as one cast from an int, lands
                // here.
                throw new ArgumentOutOfRangeException();
        }
    }
}
