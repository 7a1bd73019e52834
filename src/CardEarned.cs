/*
 * Shows one card from a card holder result. Init moves the card into a result grid, sets its back
 * sprite from the rarity, and loads its face. The face comes from Resources, from the texture
 * cache, or from a download when the card carries an aircraft image path. ChooseCard flips the
 * card with a scale tween, particles and a rarity sound. When every active card beside it has been
 * revealed, it shows the parent result's continue button. DisableCard resets the card, drops its
 * cache handlers and puts it back under its first parent, so IsAvailable can report it as free for
 * reuse.
 */
using System;
using System.Linq;
using System.Collections;
using DG.Tweening;
using APIJSON.SHOP.CARDHOLDER;
using UnityEngine;

public class CardEarned : MonoBehaviour
{
    public UIWidget parentWidget;
    public UISprite cardSprite;
    /// <summary>
    /// Parent captured on the first Init only (the pool), so that DisableCard can return the card
    /// there after each use.
    /// </summary>
    Transform firstParent;

    BonusesActivated _bonus;
    public GameObject Rectangle;
    public UITexture EarnedTexture;
    public ParticleSystem ChoosenCardFX;
    public UILabel cardName;

    /// <summary>
    /// Set once the card is revealed; ChooseCard ignores later clicks, and the sibling check reads
    /// it to know when every card is shown.
    /// </summary>
    public bool contentDisplayed;

    public void Init(BonusesActivated bonus, Transform moveParentingTo)
    {
        _bonus = bonus;
        Debug.Log("Bonus:" + JsonUtility.ToJson(_bonus));
        //set in grid
        if (firstParent == null)
        {
            firstParent = transform.parent;
        }
        // The target's UIGrid adopts the card; the target must carry a UIGrid.
        moveParentingTo.GetComponent<UIGrid>().AddChild(transform);
        
        gameObject.SetActive(true);

        UpdateBackgroundTexture();
        parentWidget.alpha = 1f;

        cardName.text = _bonus.labelShort;
        //load new texture
        ResourceRequest req = Resources.LoadAsync<Texture>("CartesSD/" + _bonus.slug);

        // Three cases: a slug with no aircraft path loads locally, an aircraft path loads through
        // the cache, and neither leaves the current texture in place.
        if (!string.IsNullOrEmpty(_bonus.slug) && string.IsNullOrEmpty(_bonus.aircraftPath)) //load local
        {
            StartCoroutine(LoadLocalTexture(req));
        }
        else if(!string.IsNullOrEmpty(_bonus.aircraftPath))
        {
            string contentNameAircraft = _bonus.aircraftPath;
            contentNameAircraft = WWW.UnEscapeURL(contentNameAircraft);
            // Builds a cache key from the URL: the last path segment, without any query, with
            // ".png" added unless "png" already appears. For example ".../A320?v=3" becomes
            // "A320.png" and ".../b747.png?s=1" becomes "b747.png".
            string[] urlSplit = contentNameAircraft.Split('/');
            contentNameAircraft = urlSplit[urlSplit.Length - 1];
            string[] model =contentNameAircraft.Split('?');
            if(model[0].Contains("png")){
                contentNameAircraft = model[0] ;
            }else{
                contentNameAircraft = model[0]  + ".png";
            }
            // The slug is overwritten so that the cache handlers match this key.
            _bonus.slug = contentNameAircraft;
            Texture2D myTexture;
            if (CacheHandler.IsItemExisting(_bonus.slug, out myTexture))
            {
                EarnedTexture.mainTexture = myTexture;
                EarnedTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                SetTextureScaleAircraft();
            }
            else
            {
                // The handler is added before the request so a completed download can update this
                // card.
                CacheHandler.OnTextureCached += CacheHandler_OnAircraftTextureCached;
                CacheHandler.AddToCache(bonus.aircraftPath, _bonus.slug , false, true);
            }
        }
    }

    /// <summary>
    /// Standard card size is 148x242 (doubled in HD), shown at 1.5 scale.
    /// </summary>
    void SetTextureScaleStandard()
    {
        EarnedTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        EarnedTexture.width = AMTools.isHD ? 296 : 148;
        EarnedTexture.height = AMTools.isHD ? 484 : 242;
        EarnedTexture.transform.localScale = Vector3.one * 1.5f;
    }

    /// <summary>
    /// Aircraft images keep their aspect: the texture is made pixel perfect, then set to 172 wide
    /// (344 in HD) with height following, at 1.3 scale.
    /// </summary>
    void SetTextureScaleAircraft()
    {
        EarnedTexture.MakePixelPerfect();
        EarnedTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        EarnedTexture.width = AMTools.isHD ? 344 : 172;
        EarnedTexture.transform.localScale = Vector3.one * 1.3f;
    }

