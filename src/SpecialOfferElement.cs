/*
 * Fills one special-offer card from a shop offer and keeps it live while it is shown. Initialize
 * runs Init, which randomizes the stripe animations, computes the time left until the promo ends
 * and fills a content row for each reward kind. It then runs LoadTexture, which shows the offer
 * picture from the cache or waits for CacheHandler to report it. LateUpdate then counts the time
 * down each frame and switches the card's panels off while its widget is not visible. _isLoading
 * holds the countdown back until Init is done.
 */
using DG.Tweening;
using I2.Loc;
using SimpleJSON;
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SpecialOfferElement : MonoBehaviour
{
    private enum TypeContent
    {
        Currency,
        Days
    }

    private const float MIN_ANIM_ALPHA = 0.3f;

    private const float MAX_ANIM_ALPHA = 0.6f;

    private GameObject _title;

    private GameObject _carac;

    public UITexture _texture;

    public GameObject promoObject;

    public UILabel _date;

    private TimeSpan _time;

    private bool _isLoading;

    private bool[] _isAllreadyDone;

    public GameObject bigStries;

    public GameObject smallStries;

    public UIGrid gridContent;

    public ItemShopContentArray itemContent;

    public UILabel price;

    private string logoName;

    public UIWidget thisWidget;

    public GameObject clippedPanel;

    public GameObject noClipPanel;

    private bool AllIsDone(JSONNode node, bool[] _isAllreadyDone)
    {
        if (node["amCoinsAmount"].AsDouble > 0.0 && !_isAllreadyDone[0])
        {
            return false;
        }
        if (node["travelCardsAmount"].AsDouble > 0.0 && !_isAllreadyDone[1])
        {
            return false;
        }
        if (node["amPlusDays"].AsDouble > 0.0 && !_isAllreadyDone[2])
        {
            return false;
        }
        return true;
    }

    private void Init(string url, APIJSON.SHOP.Offer offer, DateTime now)
    {
        bigStries.transform.localEulerAngles = new Vector3(0f, 0f, (float)UnityEngine.Random.Range(0, 360));
        // The small stripes pulse alpha between 0.3 and 0.6. Starting the tween at a random factor
        // in that range puts each card at a different point of the pulse.
        TweenAlpha component = smallStries.GetComponent<TweenAlpha>();
        component.from = 0.3f;
        component.to = 0.6f;
        component.ResetToBeginning();
        component.tweenFactor = UnityEngine.Random.Range(0.3f, 0.6f);
        component.enabled = true;
        promoObject.SetActive(true);
        // _date is found again by its child path, so this label is used whatever the inspector
        // held.
        _date = base.transform.Find("NoClip/Promo/PromoLabel/Label").GetComponent<UILabel>();
        DateTime dateTime = AMTools.GetDateTime(offer.promo.endDate.date);
        // Time left is the promo end minus the caller's now. For example, an end 3 days 4 hours
        // later shows 3d 04h 00m 00s, with j instead of d for French.
        _time = dateTime - now;
        if (LocalizationManager.CurrentLanguage == "French")
        {
            _date.text = $"{_time.TotalDays:0}j {_time.Hours:00}h {_time.Minutes:00}m {_time.Seconds:00}s";
        }
        else
        {
            _date.text = $"{_time.TotalDays:0}d {_time.Hours:00}h {_time.Minutes:00}m {_time.Seconds:00}s";
        }
        // Rows whose full and discounted amounts are both zero are left as they were. The grid is
        // repositioned after all four calls to lay out the rows that were switched on.
        APIJSON.SHOP.Content content = offer.content;
        double amCoinsAmount = content.amCoinsAmount;
        double amCoinsDiscountAmount = content.amCoinsDiscountAmount;
        UpdateItemContent("AMC", amCoinsAmount, amCoinsDiscountAmount, TypeContent.Currency);
        amCoinsAmount = content.travelCardsAmount;
        amCoinsDiscountAmount = content.travelCardsDiscountAmount;
        UpdateItemContent("TC", amCoinsAmount, amCoinsDiscountAmount, TypeContent.Currency);
        amCoinsAmount = content.ticketsAmount;
        amCoinsDiscountAmount = content.ticketsDiscountAmount;
        UpdateItemContent("TICKET", amCoinsAmount, amCoinsDiscountAmount, TypeContent.Currency);
        amCoinsAmount = content.amPlusDays;
        amCoinsDiscountAmount = content.amPlusDiscountDays;
        UpdateItemContent("AM+", amCoinsAmount, amCoinsDiscountAmount, TypeContent.Days);
        gridContent.Reposition();
        _isLoading = false;
    }

    /// <summary>
    /// With both amounts positive, value shows promoAmount and promoValue is switched on showing
    /// amount: 1000 and 1200 put 1200 in value and 1000 in promoValue. With only one amount
    /// positive, value shows the larger one and promoValue is left untouched. Days rows append the
    /// localized unit text after each number.
    /// </summary>
    private void UpdateItemContent(string slug, double amount, double promoAmount, TypeContent type)
    {
        if (amount > 0.0 || promoAmount > 0.0)
        {
            ItemShopContent itemShopContent = itemContent[slug];
            itemShopContent.contentObject.SetActive(true);
            if (promoAmount > 0.0 && amount > 0.0)
            {
                if (type == TypeContent.Currency)
                {
                    itemShopContent.value.text = AMTools.FormatNumberWithSpace(promoAmount, false, false);
                }
                else
                {
                    itemShopContent.value.text = AMTools.FormatNumberWithSpace(promoAmount, false, false) + " " + ScriptLocalization.Get("Prefab/ShopItemVar/Type");
                }
                itemShopContent.promoValue.gameObject.SetActive(true);
                if (type == TypeContent.Currency)
                {
                    itemShopContent.promoValue.text = AMTools.FormatNumberWithSpace(amount, false, false);
                }
                else
                {
                    itemShopContent.promoValue.text = AMTools.FormatNumberWithSpace(amount, false, false) + " " + ScriptLocalization.Get("Prefab/ShopItemVar/Type");
                }
            }
            else if (type == TypeContent.Currency)
            {
                itemShopContent.value.text = AMTools.FormatNumberWithSpace(Math.Max(amount, promoAmount), false, false);
            }
            else
            {
                itemShopContent.value.text = AMTools.FormatNumberWithSpace(Math.Max(amount, promoAmount), false, false) + " " + ScriptLocalization.Get("Prefab/ShopItemVar/Type");
            }
        }
    }

    /// <summary>
    /// The cache key joins the last two path segments of the unescaped URL with a dash, drops any
    /// query and appends .png when png is absent. For example, .../logos/offer1?v=2 gives
    /// logos-offer1.png. The URL needs at least one slash.
    /// </summary>
    public void LoadTexture(string url)
    {
        string text = url;
        text = WWW.UnEscapeURL(text);
        string[] array = text.Split('/');
        text = array[array.Length - 2] + "-" + array[array.Length - 1];
        string[] array2 = text.Split('?');
        text = (array2[0].Contains("png") ? array2[0] : array2[0] + ".png");
        logoName = text;
        // A hit is shown at once at pixel size, doubled in each dimension on HD. A miss subscribes
        // CheckForLogo before asking CacheHandler to fetch the URL under that key.
        if (CacheHandler.IsItemExisting(text, out Texture2D texture))
        {
            Debug.Log("ITEM EXISTS");
            _texture.mainTexture = texture;
            _texture.MakePixelPerfect();
            if (AMTools.isHD)
            {
                _texture.width *= 2;
                _texture.height *= 2;
            }
        }
        else
        {
            Debug.Log("ITEM DON'T EXISTS");
            CacheHandler.OnTextureCached += CheckForLogo;
            CacheHandler.AddToCache(url, text, false, true);
        }
    }

    /// <summary>
    /// Every texture the cache reports arrives here. Only the one named logoName is applied, sized
    /// like a cache hit, and the handler then unsubscribes.
    /// </summary>
    public void CheckForLogo(string name, Texture2D texture)
    {
        if (logoName == name)
        {
            Debug.Log("Item Found");
            _texture.mainTexture = texture;
            _texture.MakePixelPerfect();
            if (AMTools.isHD)
            {
                _texture.width *= 2;
                _texture.height *= 2;
            }
            CacheHandler.OnTextureCached -= CheckForLogo;
        }
    }

    /// <summary>
    /// Drops the cache handler if the card is destroyed before its picture arrives; removing a
    /// handler that is not subscribed does nothing.
    /// </summary>
    private void OnDestroy()
    {
        CacheHandler.OnTextureCached -= CheckForLogo;
    }

    public void Initialize(string url, APIJSON.SHOP.Offer offer, DateTime now)
    {
        _isLoading = true;
        Init(url, offer, now);
        LoadTexture(url);
    }

    private void LateUpdate()
    {
        if (thisWidget.isVisible)
        {
            // Turns 0.03 degrees per frame times timeScale, so the speed follows the frame rate.
            bigStries.transform.Rotate(Vector3.forward, 0.03f * Time.timeScale);
            // Panels are switched only when visibility changes, which is detected through
            // clippedPanel's state.
            if (!clippedPanel.activeInHierarchy)
            {
                clippedPanel.SetActive(true);
                gridContent.gameObject.SetActive(true);
                noClipPanel.SetActive(true);
            }
        }
        else if (clippedPanel.activeInHierarchy)
        {
            clippedPanel.SetActive(false);
            gridContent.gameObject.SetActive(false);
            noClipPanel.SetActive(false);
        }
        if (!_isLoading && _date != null)
        {
            // Each frame subtracts deltaTime and redraws the label with whole days floored to two
            // digits. For example, 1 day 2 h 3 m 4 s shows 01D 02H 03M 04S, with J instead of D
            // for French.
            _time = _time.Add(TimeSpan.FromSeconds(0f - Time.deltaTime));
            if (LocalizationManager.CurrentLanguage == "French")
            {
                _date.text = $"{Mathf.FloorToInt((float)_time.TotalDays):00}J {_time.Hours:00}H {_time.Minutes:00}M {_time.Seconds:00}S";
            }
            else
            {
                _date.text = $"{Mathf.FloorToInt((float)_time.TotalDays):00}D {_time.Hours:00}H {_time.Minutes:00}M {_time.Seconds:00}S";
            }
        }
    }
}
