/*
 * Displays one shop offer: a logo loaded through CacheHandler, animated stripes, a grid of content
 * entries for the four currency and day kinds, and a countdown to the end of an active promo.
 * Initialize sets the loading flag, runs Init to set up the stripes, promo state and contents,
 * then starts the logo load. Each LateUpdate rotates the stripes while the widget is visible and
 * switches the child panels off while it is not. It also counts an active promo down by the frame
 * time and asks ShopCat to reload the shop at zero. ItemShopContentArray finds the content entries
 * by slug.
 */
using UnityEngine;
using APIJSON.SHOP;
using System;

public class BoutiqueElement : MonoBehaviour
{
    /// <summary>
    /// Range of the small stripes' alpha pulse, also used as the range for the random starting
    /// point of the tween.
    /// </summary>
    const float MIN_ANIM_ALPHA = 0.3f;
    const float MAX_ANIM_ALPHA = 0.6f;

    /// <summary>
    /// The title.
    /// </summary>
    GameObject _title;
    /// <summary>
    /// The carac.
    /// </summary>
    GameObject _carac;
    /// <summary>
    /// The texture.
    /// </summary>
    public UITexture _texture;

    /// <summary>
    /// Is this in prom ?
    /// </summary>
    bool _isInProm;
    public GameObject promoObject;
    /// <summary>
    /// The date.
    /// </summary>
    public UILabel _date;
    /// <summary>
    /// The time.
    /// </summary>
    System.TimeSpan _time;
    /// <summary>
    /// Is this loading ?
    /// </summary>
    bool _isLoading;

    bool[] _isAllreadyDone;

    public GameObject bigStries;
    public GameObject smallStries;

    public UIGrid gridContent;

    public ItemShopContentArray itemContent;


    public UILabel price;
    /// <summary>
    /// Type of the content.
    /// </summary>
    enum TypeContent
    {
        Currency,
        Days
    }

    /// <summary>
    /// Cache key of the requested logo, which CheckForLogo matches against.
    /// </summary>
    string logoName;

    #region INIT_METHODS

    /// <summary>
    /// Determines whether this instance is in a promo.
    /// </summary>
    /// <returns><c>true</c> if this instance is in a promo; otherwise, <c>false</c>.</returns>
    bool IsInPromo(Promo promo)
    {
        // A promo with a missing start or end is never active. The check uses the device clock
        // rather than the now passed to Initialize, and both bounds are exclusive.
        if (promo.startDate.date == null || promo.endDate.date == null)
            return false;
        System.DateTime startDate = AMTools.GetDateTime(promo.startDate.date);
        System.DateTime endDate = AMTools.GetDateTime(promo.endDate.date);
        System.DateTime now = DateTime.Now;

        if (startDate < now && endDate > now)
            return true;
        return false;
    }
    /// <summary>
    /// Alls the is done.
    /// </summary>
    /// <returns><c>true</c>, if is done was alled, <c>false</c> otherwise.</returns>
    /// <param name="node">Node.</param>
    /// <param name="_isAllreadyDone">If set to <c>true</c> is allready done.</param>
    bool AllIsDone(SimpleJSON.JSONNode node, bool[] _isAllreadyDone)
    {
        // Returns false while any positive amount is not marked done: index 0 covers
        // amCoinsAmount, 1 travelCardsAmount and 2 amPlusDays; tickets are not checked.
        if (node["amCoinsAmount"].AsDouble > 0 && !_isAllreadyDone[0])
            return false;
        if (node["travelCardsAmount"].AsDouble > 0 && !_isAllreadyDone[1])
            return false;
        if (node["amPlusDays"].AsDouble > 0 && !_isAllreadyDone[2])
            return false;

        return true;
    }
    /// <summary>
    /// Init the specified offer.
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="offer">Offer.</param>
    /// <param name="now">Now.</param>
    void Init(string url, Offer offer, System.DateTime now)
    {
        // A random angle from 0 to 359 and a random tween start between 0.3 and 0.6 give each
        // offer its own stripe pose and pulse phase.
        bigStries.transform.localEulerAngles = new Vector3(0, 0, (float)UnityEngine.Random.Range(0, 360));
        TweenAlpha tAlpha = smallStries.GetComponent<TweenAlpha>();
        tAlpha.from = MIN_ANIM_ALPHA;
        tAlpha.to = MAX_ANIM_ALPHA;
        tAlpha.ResetToBeginning();
        tAlpha.tweenFactor = UnityEngine.Random.Range(MIN_ANIM_ALPHA, MAX_ANIM_ALPHA);
        tAlpha.enabled = true;

        // The assignment stores the promo state before UpdateItemContent runs, because that method
        // reads _isInProm to choose how amounts are shown.
        if (_isInProm = IsInPromo(offer.promo))
        {
            promoObject.SetActive(true);
            _date = transform.Find("NoClip/Promo/PromoTime/Date").GetComponent<UILabel>();

            DateTime date = AMTools.GetDateTime(offer.promo.endDate.date);

            // Here days have a one-digit minimum and lowercase units; LateUpdate rewrites the
            // label with two-digit uppercase units on its first promo frame.
            _time = date - now;

            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            {
                this._date.text = string.Format("{0:0}j {1:00}h {2:00}m {3:00}s", _time.Days, _time.Hours, _time.Minutes, _time.Seconds);
            }
            else
            {
                this._date.text = string.Format("{0:0}d {1:00}h {2:00}m {3:00}s", _time.Days, _time.Hours, _time.Minutes, _time.Seconds);
            }
        }

        Content theContent = offer.content;

        double amount;
        double promoAmount;

        // Each slug must match the name of an ItemShopContent on itemContent.
        amount = theContent.amCoinsAmount;
        promoAmount = theContent.amCoinsDiscountAmount;
        UpdateItemContent("AMC", amount, promoAmount, TypeContent.Currency);

        amount = theContent.travelCardsAmount;
        promoAmount = theContent.travelCardsDiscountAmount;
        UpdateItemContent("TC", amount, promoAmount, TypeContent.Currency);

        amount = theContent.ticketsAmount;
        promoAmount = theContent.ticketsDiscountAmount;
        UpdateItemContent("TICKET", amount, promoAmount, TypeContent.Currency);

        amount = theContent.amPlusDays;
        promoAmount = theContent.amPlusDiscountDays;
        UpdateItemContent("AM+", amount, promoAmount, TypeContent.Days);

        // Runs after all four kinds have been handled, so the layout includes every activated
        // entry.
        gridContent.Reposition();

        // Clearing the flag lets LateUpdate start the promo countdown.
        _isLoading = false;
    }

