/*
 * Runs a three-step guided tour that takes the player from giftButton into the "Shop" popup and
 * ends when the gift's collect button or any free-reward button is pressed. Step 0 passes index 2
 * with giftButton when HamburgerMenu reports that the opened menu cannot fit, and no index
 * otherwise. Steps 1 and 2 share CollectGiftRoutine and differ only in the index tied to the
 * hamburger button. The shop popup and the GiftCat instance are cached in fields inside that
 * routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectGiftGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Collect Gift guide related")]
    public UIEventTrigger giftButton;

    private BoutiqueUpdater boutiqueUpdater;

    private GiftCat giftCat;

    protected override void Start()
    {
        base.Start();
        EventDelegate.Add(steps[0].Actions, OpenGiftMenuStep);
        EventDelegate.Add(steps[1].Actions, CollectGiftStep);
        EventDelegate.Add(steps[2].Actions, CollectGiftStep2);
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }
        base.StartGuidedTour();
    }

    public override void ReturnButtonUsed()
    {
        // Both collect steps happen inside the shop, so the return button goes back to step 0. At
        // step 0 it does nothing.
        if (stepIndex == 1 || stepIndex == 2)
        {
            NextStepWithIndex(0);
        }
    }

    private void InitStepPositionRoutine()
    {
        // InverseTransformPoint turns giftButton's world position into this tour object's local
        // space before the configured offset is added.
        steps[0].positionBox = base.transform.InverseTransformPoint(giftButton.transform.position) + steps[0].positionBox;
    }

    private void OpenGiftMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(giftButton.transform, null));
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(giftButton));
        }
        else
        {
            StartCoroutine(SetNextRoutine(2, giftButton));
        }
    }

    private void CollectGiftStep()
    {
        // Step 1 passes 2 and step 2 passes 1, so each collect step ties the other step's index to
        // the hamburger button.
        StartCoroutine(CollectGiftRoutine(2));
    }

    private void CollectGiftStep2()
    {
        StartCoroutine(CollectGiftRoutine(1));
    }

    private IEnumerator CollectGiftRoutine(int hmIndex)
    {
        yield return StartCoroutine(WaitForPopup("Shop", delegate (BoutiqueUpdater result)
        {
            boutiqueUpdater = result;
            giftCat = GiftCat.instance;
        }));
        // The gift panel's buttons are looked up only after isGiftLoaded becomes true. The loop
        // checks once per frame and has no time limit.
        while (!giftCat.isGiftLoaded)
        {
            yield return null;
        }
        UIEventTrigger collectButton = giftCat.transform.Find("Cadeau/Timer/CollectButton").GetComponent<UIEventTrigger>();
        List<UIEventTrigger> freeRewardButtons = new List<UIEventTrigger>();
        // Every hamburger entry except "Cadeau" counts as a free-reward button, along with each
        // panel's PriceButton.
        foreach (Transform button in boutiqueUpdater.GetComponent<HamburgerMenu>().hamburgerM.transform.Find("Buttons"))
        {
            if (button.name != "Cadeau")
            {
                freeRewardButtons.Add(button.GetComponent<UIEventTrigger>());
            }
        }
        freeRewardButtons.Add(giftCat.CurrentMode.CASPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());
        freeRewardButtons.Add(giftCat.CurrentMode.AtelierPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());
        if (API_AM_Info.IsSpeed)
        {
            // The card holder panel is added only when API_AM_Info.IsSpeed is true. With ?., a
            // null CardHolderPanel makes the whole chain yield null, and that null is added to the
            // list.
            freeRewardButtons.Add(giftCat.CurrentMode.CardHolderPanel?.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());
        }
        freeRewardButtons.Add(giftCat.CurrentMode.SponsorPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());
        freeRewardButtons.Add(giftCat.CurrentMode.TCWheelPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());
        StartCoroutine(SetNextRoutine(hmIndex, boutiqueUpdater.GetComponent<HamburgerMenu>().hamburgerM.transform.Find("HamburgerButton").GetComponent<UIEventTrigger>()));
        // Any free-reward button or collectButton ends the tour, and the shop's Close button goes
        // with 0.
        StartCoroutine(SetNextRoutineEnd(freeRewardButtons));
        StartCoroutine(SetNextRoutineEnd(collectButton, 0, boutiqueUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }
}
