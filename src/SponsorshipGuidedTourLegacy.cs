/*
 * Runs a short guided tour that leads the player from a sponsorship button into the shop's gift
 * page. Start attaches OpenGifts to step 0 and OpenSponsorship to steps 1 and 2, and OpenGifts
 * moves on to step 1 or 2 depending on whether the hamburger menu fits opened. OpenSponsorship
 * waits for the shop popup, splits its gift price buttons into sponsorship and other entries, and
 * links both lists with the shop's Close button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SponsorshipGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Sponsorship guide related")]
    public UIEventTrigger sponsorshipButton;

    public BoutiqueUpdater boutiqueUpdater;

    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenGifts);
        EventDelegate.Add(steps[1].Actions, OpenSponsorship);
        EventDelegate.Add(steps[2].Actions, OpenSponsorship);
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

    /// <summary>
    /// Only step 1 has a way back, to step 0; step 2 ignores the return button.
    /// </summary>
    public override void ReturnButtonUsed()
    {
        if (stepIndex == 1)
        {
            NextStepWithIndex(0);
        }
    }

    private void InitStepPositionRoutine()
    {
        // Converts the button's world position into this object's local space, so the step 0 box
        // follows the button wherever it sits.
        steps[0].positionBox = transform.InverseTransformPoint(sponsorshipButton.transform.position) + steps[0].positionBox;

        if (!API_AM_Info.IsSpeed)
        {
            // Outside speed mode, steps 1 and 2 move right by 210 units on HD layouts and 105
            // otherwise.
            steps[1].positionBox += Vector3.right * (AMTools.IsHd ? 210 : 105);
            steps[2].positionBox += Vector3.right * (AMTools.IsHd ? 210 : 105);
        }
    }

    private void OpenSponsorship()
    {
        StartCoroutine(OpenSponsorshipRoutine());
    }

    private IEnumerator OpenSponsorshipRoutine()
    {
        yield return StartCoroutine(WaitForPopup<BoutiqueUpdater>("Shop", delegate (BoutiqueUpdater result) { boutiqueUpdater = result; }));

        List<UIEventTrigger> counterpartSponsor = new List<UIEventTrigger>();
        List<UIEventTrigger> counterpartOther = new List<UIEventTrigger>();

        // Reads the gift list from the static shop instance; which container is used depends on
        // IsSpeed.
        Transform giftparent = API_AM_Info.IsSpeed ? BoutiqueUpdater._instance.transform.Find("Cadeau/GamesTycoon") : BoutiqueUpdater._instance.transform.Find("Cadeau/GamesPro");
        for (int i = 0; i < giftparent.childCount; i++)
        {
            // Children are split by exact name: only those named Sponsorship go into the sponsor
            // list, and every other child goes into the other list.
            if (giftparent.GetChild(i).name == "Sponsorship")
            {
                counterpartSponsor.Add(giftparent.GetChild(i).Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());
            }
            else
            {
                counterpartOther.Add(giftparent.GetChild(i).Find("NoClip/PriceButton").GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutineEnd(counterpartOther, 0, BoutiqueUpdater._instance.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(counterpartSponsor, 0, BoutiqueUpdater._instance.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    // Press gift menu
    private void OpenGifts()
    {
        // Both branches link the same button; only the step passed in changes, so the layout picks
        // the next step.
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(1, sponsorshipButton));
        }
        else
        {
            StartCoroutine(SetNextRoutine(2, sponsorshipButton));
        }
    }
}