    /// <summary>
    /// Updates the content of the item.
    /// </summary>
    /// <param name="slug">Slug.</param>
    /// <param name="amount">Amount.</param>
    /// <param name="promoAmount">Promo amount.</param>
    /// <param name="type">Type.</param>
    void UpdateItemContent(string slug, double amount, double promoAmount, TypeContent type)
    {
        // A kind whose two amounts are both zero or below is left untouched; otherwise the slug
        // must exist, because the returned entry is used directly.
        if (amount > 0 || promoAmount > 0)
        {
            ItemShopContent theItem = itemContent[slug];

            theItem.contentObject.SetActive(true);

            if (_isInProm)
            {
                // With both amounts positive, the main label shows promoAmount and the second
                // label shows the regular amount. Example: amount 100 and promoAmount 150 show
                // 150, with 100 beside it.
                if (promoAmount > 0 && amount > 0)
                {
                    if (type == TypeContent.Currency)
                    {
                        theItem.value.text = AMTools.FormatNumberWithSpace(promoAmount, false, false);
                    }
                    else
                    {
                        theItem.value.text = AMTools.FormatNumberWithSpace(promoAmount, false, false) + " " + I2.Loc.ScriptLocalization.Get("Prefab/ShopItemVar/Type");
                    }
                    theItem.promoValue.gameObject.SetActive(true);
                    if (type == TypeContent.Currency)
                    {
                        theItem.promoValue.text = AMTools.FormatNumberWithSpace(amount, false, false);
                    }
                    else
                    {
                        theItem.promoValue.text = AMTools.FormatNumberWithSpace(amount, false, false) + " " + I2.Loc.ScriptLocalization.Get("Prefab/ShopItemVar/Type");
                    }


                }
                else
                {
                    // During a promo with only one positive amount, that amount is shown alone;
                    // for example, amount 0 and promoAmount 50 show 50.
                    if (type == TypeContent.Currency)
                    {
                        theItem.value.text = AMTools.FormatNumberWithSpace(amount > 0 ? amount : promoAmount, false, false);
                    }
                    else
                    {
                        theItem.value.text = AMTools.FormatNumberWithSpace(amount > 0 ? amount : promoAmount, false, false) + " " + I2.Loc.ScriptLocalization.Get("Prefab/ShopItemVar/Type");
                    }
                }
            }
            else
            {
                // Outside a promo only the regular amount is shown.
                if (type == TypeContent.Currency)
                {
                    theItem.value.text = AMTools.FormatNumberWithSpace(amount, false, false);
                }
                else
                {
                    theItem.value.text = AMTools.FormatNumberWithSpace(amount, false, false) + " " + I2.Loc.ScriptLocalization.Get("Prefab/ShopItemVar/Type");
                }
            }
        }
    }

