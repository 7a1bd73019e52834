/*
 * Fills one ranking reward row: Init shows a badge ribbon when a badge exists, writes formatted
 * coin, TC and dollar counts, and fills a localized rank range. The ribbon texture is looked up in
 * CacheHandler by a key built from the badge picture URL. On a cache miss, CheckTexture listens
 * for cached textures and applies the one whose name matches textureName.
 */
using UnityEngine;
using I2.Loc;

[System.Obsolete]
public class RankReward : MonoBehaviour
{

    [SerializeField]
    UILabel companies;
    [SerializeField]
    UILabel badgeName;
    [SerializeField]
    UILabel amc;
    [SerializeField]
    UILabel tc;
    [SerializeField]
    UILabel dollars;


    public int firstID { get; private set; }
    public int lastID { get; private set; }

    APIJSON.RANKINGTYCOONSEASON.Badge badge;
    APIJSON.RANKINGTYCOONSEASON.Gains gains;


    //UI
    public UITexture ribbon;
    string textureName;

    public void Init(APIJSON.RANKINGTYCOONSEASON.Badge _badge, APIJSON.RANKINGTYCOONSEASON.Gains _gains, int _firstID, int _lastID)
    {
        badge = _badge;
        gains = _gains;
        firstID = _firstID;
        lastID = _lastID;

        // The ribbon is hidden when gains carry badgeId -1 or no badge is given, and only
        // otherwise is a texture requested.
        if (gains.badgeId == -1 || badge == null)
        {
            ribbon.gameObject.SetActive(false);
        }
        else
        {
            ribbon.gameObject.SetActive(true);
            LoadTexture(badge.picture);
        }


        amc.text = " x " + AMTools.FormatNumberWithSeparator(gains.rewards.AmCoins);
        tc.text = " x " + AMTools.FormatNumberWithSeparator(gains.rewards.TC);
        dollars.text = " x " + AMTools.FormatNumberWithSeparator(gains.rewards.dollars, true, true);
        // Replaces #START and #END in the translated term with firstID and lastID, each followed
        // by the rank suffix term.
        if (companies != null)
            companies.text = LocalizationManager.GetTermTranslation("Popup/PopupRankingTycoon/Companies").Replace("#START", firstID.ToString() + LocalizationManager.GetTermTranslation("Number/ValueGlobalRank")).Replace("#END", lastID.ToString() + LocalizationManager.GetTermTranslation("Number/ValueGlobalRank"));

        if (badgeName != null)
            badgeName.text = badge != null ? badge.title : string.Empty;
    }

    #region TEXTURE
    void LoadTexture(string url)
    {
        string name = url;
        name = WWW.UnEscapeURL(name);
        var parts = name.Split(new[] { '/' });
        // For example, ".../badges/gold?v=2" gives "badges-gold?v=2", then "badges-gold" after the
        // '?' split, then "badges-gold.png".
        name = parts[parts.Length - 2] + "-" + parts[parts.Length - 1];
        var parts2 = name.Split(new[] { '?' });


        // Any occurrence of "png" keeps the name unchanged; otherwise ".png" is appended.
        if (parts2[0].Contains("png"))
        {
            name = parts2[0];
        }
        else
        {
            name = parts2[0] + ".png";
        }

        textureName = name;
        Texture2D tex2D;
        if (CacheHandler.IsItemExisting(name, out tex2D))
        {
            ribbon.mainTexture = tex2D;
        }
        else
        {
            // The handler is added before the request so the cached event can reach this row.
            CacheHandler.OnTextureCached += CheckTexture;
            CacheHandler.AddToCache(url, name, false, true);
        }
    }
    void CheckTexture(string name, Texture2D texture)
    {
        try
        {
            // Events for other names are ignored and leave the handler subscribed until the
            // matching name arrives.
            if (!string.IsNullOrEmpty(textureName) && name == textureName)
            {
                ribbon.mainTexture = texture;
                CacheHandler.OnTextureCached -= CheckTexture;
            }
        }
        catch (System.NullReferenceException) { GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Debug, "this:" + this); }
    }
    #endregion
}
