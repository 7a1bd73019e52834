/*
 * Keeps a label showing the localized missing AMcoin amount, rewritten on each ResourcesUpdater
 * event with #AMOUNT# replaced by the separator-formatted value.
 */
using UnityEngine;

public class MissingAmcoinLabelUpdater : MonoBehaviour 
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
            ResourcesUpdater.OnMissingAmcoinAmountUpdated += ResourcesUpdater_OnMissingAmcoinAmountUpdated;
            eventRegistered = true;
        }
    }

    public void Init()
    {
        if (!eventRegistered)
        {
            ResourcesUpdater.OnMissingAmcoinAmountUpdated += ResourcesUpdater_OnMissingAmcoinAmountUpdated;
            eventRegistered = true;
        }
    }

    private void ResourcesUpdater_OnMissingAmcoinAmountUpdated(int value)
    {
        label.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/NotEnoughAMCoins/MissingAmount").Replace("#AMOUNT#", AMTools.FormatNumberWithSeparator(value));
    }

    private void OnDestroy()
    {
        ResourcesUpdater.OnMissingAmcoinAmountUpdated -= ResourcesUpdater_OnMissingAmcoinAmountUpdated;
    }
}
