/*
 * Fills a card view from one card holder bonus. Init stores the bonus, copies its short label,
 * chooses the card background from the rarity, then the effect icon and, for aircraft bonuses, a
 * localized aircraft type label. The icon's atlas is looked up among MainRouter.Atlases by sprite
 * name. GetOrder gives a sort key from the stored bonus, and ShowDetail sends its full label to
 * CardGainDetail.
 */
using static AM; // AM is the API root class
using UnityEngine;
using System.Collections.Generic;
using APIJSON.SHOP.CARDHOLDER;

public class CardPreview : MonoBehaviour {

    public UILabel label;
    public UISprite sprite;
    public UISprite EffectSprite;
    public UILabel AircraftTypeLabel;
    /// <summary>
    /// Null until Init runs; GetOrder checks for this.
    /// </summary>
    private APIJSON.SHOP.CARDHOLDER.CardHolderBonus _CardBonus;
    private static Dictionary<string, int> apk;

	/// <summary>
	/// Color is set before content; neither step depends on the other.
	/// </summary>
	public void Init (APIJSON.SHOP.CARDHOLDER.CardHolderBonus CardBonus)
	{
	    _CardBonus = CardBonus;
        label.text = _CardBonus.labelShort;
        SetCardColor();
        SetCardContent();
	}

    private void SetCardContent()
    {


        // Effect types match exactly, spaces and dashes included. Only the three aircraft cases
        // fill AircraftTypeLabel; the others clear it.
        switch (_CardBonus.effectType)
        {
            case "dollarBonus":
                EffectSprite.spriteName = "Carte_Dollar";
                AircraftTypeLabel.text = string.Empty;
                break;
            
            case "dailyDollarBonus":
                EffectSprite.spriteName = "Carte_Dollar-par-jour";
                AircraftTypeLabel.text = string.Empty;
                break;
            
            case "researchDollarBonus":
                EffectSprite.spriteName = "Carte_RDollar";
                AircraftTypeLabel.text = string.Empty;
                break;
            
            case "dailyResearchDollarBonus":
                EffectSprite.spriteName = "Carte_RDollar-par-jour";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "auditPrice":
                EffectSprite.spriteName = "Carte_Reduc-pourcent-audit-par-jour";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "researchRate":
                EffectSprite.spriteName = "Carte_Conversion-Dollar-RDollar";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "auxiliaryIncome":
                EffectSprite.spriteName = "Carte_augmentation-revenus-aux-par-jour";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "fees":
                EffectSprite.spriteName = "Carte_rendu-frais-par-jour";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "creditTax":
                EffectSprite.spriteName = "Carte_reduc-impots";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "internalAuditFreeBonus":
                EffectSprite.spriteName = "Carte_nb-audit-gratuit";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "freeSimulation":
                EffectSprite.spriteName = "Carte_simulation-gratuite";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "ticketBonus":
                EffectSprite.spriteName = "Carte_Tickets";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "amCoinBonus":
                EffectSprite.spriteName = "Carte_AMcoins";
                AircraftTypeLabel.text = string.Empty;
                break;

            case "amPlusBonus":
                EffectSprite.spriteName = "Carte_AMplus";
                AircraftTypeLabel.text = string.Empty;
                break;
            
            case "aircraft - short":
                EffectSprite.spriteName = "Carte_CC";
                AircraftTypeLabel.text = I2.Loc.ScriptLocalization.Get("AircraftFilters/CC/Label1");
                break;
            
            case "aircraft - medium":
                EffectSprite.spriteName = "Carte_MC";
                AircraftTypeLabel.text = I2.Loc.ScriptLocalization.Get("AircraftFilters/MC/Label1");
                break;
            
            case "aircraft - long":
                EffectSprite.spriteName = "Carte_LC";
                AircraftTypeLabel.text = I2.Loc.ScriptLocalization.Get("AircraftFilters/LC/Label1");
                break;
            // An unknown effect type leaves both the sprite name and AircraftTypeLabel as they
            // were.
            default:
               
                break;
            

        }

        // The loop has no break, so the last atlas containing the sprite wins. If none contains
        // it, the atlas is unchanged.
        for (int i = 0; i < MainRouter.Atlases.Count; i++)
        {
            // Logs once for every atlas, whether or not it holds the sprite.
            Debug.Log("Atlas :" + MainRouter.Atlases[i] + " contains " + MainRouter.Atlases[i].GetSprite(EffectSprite.spriteName));
            if (MainRouter.Atlases[i].GetSprite(EffectSprite.spriteName)!=null)
            {
                EffectSprite.atlas = MainRouter.Atlases[i];
            }
        }

        

        // Resizes the icon to the chosen sprite's native size; this has to come after the atlas is
        // set.
        EffectSprite.MakePixelPerfect();
    }

    private void SetCardColor()
    {
        switch (_CardBonus.rarity)
        {
            case CardRarity.Common:
                sprite.spriteName = "VERT_carte_150px";
                break;
            case CardRarity.Bronze:
                sprite.spriteName = "BRONZE_carte_150px";
                break;
            case CardRarity.Silver:
                sprite.spriteName = "ARGENT_carte_150px";
                break;
            case CardRarity.Gold:
                sprite.spriteName = "OR_carte_150px";
                break;
            // An unknown rarity keeps the current background sprite.
            default:
              
                break;
        }

    }

    /// <summary>
    /// Higher rarities give lower keys. If rarity casts to 2 and displayOrder is 5, the key is 5 -
    /// 200 = -195. With rarity 0 and displayOrder 5, it is 5.
    /// </summary>
    public int GetOrder()
    {
        if (_CardBonus != null)
        {
            return (_CardBonus.displayOrder - (int)(_CardBonus.rarity) * 100);
        }
        // Without Init there is no bonus to order by.
        return -1;
    }

	public void ShowDetail()
	{
        // Uses the full label, not the short one shown on the card; call only after Init.
        CardGainDetail.UpdateLabels(this._CardBonus.label);
	}
}