    /// <summary>
    /// Loads the texture.
    /// </summary>
    /// <param name="url">URL.</param>
    public void LoadTexture(string url)
    {
        // Uses the same key rule as the other shop elements: the last two path segments joined by
        // a dash, with no query string, and .png added when no "png" appears.
        string name = url;
        name = WWW.UnEscapeURL(name);
        string[] array = name.Split(new char[]
        {
            '/'
        });
        name = array[array.Length - 2] + "-" + array[array.Length - 1];
        string[] array2 = name.Split(new char[]
        {
            '?'
        });

        if (array2[0].Contains("png"))
        {
            name = array2[0];
        }
        else
        {
            name = array2[0] + ".png";
        }

        logoName = name;

        Texture2D t2;

        if (CacheHandler.IsItemExisting(name, out t2))
        {
            _texture.mainTexture = t2;

            // Sizes the widget to the texture's pixel size, then doubles both sides in HD; for
            // example, 128x64 becomes 256x128.
            _texture.MakePixelPerfect();
            if (AMTools.isHD)
            {
                _texture.width *= 2;
                _texture.height *= 2;
            }
        }
        else
        {
            CacheHandler.OnTextureCached += CheckForLogo;
            CacheHandler.AddToCache(url, name, false, true);
        }
    }

    /// <summary>
    /// Handles the cache event for the requested logo name, sizes it the same way as a cache hit,
    /// then unsubscribes.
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
    /// Removes the cache subscription if the element goes away before its logo arrives.
    /// </summary>
    void OnDestroy()
    {
        CacheHandler.OnTextureCached -= CheckForLogo;
    }

    #endregion

    /// <summary>
    /// Initialize the texture and the specified offer.
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="offer">Offer.</param>
    /// <param name="now">Now.</param>
    public void Initialize(string url, Offer offer, System.DateTime now)
    {
        // Init runs synchronously, so the loading flag is already cleared when LoadTexture starts.
        _isLoading = true;
        Init(url, offer, now);

        LoadTexture(url);
    }
    /// <summary>
    /// Its isVisible state decides whether the child panels are kept active.
    /// </summary>
    public UIWidget thisWidget;

    /// <summary>
    /// Panels that are switched on and off together with gridContent as the widget enters or leaves
    /// view.
    /// </summary>
    [SerializeField]
    public GameObject clippedPanel, noClipPanel;
    private void LateUpdate()
    {
        if (thisWidget.isVisible)
        {
            // The rotation is 0.03 degrees per frame scaled by the time scale, so it does not
            // depend on the frame time.
            bigStries.transform.Rotate(Vector3.forward, 0.03f * Time.timeScale);
            // clippedPanel's state stands for all three objects, so SetActive is called only when
            // visibility changes.
            if (!clippedPanel.activeInHierarchy)
            {
                clippedPanel.SetActive(true);
                gridContent.gameObject.SetActive(true);
                noClipPanel.SetActive(true);
            }
        }
        else
        {
            if (clippedPanel.activeInHierarchy)
            {
                clippedPanel.SetActive(false);
                gridContent.gameObject.SetActive(false);
                noClipPanel.SetActive(false);
            }
        }

        // The countdown runs only after Init has finished, during a promo, and once the date label
        // has been found.
        if (_isLoading || !_isInProm || this._date == null)
        {
            return;
        }

        // At zero or below, a shop reload is requested on every such frame and the label is no
        // longer updated.
        if (_time.TotalSeconds <= 0)
        {
            ShopCat.ReloadCurrentShop();
            return;
        }

        // Subtracts the frame time each frame; the days shown come from TotalDays rounded down.
        _time = _time.Add(System.TimeSpan.FromSeconds(-Time.deltaTime));

        if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
        {
            this._date.text = string.Format("{0:00}J {1:00}H {2:00}M {3:00}S", Mathf.FloorToInt((float)_time.TotalDays), _time.Hours, _time.Minutes, _time.Seconds);
        }
        else
        {
            this._date.text = string.Format("{0:00}D {1:00}H {2:00}M {3:00}S", Mathf.FloorToInt((float)_time.TotalDays), _time.Hours, _time.Minutes, _time.Seconds);
        }
    }
}
/// <summary>
/// Entries set in the inspector and looked up by slug.
/// </summary>
[Serializable]
public class ItemShopContentArray
{
    public ItemShopContent[] ItemContent;

    /// <summary>
    /// Searches from the last entry, so with repeated names the last one wins; returns null when no
    /// entry has the name.
    /// </summary>
    public ItemShopContent this[string name]
    {
        get
        {
            for (int i = ItemContent.Length - 1; i >= 0; i--)
            {
                if (name == ItemContent[i].name)
                {
                    return ItemContent[i];
                }
            }
            return null;
        }
    }
}
/// <summary>
/// One content row of an offer, set in the inspector.
/// </summary>
[Serializable]
public class ItemShopContent
{

    /// <summary>
    /// Slug that UpdateItemContent looks up, such as AMC or AM+.
    /// </summary>
    public string name;

    /// <summary>
    /// Root of the row, activated when its kind has a positive amount.
    /// </summary>
    public GameObject contentObject;

    public UILabel value;

    /// <summary>
    /// Second label, shown only during a promo when both amounts are positive, and holding the
    /// regular amount.
    /// </summary>
    public UILabel promoValue;


}
