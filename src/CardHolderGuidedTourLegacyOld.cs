/*
 * Guides the player through four card holder shop steps using a fixed layout of four cards. Start
 * wires each step slot to an action, and the exit delegate returns to step 0. Step 0 targets the
 * card holder button. Steps 1 and 2 wait for the Shop popup and the CardHolderCat singleton, then
 * split the targets: only the first card goes to the card list, and cards 1 to 3 join the
 * secondary list with the popup's buttons. Step 3 reads cardholderCat and lastIndex, both left by
 * a choose step, so it must follow one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardHolderGuidedTourLegacyOld : GuidedTourLegacy
{
    //Cardholder guide related
    [Header("Cardholder guide related")]
    public UIEventTrigger cardHolderButton;
    /// <summary>
    /// Assigned only inside the WaitForPopup callback, together with cardholderCat.
    /// </summary>
    private BoutiqueUpdater boutiqueUpdater;
    private CardHolderCat cardholderCat;
    /// <summary>
    /// Holds 1 or 2, whichever choose step ran last. BuyCardHolderStep forwards it.
    /// </summary>
    private int lastIndex;

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Four slots are registered, so steps must hold at least four entries or the indexing
        // throws.
        EventDelegate.Add(steps[0].Actions, OpenCardHolderMenuStep);
        EventDelegate.Add(steps[1].Actions, ChoseCardHolderStep);
        EventDelegate.Add(steps[2].Actions, ChoseCardHolderStep2);
        EventDelegate.Add(steps[3].Actions, BuyCardHolderStep);
        // EventDelegate resolves NextStepWithIndex by its name string, so a rename breaks the exit
        // silently. The first parameter is fixed to 0.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    /// <summary>
    /// StartGuidedTour
    /// </summary>
    public override void StartGuidedTour()
    {
        // Guards against applying the offset twice. Each call re-adds the button position and
        // multiplies by 0.8 again.
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }

        base.StartGuidedTour();
    }

    /// <summary>
    /// ReturnButtonUsed
    /// </summary>
    public override void ReturnButtonUsed()
    {
        // Pressing return at step 0 does nothing. Any listed index sends the tour back to step 0.
        if (stepIndex == 1 || stepIndex == 2 || stepIndex == 3 || stepIndex == 4)
        {
            NextStepWithIndex(0);
        }
    }

    /// <summary>
    /// InitStepPositionRoutine
    /// </summary>
    private void InitStepPositionRoutine()
    {
        // A button at (100, 50) with a stored offset of (20, 10) gives (120, 60) * 0.8 = (96, 48).
        steps[0].positionBox = (cardHolderButton.transform.localPosition + steps[0].positionBox) * .8f;
    }

    //Open cardholder menu
    /// <summary>
    /// OpenCardHolderMenuStep
    /// </summary>
    private void OpenCardHolderMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(cardHolderButton.transform));
        // On small screens an extra leading argument of 2 is passed to SetNextRoutine.
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(cardHolderButton, -1));
        }
        else
        {
            StartCoroutine(SetNextRoutine(2, cardHolderButton, -1));
        }
    }

    //Chose to open cardholder buy page for card
    /// <summary>
    /// ChoseCardHolderStep
    /// </summary>
    private void ChoseCardHolderStep()
    {
        StartCoroutine(ChoseCardHolderRoutine(2)); 
        // Step 1 passes 2 and records 1. Step 2 passes 1 and records 2.
        lastIndex = 1;
    }
    /// <summary>
    /// ChoseCardHolderStep2
    /// </summary>
    private void ChoseCardHolderStep2()
    {
        StartCoroutine(ChoseCardHolderRoutine(1));
        lastIndex = 2;
    }

    /// <summary>
    /// ChoseCardHolderRoutine
    /// </summary>
    private IEnumerator ChoseCardHolderRoutine(int hmIndex)
    {
        yield return StartCoroutine(WaitForPopup<BoutiqueUpdater>("Shop", (BoutiqueUpdater result) =>
        {
            boutiqueUpdater = result;
            cardholderCat = CardHolderCat.instance;
        }));

        // Yields one frame at a time while the card holder is loading, so the card children exist
        // before they are read.
        while (cardholderCat.isLoading)
        {
            yield return null;
        }

        List<UIEventTrigger> nextEndList = new List<UIEventTrigger>();                                                                                                                              //card holders list
        List<UIEventTrigger> endList = new List<UIEventTrigger>();                                                                                                                                  //card holders list
        // Always reads exactly four children under Cards. GetChild throws if fewer than four
        // exist.
        for (int i = 0; i < 4; i++)
        {
            // Only card 0 goes to endList, its price button first and then the card, so endList
            // ends with two entries.
            if (i == 0)
            {
                endList.Add(cardholderCat.cardHolderPanel.transform.Find("Cards").GetChild(i).Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());                                           //card holders 1st holder buy button
                endList.Add(cardholderCat.cardHolderPanel.transform.Find("Cards").GetChild(i).GetComponent<UIEventTrigger>());                                                                       //card holders 1st holder
            }
            else
            {
                // Cards 1 to 3 add six entries to nextEndList, ahead of the effect and list
                // buttons.
                nextEndList.Add(cardholderCat.cardHolderPanel.transform.Find("Cards").GetChild(i).Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());                                       //card holders i holder buy button
                nextEndList.Add(cardholderCat.cardHolderPanel.transform.Find("Cards").GetChild(i).GetComponent<UIEventTrigger>());                                                                   //card holders i holder
            }
        }
        nextEndList.Add(cardholderCat.currentEffectButton.GetComponent<UIEventTrigger>());                                                                                                      // current effect
        nextEndList.Add(cardholderCat.transform.Find("CardsListButton").GetComponent<UIEventTrigger>());                                                                                        // card holders list button
        // Every hamburger button except the one named Cadeau is appended. Five such buttons, for
        // example, would bring nextEndList to 6 + 2 + 4 = 12 entries.
        foreach (Transform button in boutiqueUpdater.GetComponent<HamburgerMenu>().hamburgerM.transform.Find("Buttons").transform)
        {
            if (button.name!="Cadeau")                                                                                                                                                          //Removing gift button
                nextEndList.Add(button.GetComponent<UIEventTrigger>());                                                                                                                         //card holders button buy button
        }

        endList.TrimExcess();
        nextEndList.TrimExcess();
        // All three coroutines are started in one frame without waiting on each other.
        StartCoroutine(SetNextRoutine(hmIndex, boutiqueUpdater.GetComponent<HamburgerMenu>().hamburgerM.transform.Find("HamburgerButton").GetComponent<UIEventTrigger>(), -1));            //hamburger menu of the popup
        StartCoroutine(SetNextRoutineEnd(nextEndList));
        StartCoroutine(SetNextRoutine(3, endList, 0, boutiqueUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    //Buy cardholder steps
    /// <summary>
    /// BuyCardHolderStep
    /// </summary>
    private void BuyCardHolderStep()
    {
        // Looks up the detail panel buttons immediately and uses cardholderCat. If no choose step
        // has run, that field is null and the call throws.
        StartCoroutine(SetNextRoutineEnd(cardholderCat.transform.Find("DetailPanel/BuyButton").GetComponent<UIEventTrigger>(), lastIndex,
            cardholderCat.transform.Find("DetailPanel/Close").GetComponent<UIEventTrigger>()));
    }
}
