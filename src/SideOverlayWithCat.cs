/*
 * A side overlay that holds several categories and shows one of them at a time. DisplayCat makes
 * this overlay the panel's current display and turns on the category at the given index. Closing
 * turns every category off before the base close runs.
 */
using HomePage.SideOverlay;
using UnityEngine;

public class SideOverlayWithCat : SideOverlay
{
    [UnityEngine.Header("Side Overlay With Cat")]
    public OverlayPanelManager overlayPanel;
    public SideOverlayCat[] categories;

    public void DisplayCat(int index)
    {
        // This overlay is chosen first, so the panel hides its other overlays before the category
        // is switched.
        overlayPanel.SetDisplayType(this);
        for (int i = 0; i < categories.Length; i++)
        {
            // Only the category at the index is turned on. An index outside the array turns all of
            // them off.
            categories[i].Toggle(i == index);
        }
    }

    protected override void CloseAction()
    {
        foreach (SideOverlayCat category in categories)
        {
            // Every category is turned off, so each one applies its header again the next time it
            // is shown.
            category.Toggle(false);
        }

        base.CloseAction();
    }
}
