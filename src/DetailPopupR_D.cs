/*
 * Fills a research detail popup from one research item: it shows the popup with a scale tween,
 * writes the title, description and up to four step rows, and shows the price and duration of the
 * first locked step. Unlocked steps get their toggle shown, and the loop records the index of the
 * last one in indexLastEventUnlocked. SetLastLevelUnlocked runs last and uses that index to place
 * and size a sprite over that row. The second SetContent overload follows the same flow and also
 * highlights the row whose stepId matches, and it uses a German hour letter for short durations.
 */
using System;
using DG.Tweening;
using UnityEngine;
using I2.Loc;

public class DetailPopupR_D : MonoBehaviour
{
    /// <summary>
    /// -1 means no unlocked step was seen; each SetContent resets it before its step loop, and
    /// SetLastLevelUnlocked reads it afterwards.
    /// </summary>
    private int indexLastEventUnlocked = -1;

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UILabel subTitleLabel;

    [SerializeField]
    private UILabel timeLabel;

    [SerializeField]
    private UILabel descriptionLabel;

    /// <summary>
    /// One entry per step row; the padding loops fill rows up to index 3, so at least four entries
    /// are expected.
    /// </summary>
    [SerializeField]
    private RDLevelData[] levelDescription;

    [SerializeField]
    private UILabel priceLabel;

    [SerializeField]
    private UIEventTrigger bluebarTrigger;

    [SerializeField]
    private UILabel bluebarLabel;

    [SerializeField]
    private UISprite spriteLastEventUnlocked;

    /// <summary>
    /// One step row: its text label, the toggle shown when the step is unlocked, and a highlight
    /// sprite sized around the label text.
    /// </summary>
    [Serializable]
    public class RDLevelData
    {
        public UILabel descriptionLabel;
        public GameObject toggle;
        public GameObject toggleHighlight;
    }

    public void SetContent(APIJSON.RESEARCH.Item item)
    {
        // Without this reset, an index left over from the previous item would place the sprite on
        // a row of the wrong item.
        this.indexLastEventUnlocked = -1;
        base.gameObject.SetActive(true);
        base.GetComponent<TweenScale>().PlayForward();
        // NGUI colour markup: the title alone is coloured, "[-]" ends the colour, and the subtitle
        // goes on the next line.
        this.titleLabel.text = "[007ECA]" + item.title.ToUpper() + "[-]\n" + item.subtitle.ToUpper();
        // Stays "-" when every step is unlocked, because no locked step then rewrites it.
        this.timeLabel.text = "-";
        this.descriptionLabel.GetComponent<UILabel>().text = item.description;

        // Suffix added to every duration text when speed mode is on.
        string str = API_AM_Info.IsSpeed ? " :time_irl:" : string.Empty;

        // Zero also serves as "no locked step found yet"; a locked step priced at 0 leaves it at
        // zero, so a later locked step can still set time and price.
        double nextStepPrice = 0.0;
        for (int i = 0; i < item.steps.Length; i++)
        {
            this.levelDescription[i].descriptionLabel.text = item.steps[i].details;
            this.levelDescription[i].descriptionLabel.width = (AMTools.IsHd ? 1080 : 540);
            this.levelDescription[i].toggleHighlight.SetActive(value: false);
            this.levelDescription[i].toggle.SetActive(value: false);
            // Only the first locked step fills price and time; for steps unlocked, unlocked,
            // locked, locked, row 2 supplies them.
            if (!item.steps[i].unlocked && nextStepPrice == 0.0)
            {
                nextStepPrice = item.steps[i].price;
                var timeSpan = TimeSpan.FromSeconds(item.steps[i].duration);
                // At a day or more the days are shown: 93784 seconds gives 1 day, 2 hours and 3
                // minutes, written "01D 02H 03M" in English.
                if (timeSpan.TotalHours >= 24.0)
                {
                    switch (LocalizationManager.CurrentLanguage)
                    {
                        case "French":
                            this.timeLabel.text = string.Format("{0:00}J {1:00}H {2:00}M",
                                timeSpan.Days, timeSpan.Hours, timeSpan.Minutes) + str;
                            break;
                        case "English":
                            this.timeLabel.text = string.Format("{0:00}D {1:00}H {2:00}M",
                                timeSpan.Days, timeSpan.Hours, timeSpan.Minutes) + str;
                            break;
                        case "German":
                            this.timeLabel.text = string.Format("{0:00}T {1:00}S {2:00}M",
                                timeSpan.Days, timeSpan.Hours, timeSpan.Minutes) + str;
                            break;
                        default:
                            this.timeLabel.text = string.Format("{0:00}D {1:00}H {2:00}M",
                                timeSpan.Days, timeSpan.Hours, timeSpan.Minutes) + str;
                            break;
                    }
                }
                else
                {
                    // Under a day only hours and minutes are shown, e.g. 5400 seconds gives "01H
                    // 30M"; this overload uses H for every language.
                    this.timeLabel.text = string.Format("{0:00}H {1:00}M", timeSpan.Hours, timeSpan.Minutes) + str;
                }
            }
            else if (item.steps[i].unlocked)
            {
                this.levelDescription[i].toggle.SetActive(value: true);
                // Ends on the last unlocked step in order, even when locked steps lie between
                // unlocked ones.
                this.indexLastEventUnlocked = i;
            }
        }

        // Blanks rows past the step count; with four steps this loop does nothing.
        for (int i = item.steps.Length; i < 4; i++)
        {
            this.levelDescription[i].descriptionLabel.text = "";
            this.levelDescription[i].toggle.SetActive(value: false);
            this.levelDescription[i].toggleHighlight.SetActive(value: false);
        }

        // Shows 0 when no locked step was found.
        this.priceLabel.text = AMTools.FormatNumberWithSeparator(nextStepPrice, false, false, false);
        // Removes any click handlers on the blue bar; none are added here.
        this.bluebarTrigger.onClick.Clear();
        SetLastLevelUnlocked(item);
    }

