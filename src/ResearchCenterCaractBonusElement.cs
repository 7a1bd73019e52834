/*
 * Shows the stat bonuses of a research step as rows. Each row has an icon, a name and a value.
 * InitList hides every row, then fills and shows one row per entry. Service steps take their
 * characteristics from the services tree. Other steps take research effects, each with a unit
 * suffix.
 */
using APIJSON.RESEARCH;
using APIJSON.SERVICES_3_0;
using I2.Loc;
using UnityEngine;

public class ResearchCenterCaractBonusElement : MonoBehaviour
{
    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private UILabel _nameLabel;

    [SerializeField]
    private UILabel _valueLabel;

    public void InitService(string caractTag, string labelText, double value)
    {
        // The "+" goes only on positive values; zero shows as "0", and negatives keep their own
        // minus sign.
        _valueLabel.text = (value > 0 ? "+" : "") + value;
        _nameLabel.text = labelText;
        _icon.enabled = true;
        _icon.spriteName = ServicesConstants.Caract.GetPictoFromCaract(caractTag);
        // Sets the value colour from the value and the characteristic tag, instead of one fixed
        // colour.
        ServicesPopup.ApplyColorOnCaractValueLabel(_valueLabel, value, caractTag);
    }

    public void InitNotAService(string labelText, double value, string suffix = "")
    {
        _icon.enabled = false;
        _nameLabel.text = labelText;

        // Values of 1000 or more get separator formatting; smaller values use plain ToString.
        string valueString = value >= 1000 ? AMTools.FormatNumberWithSeparator(value, false, false, false) : value.ToString();
        _valueLabel.text = (value > 0 ? "+" : "") + valueString;
        _valueLabel.text += suffix;
        // The positive colour is set whatever the sign of the value.
        _valueLabel.color = AMColors.PositiveNumberColor;
    }

    public static void InitList(ResearchCenterCaractBonusElement[] elements, Step step, ResearchEffectFull[] researchEffects, ServicesFullTreeResult _servicesFullTree)
    {
        // Hiding every row first keeps rows from an earlier call from showing.
        foreach (var element in elements)
        {
            element.gameObject.SetActive(false);
        }

        if (ResearchCenterConstants.Utils.IsServiceStep(step)) // Service
        {
            for (int i = 0; i < elements.Length; i++)
            {
                var element = elements[i];
                // A null list, or one shorter than elements, leaves the remaining rows hidden.
                var fullCaracs = ResearchCenterConstants.Utils.GetServicesCaracList(step, _servicesFullTree);
                if (fullCaracs == null || i >= fullCaracs.Length)
                {
                    continue;
                }

                var caracEffect = fullCaracs[i];

                element.gameObject.SetActive(true);
                element.InitService(caracEffect.name, caracEffect.label, caracEffect.value);
            }
        }
        else if (researchEffects != null)
        {
            for (int i = 0; i < researchEffects.Length; i++)
            {
                var researchEffect = researchEffects[i];
                if (researchEffect == null)
                {
                    // A null effect keeps its index, so the row at that position stays hidden.
                    continue;
                }

                // Rows are indexed by effect position, so elements needs at least as many entries
                // as researchEffects.
                elements[i].gameObject.SetActive(true);

                string suffix = "";
                // "%" gets a percent sign, "R$max" gets the ":rdollars:" tag, and any other type
                // gets no suffix.
                if (researchEffect.type == "%")
                    suffix = "%";
                else if (researchEffect.type == "R$max")
                    suffix = ":rdollars:";

                elements[i].InitNotAService(researchEffect.name, researchEffect.value, suffix);
            }
        }
    }
}
