/*
 * Keeps a label showing the localized missing TC amount, rewritten on each ResourcesUpdater event
 * with #AMOUNT# replaced by the separator-formatted value.
 */
using UnityEngine;


public class MissingTCLabelUpdater : MonoBehaviour
{
    public UILabel label;

    /// <summary>
    /// Guards against subscribing twice when both Init and Start run; Init allows registration
    /// before Start.
    /// </summary>
    private bool eventRegistered = false;

    void Start()
    {
        if(!eventRegistered)
        { 
            ResourcesUpdater.OnMissingTCAmountUpdated += ResourcesUpdater_OnMissingTCAmountUpdated;
            eventRegistered = true;
        }
    }

    public void Init()
    {
        if (!eventRegistered)
        {
            ResourcesUpdater.OnMissingTCAmountUpdated += ResourcesUpdater_OnMissingTCAmountUpdated;
            eventRegistered = true;
        }
    }

    private void ResourcesUpdater_OnMissingTCAmountUpdated(int value)
    {
        label.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/NotEnoughTC/MissingAmount").Replace("#AMOUNT#", AMTools.FormatNumberWithSeparator(value));
    }

    private void OnDestroy()
    {
        ResourcesUpdater.OnMissingTCAmountUpdated -= ResourcesUpdater_OnMissingTCAmountUpdated;
    }
}
