/*
 * Displays one active bonus in the shop: its image or a fallback sprite, its label, and one of a
 * remaining-use count, a fixed end date or a live countdown. Init starts a coroutine that waits a
 * frame for Start to find the labels, then fills them from the bonus and the caller's current
 * time. When the countdown is used, LateUpdate subtracts the real elapsed time about once per
 * second and destroys the element once it reaches zero. Remote images come through CacheHandler,
 * and OnDestroy drops the cache subscription.
 */
using UnityEngine;
using System.Collections;
using APIJSON.SHOP;
using System;
using System.Collections.Generic;

public class BoutiqueBonusElement : MonoBehaviour
{
    /// <summary>
    /// The date.
    /// </summary>
    UILabel _date;
    /// <summary>
    /// The description.
    /// </summary>
    UILabel _desc;

    /// <summary>
    /// The texture.
    /// </summary>
    GameObject _texture;

    /// <summary>
    /// The name of the item.
    /// </summary>
    string itemName;

    /// <summary>
    /// Time left until the bonus ends; it is kept current only while the countdown runs.
    /// </summary>
    System.TimeSpan _time;

    /// <summary>
    /// When true, LateUpdate skips the countdown; Start sets it so nothing ticks before
    /// Initialisation has chosen a display.
    /// </summary>
    bool shouldAbortTimeCalculations;

    /// <summary>
    /// Time.time of the last countdown step, used to measure how much to subtract at the next one.
    /// </summary>
    float lastUpdateTime;

    private void Start()
    {
        shouldAbortTimeCalculations = true;
        _texture = this.gameObject;
        _date = transform.Find("Btn/Date").GetComponent<UILabel>();
        _desc = transform.Find("Btn/BlaBla").GetComponent<UILabel>();
    }

    IEnumerator Initialisation(CurrentBonus bonus, DateTime now)
    {
        yield return null;

        // A count-limited bonus shows its remaining uses, with #NB replaced by the count, instead
        // of a date; the description label is not set in this branch.
        if (bonus.remainingCount > 0)
        {
            this._date.text = I2.Loc.ScriptLocalization.Get("Popup/PopupBoutique/CurrentBonus/RemainingCount").Replace("#NB", bonus.remainingCount.ToString());
            shouldAbortTimeCalculations = true;
        }
        else
        {
            // Only a multiplier of 1 or less gets the live countdown; a higher multiplier shows
            // the end date as fixed text.
            if (APIJSON.USER.AuthenticatedUser.Instance.multiplier <= 1)
            {
                System.DateTime date = AMTools.GetDateTime(bonus.endDate.date);

                this.lastUpdateTime = Time.time;

                // Counts from the caller's now, not the device clock. Example: an end of 10:00:00
                // and a now of 08:30:15 give "00D 01H 29M 45S".
                _time = date - now;

                // French uses J for days; the other units are the same in both formats.
                if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
                {
                    this._date.text = string.Format("{0:00}J {1:00}H {2:00}M {3:00}S", _time.Days, _time.Hours, _time.Minutes, _time.Seconds);
                }
                else
                {
                    this._date.text = string.Format("{0:00}D {1:00}H {2:00}M {3:00}S", _time.Days, _time.Hours, _time.Minutes, _time.Seconds);
                }

                shouldAbortTimeCalculations = false;
            }
            else
            {
                this._date.text = I2.Loc.ScriptLocalization.Get("Popup/PopupBoutique/CurrentBonus/EndDate") + AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(bonus.endDate.date));
                shouldAbortTimeCalculations = true;
            }
            this._desc.text = bonus.label;
        }

