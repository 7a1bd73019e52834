/*
 * Holds one serializable layout rule: an aspect-ratio comparison, a notch flag and four linked
 * anchors. The comparison is evaluated by the caller, and ApplyRule only copies each anchor's
 * target, relative and fixed absolute offset onto a widget.
 */
using UnityEngine;

[System.Serializable]
public class LinkedAnchoringRule
{
    
    public enum Condition
    {
        MoreThan,
        MoreOrEqualThan,
        LessThan,
        LessOrEqualThan,
        EqualTo
    }

    public string name;
    public LinkedAnchoringRule.Condition RuleCondition;
    /// <summary>
    /// Compared against the UI camera's width-to-height aspect; the inspector limits it to values
    /// from 1 to 2.
    /// </summary>
    [Range(1, 2)]
    public float ScreenAspect;

    public bool HasNotch;
    
    public LinkedAnchor LeftAnchor;
    public LinkedAnchor RightAnchor;
    public LinkedAnchor BottomAnchor;
    public LinkedAnchor TopAnchor;

    public void ApplyRule(UIRect widgetToAnchor)
    {
        // When the linked rect is null, the null-conditional yields a null target for that side
        // instead of throwing.
        widgetToAnchor.leftAnchor.target = LeftAnchor.linkedRect?.transform;
        widgetToAnchor.leftAnchor.relative = LeftAnchor.relative;
        widgetToAnchor.leftAnchor.absolute = LeftAnchor.fixedAbsolute;
        widgetToAnchor.rightAnchor.target = RightAnchor.linkedRect?.transform;
        widgetToAnchor.rightAnchor.relative = RightAnchor.relative;
        widgetToAnchor.rightAnchor.absolute = RightAnchor.fixedAbsolute;
        widgetToAnchor.topAnchor.target = TopAnchor.linkedRect?.transform;
        widgetToAnchor.topAnchor.relative = TopAnchor.relative;
        widgetToAnchor.topAnchor.absolute = TopAnchor.fixedAbsolute;
        widgetToAnchor.bottomAnchor.target = BottomAnchor.linkedRect?.transform;
        widgetToAnchor.bottomAnchor.relative = BottomAnchor.relative;
        widgetToAnchor.bottomAnchor.absolute = BottomAnchor.fixedAbsolute;
        // Called after all four sides are set, so NGUI recomputes the layout from the complete
        // anchor set.
        widgetToAnchor.ResetAndUpdateAnchors();
    }
}
