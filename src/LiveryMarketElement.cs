/*
 * Fills one row of a livery market history list from a History record. Init loads the picture,
 * shows the name, the short date in the current culture, the purchase count and the info text, and
 * hides the background on even rows.
 */
using UnityEngine;
using System.Globalization;
using APIJSON.SKINSSHOP;
using APIJSON.GLOBAL;

public class LiveryMarketElement : MonoBehaviour
{
    public UITexture skin;
    public UILabel title;
    public UILabel date;
    public UILabel soldCount;
    public UILabel infos;
    public GameObject background;

    public void Init(History history, int index)
    {
        AMTools.LoadTexture(history.picture.GetDefaultResolution(), skin, true);
        title.text = history.name;
        date.text = history.date.GetDateTime().ToString("d", CultureInfo.CurrentCulture);
        soldCount.text = history.purchaseCount.ToString();
        infos.text = history.info;
        // Rows with an even index (0, 2, 4…) hide their background and odd rows keep it as the
        // prefab set it, which gives alternating stripes.
        if (index % 2 == 0)
        {
            background.SetActive(false);
        }
    }
}
