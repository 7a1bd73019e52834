/*
 * Shows one active bonus card with its count. When the bonus has a picture path, the image comes
 * from the cache if it is already there; otherwise it is requested, and a CacheHandler event
 * handler fills in the texture once an image with the matching name arrives. The handler
 * unsubscribes after its match and again on destroy. Without a picture path, the UITexture is
 * replaced by a UISprite whose name is chosen from the bonus effect type and whose atlas is the
 * first one in MainRouter.Atlases that contains that sprite. In both cases the label gets "x"
 * followed by the amount.
 */
using APIJSON.SHOP;
using UnityEngine;

public class CardHolderActiveBonusResume : MonoBehaviour
{
    public UITexture textureBonus;

    public UILabel amountLabel;

    private string currentImageName;

    private Texture2D bonusTexture;

    public void Init(CurrentBonus bonus, int amount)
    {
        if (!string.IsNullOrEmpty(bonus.picturePath))
        {
            currentImageName = AMTools.GetImageNameFromURL(bonus.picturePath);
            if (CacheHandler.IsItemExisting(currentImageName, out bonusTexture))
            {
                textureBonus.mainTexture = bonusTexture;
                // The aspect ratio is pixel width over height; for example, a 300 by 150 texture
                // gives 2.
                textureBonus.aspectRatio = (float)bonusTexture.width / (float)bonusTexture.height;
                textureBonus.height = (AMTools.IsHd ? 180 : 90);
            }
            else
            {
                // The handler is subscribed before AddToCache, so it is already in place even if
                // the cache raises the event during that call.
                CacheHandler.OnTextureCached += CacheHandler_OnTextureCached;
                CacheHandler.AddToCache(bonus.picturePath, currentImageName, true, true);
            }
        }
        else
        {
            // DestroyImmediate removes the UITexture now instead of at frame end, so the UISprite
            // added next never sits beside it on this object.
            Object.DestroyImmediate(GetComponent<UITexture>());
            UISprite uISprite = base.gameObject.AddComponent<UISprite>();
            string bonusEffectType = bonus.bonusEffectType;
            // An effect type that is not listed leaves the new sprite with its default name.
            switch (bonusEffectType)
            {
                case "dollarBonus":
                    uISprite.spriteName = "Carte_Dollar";
                    break;
                case "dailyDollarBonus":
                    uISprite.spriteName = "Carte_Dollar-par-jour";
                    break;
                case "researchDollarBonus":
                    uISprite.spriteName = "Carte_RDollar";
                    break;
                case "dailyResearchDollarBonus":
                    uISprite.spriteName = "Carte_RDollar-par-jour";
                    break;
                case "auditPrice":
                    uISprite.spriteName = "Carte_Reduc-pourcent-audit-par-jour";
                    break;
                case "researchRate":
                    uISprite.spriteName = "Carte_Conversion-Dollar-RDollar";
                    break;
                case "auxiliaryIncome":
                    uISprite.spriteName = "Carte_augmentation-revenus-aux-par-jour";
                    break;
                case "fees":
                    uISprite.spriteName = "Carte_rendu-frais-par-jour";
                    break;
                case "creditTax":
                    uISprite.spriteName = "Carte_reduc-impots";
                    break;
                case "internalAuditFreeBonus":
                    uISprite.spriteName = "Carte_nb-audit-gratuit";
                    break;
                case "ticketBonus":
                    uISprite.spriteName = "Carte_Tickets";
                    break;
                case "amCoinBonus":
                    uISprite.spriteName = "Carte_AMcoins";
                    break;
                case "amPlusBonus":
                    uISprite.spriteName = "Carte_AMplus";
                    break;
                case "freeSimulation":
                    uISprite.spriteName = "Carte_simulation-gratuite";
                    break;
            }
            UISpriteData uISpriteData = null;
            // Atlases are checked in list order, and the first one that contains the sprite name
            // is used.
            for (int i = 0; i < MainRouter.Atlases.Count; i++)
            {
                uISpriteData = MainRouter.Atlases[i].GetSprite(uISprite.spriteName);
                if (uISpriteData != null)
                {
                    uISprite.atlas = MainRouter.Atlases[i];
                    break;
                }
            }
            uISprite.depth = 1;
            uISprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            // Padding is counted on both axes; for example, width 100 with left and right padding
            // of 10, and height 50 with no padding, gives 120 / 50 = 2.4.
            uISprite.aspectRatio = (float)(uISpriteData.width + uISpriteData.paddingLeft + uISpriteData.paddingRight) / (float)(uISpriteData.height + uISpriteData.paddingTop + uISpriteData.paddingBottom);
            uISprite.height = (AMTools.IsHd ? 128 : 64);
        }
        amountLabel.text = "x" + amount;
    }

    private void CacheHandler_OnTextureCached(string name, Texture2D texture)
    {
        // Every cached texture raises this shared event, so the name check keeps other images off
        // this card.
        if (name == currentImageName)
        {
            textureBonus.mainTexture = texture;
            textureBonus.aspectRatio = (float)texture.width / (float)texture.height;
            textureBonus.height = (AMTools.IsHd ? 180 : 90);
            CacheHandler.OnTextureCached -= CacheHandler_OnTextureCached;
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that is not subscribed does nothing, so this is harmless when the
        // cache path was never taken or the handler already removed itself.
        CacheHandler.OnTextureCached -= CacheHandler_OnTextureCached;
    }
}
