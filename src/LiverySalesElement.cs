/*
 * Fills one row of sold-livery history: the picture, the name, the localized last-sale text with
 * #DATE replaced by the date in the current culture's short date format ("d"), and the purchase
 * count.
 */
using System;
using System.Globalization;
using APIJSON.SKINSSHOP;
using I2.Loc;
using UnityEngine;

public class LiverySalesElement : MonoBehaviour
{
    public UITexture skin;
    public UILabel title;
    public UILabel date;
    public UILabel soldCount;

    public void Init(History history)
    {
        AMTools.LoadTexture(history.picture.GetDefaultResolution(), skin, true);
        title.text = history.name;
        date.text = LocalizationManager.GetTermTranslation("Popup/SoldLiveryHistory/LastSale")
            .Replace("#DATE", history.date.GetDateTime().ToString("d", CultureInfo.CurrentCulture));
        soldCount.text = history.purchaseCount.ToString();
    }
}
