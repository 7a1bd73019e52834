/*
 * A coroutine that fills a grid with preview cards for one rarity and then styles the cell around
 * them. Bonuses are sorted by display order and added one card per frame; then the grid is
 * repositioned, the background is fitted to the content, and the banner texture, frame sprite and
 * localized rarity name are set from the rarity. Init returns an IEnumerator, so it must be run as
 * a coroutine, for example through StartCoroutine; calling it alone runs none of its body.
 */
using System.Collections;
using System.Linq;
using APIJSON.SHOP.CARDHOLDER;
using I2.Loc;
using UnityEngine;

public class CardsRarityCell : MonoBehaviour
{
    public GameObject previewCard;

    public UIGrid cellGrid;

    public UITexture bandeau;

    public UILabel bandeauName;

    public EnvelopContent backgroundEnvelopContent;

    public UISprite backgroundSprite;

    public IEnumerator Init(APIJSON.SHOP.CARDHOLDER.CardHolderBonus[] bonuses, CardRarity cardsRarity)
    {
        // OrderBy is stable, so bonuses with equal displayOrder keep their incoming order. ToArray
        // builds a new array, leaving the caller's array unsorted.
        bonuses = bonuses.OrderBy((APIJSON.SHOP.CARDHOLDER.CardHolderBonus arg) => arg.displayOrder).ToArray();
        for (int i = 0; i < bonuses.Length; i++)
        {
            NGUITools.AddChild(cellGrid.gameObject, previewCard).GetComponent<CardPreview>().Init(bonuses[i]);
            // Yielding after each card spreads instantiation over frames; ten bonuses take ten
            // frames before the layout below runs.
            yield return null;
        }
        cellGrid.Reposition();
        // This runs after Reposition, so the background envelope measures the children at their
        // arranged positions.
        backgroundEnvelopContent.Execute();
        // A rarity outside these four cases leaves the banner, frame and name unchanged.
        switch (cardsRarity)
        {
            case CardRarity.Common:
                bandeau.mainTexture = Resources.Load("UITextureSD/banderole_vert") as Texture2D;
                // Reload is called right after every SD banner texture is assigned.
                bandeau.GetComponent<TextureHD>().Reload();
                backgroundSprite.spriteName = "all_cards_cadre_vert";
                bandeauName.text = LocalizationManager.GetTermTranslation("Popup/PopupBoutique/CardHolder/Cards/Rarity/0");
                break;
            case CardRarity.Bronze:
                bandeau.mainTexture = Resources.Load("UITextureSD/banderole_bronze") as Texture2D;
                bandeau.GetComponent<TextureHD>().Reload();
                backgroundSprite.spriteName = "all_cards_cadre_bronze";
                bandeauName.text = LocalizationManager.GetTermTranslation("Popup/PopupBoutique/CardHolder/Cards/Rarity/1");
                break;
            case CardRarity.Silver:
                bandeau.mainTexture = Resources.Load("UITextureSD/banderole_argent") as Texture2D;
                bandeau.GetComponent<TextureHD>().Reload();
                backgroundSprite.spriteName = "all_cards_cadre_argent";
                bandeauName.text = LocalizationManager.GetTermTranslation("Popup/PopupBoutique/CardHolder/Cards/Rarity/2");
                break;
            case CardRarity.Gold:
                bandeau.mainTexture = Resources.Load("UITextureSD/banderole_or") as Texture2D;
                bandeau.GetComponent<TextureHD>().Reload();
                backgroundSprite.spriteName = "all_cards_cadre_or";
                bandeauName.text = LocalizationManager.GetTermTranslation("Popup/PopupBoutique/CardHolder/Cards/Rarity/3");
                break;
        }
    }
}
