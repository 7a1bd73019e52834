/*
 * Runs three mutually exclusive toggle buttons. Each button slides a panel in or out with a
 * TweenPosition and swaps its background sprite between "bg_BT_ON" and "bg_BT". ButtonClicked
 * routes a click by the sender's name, and switching a button on first calls StoreOthers to turn
 * the other two off and slide their panels back. When the opened panel has children, one shared
 * UIAnchor is enabled and placed with a fixed pixel offset. Awake gives that anchor a camera if
 * none is set.
 */
using UnityEngine;

public class ResumeFinancierButtonsHandler : MonoBehaviour
{
    public GameObject benefHebdoPanel;
    public UISprite fondBenefHebdo;
    /// <summary>
    /// Each button has one flag recording whether its panel is open. Turning one on clears the
    /// other two, so at most one flag is true at a time, and none is true at start.
    /// </summary>
    bool fondBenefActivated = false;
    public GameObject totalRembPanel;
    public UISprite fondTotalRemb;
    bool totalRembActivated = false;
    public GameObject tresoStructPanel;
    public UISprite fondTresoStruct;
    bool tresoStructActivated = false;
    /// <summary>
    /// All three buttons share this anchor: each open retargets its container and pixel offset
    /// instead of having one anchor per panel.
    /// </summary>
    public UIAnchor boxDetailAnchor;

    public void Awake()
    {
        // Falls back to the Camera on the root's first child, and GetChild(0) needs the root to
        // have at least one child.
        if (boxDetailAnchor.uiCamera == null)
        {
            boxDetailAnchor.uiCamera = transform.root.GetChild(0).GetComponent<Camera>();
        }
    }

    /// <summary>
    /// A sender name that matches none of the three buttons changes nothing. A second click on an
    /// open button closes it by reversing its tween and leaves the anchor untouched.
    /// </summary>
    public void ButtonClicked(GameObject sender)
    {
        if (sender.name == "BenefHebdo")
        {
            if (!fondBenefActivated)
            {
                fondBenefActivated = true;
                fondBenefHebdo.spriteName = "bg_BT_ON";
                // StoreOthers runs before this panel's tween plays forward, so the other panels
                // start sliding back on the same click.
                StoreOthers(sender.name);
                benefHebdoPanel.GetComponent<TweenPosition>().PlayForward();
                // The anchor is retargeted only when the panel has content. An empty panel still
                // opens but leaves the anchor where it was.
                if (benefHebdoPanel.transform.childCount > 0)
                {
                    boxDetailAnchor.enabled = true;
                    boxDetailAnchor.container = tresoStructPanel;
                    // Each HD offset is twice the standard one, so 223.1 becomes 446.2 and -99
                    // becomes -198.
                    boxDetailAnchor.pixelOffset = new Vector2(AMTools.isHD ? 446.2f : 223.1f, AMTools.isHD ? -198f : -99f);
                }
            }
            else
            {
                fondBenefActivated = false;
                fondBenefHebdo.spriteName = "bg_BT";
                benefHebdoPanel.GetComponent<TweenPosition>().PlayReverse();
            }
        }
        if (sender.name == "TotalRemb")
        {
            if (!totalRembActivated)
            {
                totalRembActivated = true;
                fondTotalRemb.spriteName = "bg_BT_ON";
                StoreOthers(sender.name);
                totalRembPanel.GetComponent<TweenPosition>().PlayForward();
                if (totalRembPanel.transform.childCount > 0)
                {
                    boxDetailAnchor.enabled = true;
                    boxDetailAnchor.container = totalRembPanel;
                    // The same doubling applies here: -208.9016 becomes -417.8032 horizontally and
                    // -54.99078 becomes -109.98156 vertically.
                    boxDetailAnchor.pixelOffset = new Vector2(AMTools.isHD ? -417.8032f : -208.9016f, AMTools.isHD ? -109.98156f : -54.99078f);
                }
            }
            else
            {
                totalRembActivated = false;
                fondTotalRemb.spriteName = "bg_BT";
                totalRembPanel.GetComponent<TweenPosition>().PlayReverse();
            }
        }
        if (sender.name == "TresoStruct")
        {
            if (!tresoStructActivated)
            {
                tresoStructActivated = true;
                fondTresoStruct.spriteName = "bg_BT_ON";
                StoreOthers(sender.name);
                tresoStructPanel.GetComponent<TweenPosition>().PlayForward();
                if (tresoStructPanel.transform.childCount > 0)
                {
                    boxDetailAnchor.enabled = true;
                    boxDetailAnchor.container = tresoStructPanel;
                    boxDetailAnchor.pixelOffset = new Vector2(AMTools.isHD ? 446.2f : 223.1f, AMTools.isHD ? -198f : -99f);
                }
            }
            else
            {
                tresoStructActivated = false;
                fondTresoStruct.spriteName = "bg_BT";
                tresoStructPanel.GetComponent<TweenPosition>().PlayReverse();
            }
        }
    }

    /// <summary>
    /// Turns off the two buttons other than launcher by clearing their flags, resetting their
    /// sprites and reversing their tweens, even if they were already closed. It then applies the
    /// launcher's anchor placement when that panel has children. An unknown launcher name does
    /// nothing.
    /// </summary>
    void StoreOthers(string launcher)
    {
        if (launcher == "BenefHebdo")
        {
            totalRembActivated = false;
            fondTotalRemb.spriteName = "bg_BT";
            totalRembPanel.GetComponent<TweenPosition>().PlayReverse();
            tresoStructActivated = false;
            fondTresoStruct.spriteName = "bg_BT";
            tresoStructPanel.GetComponent<TweenPosition>().PlayReverse();
            if (benefHebdoPanel.transform.childCount > 0)
            {
                boxDetailAnchor.enabled = true;
                boxDetailAnchor.container = tresoStructPanel;
                boxDetailAnchor.pixelOffset = new Vector2(AMTools.isHD ? 446.2f : 223.1f, AMTools.isHD ? -198f : -99f);
            }
        }
        if (launcher == "TotalRemb")
        {
            fondBenefActivated = false;
            fondBenefHebdo.spriteName = "bg_BT";
            benefHebdoPanel.GetComponent<TweenPosition>().PlayReverse();
            tresoStructActivated = false;
            fondTresoStruct.spriteName = "bg_BT";
            tresoStructPanel.GetComponent<TweenPosition>().PlayReverse();
            if (totalRembPanel.transform.childCount > 0)
            {
                boxDetailAnchor.enabled = true;
                boxDetailAnchor.container = totalRembPanel;
                boxDetailAnchor.pixelOffset = new Vector2(AMTools.isHD ? -417.8032f : -208.9016f, AMTools.isHD ? -109.98156f : -54.99078f);
            }
        }
        if (launcher == "TresoStruct")
        {
            fondBenefActivated = false;
            fondBenefHebdo.spriteName = "bg_BT";
            benefHebdoPanel.GetComponent<TweenPosition>().PlayReverse();
            totalRembActivated = false;
            fondTotalRemb.spriteName = "bg_BT";
            totalRembPanel.GetComponent<TweenPosition>().PlayReverse();
            if (tresoStructPanel.transform.childCount > 0)
            {
                boxDetailAnchor.enabled = true;
                boxDetailAnchor.container = tresoStructPanel;
                boxDetailAnchor.pixelOffset = new Vector2(AMTools.isHD ? 446.2f : 223.1f, AMTools.isHD ? -198f : -99f);
            }
        }
    }
}