        // Without a picture path, the texture components are replaced by a UISprite chosen from
        // the effect type.
        if (!string.IsNullOrEmpty(bonus.picturePath))
        {
            LoadTexture(bonus.picturePath);
        }
        else
        {
            Destroy(GetComponent<UITexture>());
            Destroy(GetComponent<TextureHD>());
            Destroy(GetComponent<WidgetHD>());

            UISprite uis = gameObject.AddComponent<UISprite>();

            SetTexture(bonus, uis);
        }
    }

    /// <summary>
    /// Maps bonusEffectType to a sprite name; an unlisted type leaves the sprite name unset. After
    /// the sprite is set to its natural size, the width grows by 30 percent and the height follows,
    /// because the aspect ratio is kept from the width. For example, a width of 200 becomes 260.
    /// </summary>
    public void SetTexture(CurrentBonus bonus, UISprite sprite)
    {
        switch (bonus.bonusEffectType)
        {
            case "dollarBonus":
                sprite.spriteName = "Carte_Dollar";
                break;
            case "dailyDollarBonus":
                sprite.spriteName = "Carte_Dollar-par-jour";
                break;
            case "researchDollarBonus":
                sprite.spriteName = "Carte_RDollar";
                break;
            case "dailyResearchDollarBonus":
                sprite.spriteName = "Carte_RDollar-par-jour";
                break;
            case "auditPrice":
                sprite.spriteName = "Carte_Reduc-pourcent-audit-par-jour";
                break;
            case "researchRate":
                sprite.spriteName = "Carte_Conversion-Dollar-RDollar";
                break;
            case "auxiliaryIncome":
                sprite.spriteName = "Carte_augmentation-revenus-aux-par-jour";
                break;
            case "fees":
                sprite.spriteName = "Carte_rendu-frais-par-jour";
                break;
            case "creditTax":
                sprite.spriteName = "Carte_reduc-impots";
                break;
            case "internalAuditFreeBonus":
                sprite.spriteName = "Carte_nb-audit-gratuit";
                break;
            case "ticketBonus":
                sprite.spriteName = "Carte_Tickets";
                break;
            case "amCoinBonus":
                sprite.spriteName = "Carte_AMcoins";
                break;
            case "amPlusBonus":
                sprite.spriteName = "Carte_AMplus";
                break;
        }


        // Adds the HD components to the new sprite, which replace the ones destroyed with the
        // texture.
        gameObject.AddComponent<HDAtlasSwitcher>();
        gameObject.AddComponent<WidgetHD>();

        sprite.depth = 1;
        sprite.MakePixelPerfect();
        sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        sprite.width = (int)((float)sprite.width * 1.3f);

    }

    /// <summary>
    /// Loads the texture.
    /// </summary>
    /// <param name="url">URL.</param>
    public void LoadTexture(string url)
    {
        // Derives the same last-two-segments key as the other shop elements, so "a/b/c.png?x"
        // becomes "b-c.png".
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

        itemName = name;

        Texture2D t2;

        if (CacheHandler.IsItemExisting(name, out t2))
        {
            _texture.GetComponent<UITexture>().mainTexture = t2;
        }
        else
        {
            // The callback waits for the image named itemName; OnDestroy removes it if the element
            // goes away first.
            CacheHandler.OnTextureCached += CheckForItem;
            CacheHandler.AddToCache(url, name, false, true);
        }
    }
    /// <summary>
    /// Checks for item.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="texture">Texture.</param>
    public void CheckForItem(string name, Texture2D texture)
    {
        if (name == itemName)
        {
            _texture.GetComponent<UITexture>().mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForItem;
        }
    }

    /// <summary>
    /// Stops the cache event from calling into a destroyed element.
    /// </summary>
    private void OnDestroy()
    {
        CacheHandler.OnTextureCached -= CheckForItem;
    }


    private void LateUpdate()
    {
        if (shouldAbortTimeCalculations)
        {
            return;
        }

        // Subtracts the real time since the last step rather than a fixed second. A step taken
        // after 1.02 s removes 1.02 s, so frame timing adds no drift.
        if (Time.time - this.lastUpdateTime >= 1f)
        {
            float elapsed = Time.time - this.lastUpdateTime;
            this.lastUpdateTime = Time.time;

            _time = _time.Add(System.TimeSpan.FromSeconds(-elapsed));

            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            {
                this._date.text = string.Format("{0:00}J {1:00}H {2:00}M {3:00}S", _time.Days, _time.Hours, _time.Minutes, _time.Seconds);
            }
            else
            {
                this._date.text = string.Format("{0:00}D {1:00}H {2:00}M {3:00}S", _time.Days, _time.Hours, _time.Minutes, _time.Seconds);
            }

            // DestroyImmediate removes the element as soon as the bonus runs out, and OnDestroy
            // then drops the cache subscription.
            if (_time.TotalSeconds <= 0)
            {
                DestroyImmediate(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Init the specified bonus.
    /// </summary>
    /// <param name="bonus">Bonus.</param>
    public void Init(CurrentBonus bonus, DateTime now)
    {
        // now should be the current time on the same clock as the bonus end dates, because the
        // countdown starts from it.
        StartCoroutine(Initialisation(bonus, now));
    }
}
