/*
 * Fills a row of currency labels with daily amounts, colours each by its sign, and toggles the row
 * and its optional background.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccountBookMiddleElement : MonoBehaviour
{
    public UILabel[] Items;
    public GameObject background;

    private int NItems => Items.Length;

    public void Init (List<long> values, bool showBackground, bool isHistory)
    {
        Init(values, isHistory);
        background?.SetActive(showBackground);
    }

    public void Init(List<long> values, bool isHistory)
    {
        int nValues = values.Count;
        for (int index = 0; index < NItems; index++)
        {
            // History rows with fewer values than labels fill from the last label backwards. With
            // 5 labels and 3 values, the values go to Items[4], Items[3] and Items[2], and
            // Items[1] and Items[0] are cleared.
            UILabel label = isHistory && nValues < NItems ? Items[NItems - index - 1] : Items[index];
            if (index < nValues)
            {
                SetText(label, values[index]);
            }
            else
            {
                label.text = "";
            }
        }
    }

    private void SetText (UILabel label, long value)
    {
        label.text = value.AddCurrencyAndFormat(":dollars:", false, false);
        // Zero gets the base colour.
        if (value <= -1)
        {
            label.color = AMColors.NegativeNumberColor;
        }
        else if (value >= 1)
        {
            label.color = AMColors.PositiveNumberColor;
        }
        else
        {
            label.color = AMColors.BaseColor;
        }
    }

    public void Show (bool show)
    {
        gameObject.SetActive(show);
    }
}
