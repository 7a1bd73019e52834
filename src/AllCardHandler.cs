/*
 * Shows a popup that lays out one preview card per card-holder bonus in an NGUI grid. OpenAllCards
 * stores the bonuses, hooks SortCards, plays the open tween, springs the scroll view back to the
 * origin and starts a coroutine. The coroutine fills the grid one card at a time, with a short
 * delay and a sound for each card. Cards are kept between openings, since CloseAllCards only
 * deactivates them.
 */
using UnityEngine;
using System.Collections;
using APIJSON.SHOP.CARDHOLDER;
using System;

public class AllCardHandler : MonoBehaviour {
    /// <summary>
    /// The tween to make popup show.
    /// </summary>
    public TweenScale PopupTweenScale;
    /// <summary>
    /// The scroll view.
    /// </summary>
    public UIScrollView scrollView;
    /// <summary>
    /// The card grid.
    /// </summary>
    public UIGrid CardsGrid;
    /// <summary>
    /// All cards gain.
    /// </summary>
    APIJSON.SHOP.CARDHOLDER.CardHolderBonus[] _bonuses;
    public GameObject previewCard;
    CardPreview[] cards;

    /// <summary>
    /// Opens all cards.
    /// </summary>
    /// <param name="bonuses">Bonuses.</param>
    public void OpenAllCards(APIJSON.SHOP.CARDHOLDER.CardHolderBonus[] bonuses)
    {
        this._bonuses = bonuses;

        CardGainDetail.ResetLabels();

        CardsGrid.onCustomSort += SortCards;

        PopupTweenScale.PlayForward();
        SpringPanel.Begin(scrollView.gameObject, Vector3.zero, 100);

        StartCoroutine(CreateAllCards());
    }
    /// <summary>
    /// Compares cards by the integer index stored in their object names, so grid order follows
    /// bonus order; equal names give -1, never 0.
    /// </summary>
    private int OrderCards(Transform t1, Transform t2)
    {

        int id1 = int.Parse(t1.name);

        int id2 = int.Parse(t2.name);
        if (id1 > id2)
        {
            return 1;

        }
        return -1;
    }

    IEnumerator CreateAllCards()
    {
        int firstParse = 0;
        CardsGrid.sorting = UIGrid.Sorting.Custom;
        // Removing before adding keeps OrderCards subscribed once, however many times the popup
        // opens.
        CardsGrid.onCustomSort -= OrderCards;
        CardsGrid.onCustomSort += OrderCards;
        // Reuses cards from an earlier opening. Example: 5 existing cards and 8 bonuses
        // reinitialise cards 0 to 4, grow the array to 8, and the loop below creates cards 5 to 7;
        // with 3 bonuses, cards 3 and 4 stay inactive and nothing is created.
        if (cards != null)
        {
            for (firstParse = 0; firstParse < cards.Length;firstParse++)
            {
                if (firstParse < _bonuses.Length)
                {
                    cards[firstParse].transform.localPosition = Vector3.zero;
                    cards[firstParse].gameObject.SetActive(true);
                    // The name is the index that OrderCards parses back.
                    cards[firstParse].name = firstParse.ToString();
                    cards[firstParse].Init(_bonuses[firstParse]);
                    CardsGrid.Reposition();
					AudioManager.Instance.PlayOneShot("event:/Specials/cardDeploy");
                    yield return new WaitForSeconds(0.04f);
                }
            }
            // The resize runs after the loop, so firstParse still equals the old length and marks
            // where new cards begin.
            if (_bonuses.Length > cards.Length)
            {
                Array.Resize<CardPreview>(ref cards, _bonuses.Length);
            }
        }
        if (cards == null)
        {
            cards = new CardPreview[_bonuses.Length];
        }
        for (int i = firstParse; i < _bonuses.Length; i++)
        {
            GameObject go = NGUITools.AddChild(CardsGrid.gameObject, previewCard);
            CardPreview cPreview = go.GetComponent<CardPreview>();
            cPreview.transform.localPosition = Vector3.zero;
            cards[i] = cPreview;
            cPreview.name = i.ToString();
            cPreview.Init(_bonuses[i]);
			CardsGrid.Reposition();
			AudioManager.Instance.PlayOneShot("event:/Specials/cardDeploy");
            yield return new WaitForSeconds(0.04f);
        }
    }

    /// <summary>
    /// Orders by each card's GetOrder value; both transforms must carry a CardPreview.
    /// </summary>
    public static int SortCards(Transform x,Transform y)
    {
        CardPreview cx = x.GetComponent<CardPreview>();
        CardPreview cy = y.GetComponent<CardPreview>();
        if (cx.GetOrder() > cy.GetOrder())
        {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Closes all cards.
    /// </summary>
    public void CloseAllCards()
    {
        CardsGrid.onCustomSort -= SortCards;
        // Expects cards to be set, which happens as soon as CreateAllCards starts.
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].gameObject.SetActive(false);
        }
        CardGainDetail.ResetLabels();
        PopupTweenScale.PlayReverse();
    }
}
