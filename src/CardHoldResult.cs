/*
 * Plays the card holder opening. DisplayResult runs as a coroutine: it sets up the holder texture,
 * grows the CardEarned pool to cover every bonus, and resets all cards onto the holder. It then
 * sizes the grid and fades in the panel and then the holder. When that sequence completes,
 * DrawCards slides the holder down and deals one card every 0.3s; the cards reveal themselves.
 * CloseResults fades the panel out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.SHOP.CARDHOLDER;
using DG.Tweening;
using UnityEngine;

public class CardHoldResult : MonoBehaviour {

    /// <summary>
    /// The texture is enlarged by this factor after MakePixelPerfect; for example 200x300 becomes
    /// 280x420.
    /// </summary>
    const float CARDHOLDER_SIZE_FACTOR = 1.4f;

    public const string ResourcePath = "CartesSD/";
    public UIPanel CardHolderResultPanel;
    
    public UITexture CardHolderUITexture;

    public ParticleSystem CardHolderAppearFX;
    
    /// <summary>
    /// Kept so that a new display or a close kills the running sequence first.
    /// </summary>
    Sequence AnimationSequence;
    
    //Grid Container of the result cards 
    public UIGridFollowsResize GridToUpdateWithBonuses;

    public UIGrid GridToRepositionAfterContentUpdate;
    
    //Card pool of the animation
    public GameObject CardPoolGO;

    //Card prefabs
    public GameObject PrefabCard;

    //Cardholder Button that spawns prefabCards
    public CardEarned[] cards;


    CardHolderBuy _result;

    public GameObject ContinueButton;
    public GameObject InstructionLabel;
    private int nbLags;

    //instantiate resulting card Holder
    public IEnumerator DisplayResult(CardHolderBuy result, Texture cardHolderText)
    {
        
        // Runs as a coroutine and must be started by the caller; it clears the instruction and
        // continue state that the cards later change.
        AM.API.Shop.SendCardHolderRequest();
        _result = result;
        InstructionLabel.SetActive(true);
        ContinueButton.SetActive(false);

        CardHolderUITexture.transform.localPosition = new Vector3(0, AMTools.isHD ? -400 : -200);
        CardHolderUITexture.alpha = 0f;
        CardHolderUITexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        CardHolderUITexture.mainTexture = cardHolderText;
        CardHolderUITexture.MakePixelPerfect();
        // The int cast truncates the scaled sizes.
        CardHolderUITexture.width = (int) (CardHolderUITexture.width*CARDHOLDER_SIZE_FACTOR);
        CardHolderUITexture.height = (int) (CardHolderUITexture.height * CARDHOLDER_SIZE_FACTOR);

        
        // The pool only grows. For example, with 5 cards and 8 bonuses it is resized to 8 and 3
        // cards are created, one per frame; spare cards stay disabled.
        if (_result.bonusesActivated.Length > cards.Length)
        {
            int lastIndex = cards.Length;
            Array.Resize(ref cards, _result.bonusesActivated.Length);
            
			for (int i = lastIndex; i < cards.Length; i++)
			{
				cards[i] = NGUITools.AddChildPreserveScale(CardPoolGO, PrefabCard).GetComponent<CardEarned>();
				//Each result card no more than 1 frame
				yield return null;
			}
        }

        // Every pooled card is reset onto the holder's world position, so the dealt cards start
        // from there.
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].DisableCard(CardHolderUITexture.transform.position);
        }

        // At most 5 columns and ceil(n/5) rows; for example 7 bonuses give 5 columns and 2 rows.
        GridToUpdateWithBonuses.numOfColumns = Mathf.Min(_result.bonusesActivated.Length,5);
        GridToUpdateWithBonuses.numOfRows = Mathf.CeilToInt(_result.bonusesActivated.Length / 5f);


        if (AnimationSequence != null)
        {
            AnimationSequence.Kill();
        }
        AudioManager.Instance.PlayOneShot("event:/Specials/open_cardHolder");
        AnimationSequence = DOTween.Sequence();
        // The panel fades in over 0.3s and starts the holder particles, then the holder fades in
        // over 0.2s after a 0.2s delay; DrawCards runs once the whole sequence completes.
        AnimationSequence.Append(DOTween.To(x =>
        {
            CardHolderResultPanel.alpha = x;
        }, 0f, 1f, 0.3f).OnComplete(CardHolderAppearFX.Play))
            .Append(DOTween.To(x =>{
                CardHolderUITexture.alpha = x;
            }, 0f, 1, 0.2f).SetDelay(0.2f)).OnComplete(DrawCards);
    }

    void DrawCards()
    {
        // The holder drops after 1s over 1.5s while dealing has already started.
        CardHolderUITexture.transform.DOLocalMoveY(AMTools.isHD ? -1800 : -900, 1.5f, true).SetDelay(1f);
        StartCoroutine(DrawCardsAsync());
    }

    private IEnumerator DrawCardsAsync()
    {
            // Only the first bonusesActivated.Length cards are used, which the pool growth above
            // guarantees exist.
            for (int i = 0; i < _result.bonusesActivated.Length; i++)
            {
                cards[i].Init(_result.bonusesActivated[i], GridToRepositionAfterContentUpdate.transform);
                AudioManager.Instance.PlayOneShot("event:/Specials/cardDeploy");
                // The grid is resized and repositioned after each card, so the layout grows as
                // cards arrive.
                GridToUpdateWithBonuses.ExecuteUpdateAction();
                GridToRepositionAfterContentUpdate.Reposition();
                yield return new WaitForSeconds(0.3f);
            }

    }
    
    //close button
    public void CloseResults()
    {
        // Fades only the panel's alpha; the cards and the object stay active.
        if (AnimationSequence != null)
        {
            AnimationSequence.Kill();
        }
        AnimationSequence = DOTween.Sequence();
        AnimationSequence.Append(DOTween.To(x => {
            CardHolderResultPanel.alpha = x;
        }, 1f, 0f, 0.3f));
    }
    
    
    //issue that blocks the main thread
    private IEnumerator LagsPeriodically()
    {
        for (int i = 0; i < 1000; i++)
        {
            Debug.Log("LOG");
        }
        nbLags++;
        yield return new WaitForSeconds(0.4f);
        if (nbLags < 5)
        {
            StartCoroutine(LagsPeriodically());
        }
        else
        {
            nbLags = 0;
        }
    }

}