    /// <summary>
    /// Same flow as the first overload, plus highlighting the row whose stepId, as a string, equals
    /// stepId.
    /// </summary>
    public void SetContent(APIJSON.RESEARCH.Item item, string stepId)
    {
        this.indexLastEventUnlocked = -1;
        base.gameObject.SetActive(true);
        base.GetComponent<TweenScale>().PlayForward();
        this.titleLabel.text = "[007ECA]" + item.title.ToUpper() + "[-]\n" + item.subtitle.ToUpper();
        this.timeLabel.text = "-";
        this.descriptionLabel.GetComponent<UILabel>().text = item.description;

        double nextStepPrice = 0.0;
        for (int i = 0; i < item.steps.Length; i++)
        {
            this.levelDescription[i].descriptionLabel.text = item.steps[i].details;
            this.levelDescription[i].descriptionLabel.width = (AMTools.IsHd ? 1080 : 540);
            if (item.steps[i].stepId.ToString() == stepId)
            {
                // Updating the label's NGUIText settings first makes CalculatePrintedSize measure
                // with this label's font and width.
                this.levelDescription[i].descriptionLabel.UpdateNGUIText();
                Vector2 vector2 = NGUIText.CalculatePrintedSize(item.steps[i].details);
                this.levelDescription[i].toggleHighlight.SetActive(value: true);
                // The highlight is the printed text size plus padding: 8 by 4 on HD, 4 by 2
                // otherwise.
                this.levelDescription[i].toggleHighlight.GetComponent<UISprite>()
                    .SetDimensions((int)vector2.x + (AMTools.IsHd ? 8 : 4), (int)vector2.y + (AMTools.IsHd ? 4 : 2));
            }
            else
            {
                this.levelDescription[i].toggleHighlight.SetActive(value: false);
            }

            // Same value on every iteration; only appended to the time text.
            string str = API_AM_Info.IsSpeed ? " :time_irl:" : string.Empty;

            this.levelDescription[i].toggle.SetActive(value: false);
            if (!item.steps[i].unlocked && nextStepPrice == 0.0)
            {
                nextStepPrice = item.steps[i].price;
                var timeSpan2 = TimeSpan.FromSeconds(item.steps[i].duration);
                if (timeSpan2.TotalHours >= 24.0)
                {
                    switch (LocalizationManager.CurrentLanguage)
                    {
                        case "French":
                            this.timeLabel.text = string.Format("{0:00}J {1:00}H {2:00}M", timeSpan2.Days,
                                timeSpan2.Hours, timeSpan2.Minutes) + str;
                            break;
                        case "German":
                            this.timeLabel.text = string.Format("{0:00}T {1:00}S {2:00}M", timeSpan2.Days,
                                timeSpan2.Hours, timeSpan2.Minutes) + str;
                            break;
                        default:
                            this.timeLabel.text = string.Format("{0:00}D {1:00}H {2:00}M", timeSpan2.Days,
                                timeSpan2.Hours, timeSpan2.Minutes) + str;
                            break;
                    }
                }
                else if (LocalizationManager.CurrentLanguage == "German")
                {
                    this.timeLabel.text = string.Format("{0:00}S {1:00}M", timeSpan2.Hours, timeSpan2.Minutes) + str;
                }
                else
                {
                    this.timeLabel.text = string.Format("{0:00}H {1:00}M", timeSpan2.Hours, timeSpan2.Minutes) + str;
                }
            }
            else if (item.steps[i].unlocked)
            {
                this.levelDescription[i].toggle.SetActive(value: true);
                this.indexLastEventUnlocked = i;
            }
        }

        for (int i = item.steps.Length; i < 4; i++)
        {
            this.levelDescription[i].descriptionLabel.text = "";
            this.levelDescription[i].toggle.SetActive(value: false);
            this.levelDescription[i].toggleHighlight.SetActive(value: false);
        }

        this.priceLabel.text = AMTools.FormatNumberWithSeparator(nextStepPrice, false, false, false);
        this.bluebarTrigger.onClick.Clear();
        SetLastLevelUnlocked(item);
    }

    private void SetLastLevelUnlocked(APIJSON.RESEARCH.Item item)
    {
        // Both branches set the subtitle to the effect name; the index only decides whether the
        // sprite is shown.
        if (indexLastEventUnlocked == -1)
        {
            subTitleLabel.text = item.effectName;
            spriteLastEventUnlocked.gameObject.SetActive(value: false);
        }
        else
        {
            subTitleLabel.text = item.effectName;
            spriteLastEventUnlocked.gameObject.SetActive(value: true);
            // x is the label's x, plus half its printed width, plus half the toggle's x; y is the
            // label's y.
            spriteLastEventUnlocked.transform.localPosition = new Vector3(
                levelDescription[indexLastEventUnlocked].descriptionLabel.transform.localPosition.x +
                levelDescription[indexLastEventUnlocked].descriptionLabel.printedSize.x / 2f +
                levelDescription[indexLastEventUnlocked].toggle.transform.localPosition.x / 2f,
                levelDescription[indexLastEventUnlocked].descriptionLabel.transform.localPosition.y, 0f);
            // Width is the label's printed width plus the toggle sprite width plus 30 on HD or 15
            // otherwise.
            spriteLastEventUnlocked.width = ((int)levelDescription[indexLastEventUnlocked].descriptionLabel.printedSize.x + levelDescription[indexLastEventUnlocked].toggle.GetComponent<UISprite>().width + (AMTools.IsHd ? 30 : 15));
        }
    }
}