    /// <summary>
    /// Polls the Resources request each frame, then applies it. In HD a card with a slug swaps in a
    /// larger image from the cache, or downloads it. In SD the standard scale is applied to the
    /// Resources texture.
    /// </summary>
    IEnumerator LoadLocalTexture(ResourceRequest req)
    {
        while (!req.isDone)
        {
            yield return null;
        }
        EarnedTexture.mainTexture = req.asset as Texture;

        // In HD with an empty slug, the Resources texture is kept and no scale is set.
        if (AMTools.isHD && !string.IsNullOrEmpty(_bonus.slug))
        {
            Texture2D myTexture;
            if (CacheHandler.IsItemExisting(_bonus.slug, out myTexture))
            {
                EarnedTexture.mainTexture = myTexture;
                SetTextureScaleStandard();
            }
            else
            {
                CacheHandler.AddToCache("https://cdn.example/images_portecartes/" + _bonus.slug + ".png",
                    _bonus.slug, false, false);
                CacheHandler.OnTextureCached += CacheHandler_OnTextureCached;
            }
        }
        else if (!AMTools.isHD)
        {
            SetTextureScaleStandard();
        }
    }

    /// <summary>
    /// The cache event is shared by every card, so each handler checks the name against its own
    /// slug.
    /// </summary>
    void CacheHandler_OnTextureCached(string name, Texture2D texture)
    {
        if (name == _bonus.slug)
        {
            Debug.Log(name + " loaded from server");
            EarnedTexture.mainTexture = texture;
            SetTextureScaleStandard();
        }
    }

    void CacheHandler_OnAircraftTextureCached(string name, Texture2D texture)
    {
        if (name == _bonus.slug)
        {
            Debug.Log(name + " loaded from server");
            EarnedTexture.mainTexture = texture;
            SetTextureScaleAircraft();
        }
    }

    /// <summary>
    /// Hides the card at the given position with zero alpha and no content, and resets its reveal
    /// flag.
    /// </summary>
    public void DisableCard(Vector3 positionToGo)
    {
        gameObject.SetActive(false);
        transform.position = positionToGo;
        parentWidget.alpha = 0f;
        Rectangle.SetActive(false);
        contentDisplayed = false;

        CacheHandler.OnTextureCached -= CacheHandler_OnTextureCached;
        CacheHandler.OnTextureCached -= CacheHandler_OnAircraftTextureCached;

        // Only a card that has been through Init has firstParent; its current parent must have a
        // UIGrid for the removal.
        if (firstParent != null)
        {
            transform.parent.GetComponent<UIGrid>().RemoveChild(transform);
            transform.SetParent(firstParent);
        }
    }

    void OnDestroy()
    {
        CacheHandler.OnTextureCached -= CacheHandler_OnTextureCached;
        CacheHandler.OnTextureCached -= CacheHandler_OnAircraftTextureCached;
    }

    public bool IsAvailable
    {
        // A card counts as free while it is inactive in the hierarchy.
        get { return !gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Any rarity outside the four listed keeps the previous sprite.
    /// </summary>
    void UpdateBackgroundTexture()
    {
        switch (_bonus.rarity)
        {
            case CardRarity.Common:
            {
                cardSprite.spriteName = "VERT_dos-carte_350px";
                break;
            }
            case CardRarity.Bronze:
            {
                cardSprite.spriteName = "BRONZE_dos-carte_350px";
                break;
            }
            case CardRarity.Silver:
            {
                cardSprite.spriteName = "ARGENT_dos-carte_350px";
                break;
            }
            case CardRarity.Gold:
            {
                cardSprite.spriteName = "OR_dos-carte_350px";
                break;
            }
        }
    }

    void PlaySoundDependRarity()
    {
        switch (_bonus.rarity)
        {
            case CardRarity.Common:
            {
                // The "rarity" parameter runs from 1 for Common to 4 for Gold.
                AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/card_reveal", "rarity", 1);
                break;
            }
            case CardRarity.Bronze:
            {
                AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/card_reveal", "rarity", 2);
                break;
            }
            case CardRarity.Silver:
            {
                AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/card_reveal", "rarity", 3);
                break;
            }
            case CardRarity.Gold:
            {
                AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/card_reveal", "rarity", 4);
                break;
            }
        }
    }

    public void ChooseCard()
    {
        if (!contentDisplayed)
        {
            if (AMTools.isHD)
            {
                ChoosenCardFX.transform.parent.localScale = Vector3.one * 2f;
            }
            ChoosenCardFX.Play();
            PlaySoundDependRarity();
            contentDisplayed = true;
            // Shrinks the back's width to 0 over 0.2s after a 0.1s delay; DisplayContent then
            // widens it again with the content visible, which gives a flip.
            cardSprite.transform.DOScaleX(0f, 0.2f).SetDelay(0.1f).OnComplete(DisplayContent);

            // contentDisplayed is already set, so this card counts; GetComponentsInChildren skips
            // inactive cards by default.
            CardEarned[] cards = transform.parent.GetComponentsInChildren<CardEarned>();
            if (cards.All(x => x.contentDisplayed == true))
            {
                // The card's grandparent must hold the CardHoldResult.
                CardHoldResult result = transform.parent.parent.GetComponent<CardHoldResult>();

                //Show close Btn

                result.ContinueButton.SetActive(true);

                result.InstructionLabel.SetActive(false);
            }
        }
    }

    void DisplayContent()
    {
        cardSprite.transform.DOScaleX(1f, 0.2f);
        Rectangle.SetActive(true);
    }

}
