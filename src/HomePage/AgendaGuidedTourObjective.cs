/*
 * Shows a guided-tour objective item with one action button. If the objective has no guided tour,
 * the button is hidden. For a "gift_get" objective, the button claims a welcome gift. For any
 * other objective, it starts that objective's guided tour. The gift claim shows a loader,
 * subscribes to the bad-connection and purchase-finished events, and sends the gift to the first
 * hub. Each handler unsubscribes both events, so each request is handled once. A connection error
 * lets the user retry through the popup.
 */
using APIJSON.AGENDA;
using System;
using UnityEngine;
using I2.Loc;
using static AM; // AM is the API root class

namespace HomePage {
    public class AgendaGuidedTourObjective : AgendaSubObjective
    {
        [SerializeField] private UIButton _objectiveButton;
        [SerializeField] private UILabel _objectiveButtonLabel;

        /// <summary>
        /// Whatever arguments are passed, the base class always receives a null step and false.
        /// </summary>
        public override void Init(Achievement objective, Step objectiveStep = null, bool isCurrentSubObjective = false)
        {
            base.Init(objective, null, false);
            InitButtonAction(objective);
        }

        private void InitButtonAction(Achievement objective)
        {
            if (ObjectiveManager.ObjectiveHasNoGuidedTour(objective))
            {
                _objectiveButton.gameObject.SetActive(false);
                return;
            }

            if (objective.appName.Equals("gift_get"))
            {
                _objectiveButtonLabel.text = LocalizationManager.GetTermTranslation("GuidedTour/WelcomeGift/Claim");
                // A static callback is used because the gift flow keeps no per-item state.
                EventDelegate.Add(_objectiveButton.onClick, new EventDelegate.Callback(GetWelcomeGift));
            }
            else {
                EventDelegate.Add(_objectiveButton.onClick, () =>
                {
                    StartGuidedTour(objective.appName, true);
                });
            }
        }

        private static void GetWelcomeGift()
        {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            LeftOverlayPanelManager.StaticCloseIfOpened();
            AM.API.User.OnBadConnection += HandleOnBadConnection;
            AM.API.Shop.OnWorkshopOfferPurchaseFinished += OnCollectGiftSuccess;
            // Requires at least one hub in hubList. Both ids are sent as strings.
            AM.API.Shop.SendGift(ObjectiveManager.WelcomeGiftId.ToString(), LoadingHandler.Hubs.hubList[0].id.ToString());
        }

        private static void HandleOnBadConnection()
        {
            AM.API.User.OnBadConnection -= HandleOnBadConnection;
            AM.API.Shop.OnWorkshopOfferPurchaseFinished -= OnCollectGiftSuccess;
            ErrorPopup.DisplayConnectionError(new EventDelegate.Callback(GetWelcomeGift));
        }

        private static void OnCollectGiftSuccess(APIJSON.SHOP.WORKSHOP.WorkshopEnabled wkEnabled)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            AM.API.User.OnBadConnection -= HandleOnBadConnection;
            AM.API.Shop.OnWorkshopOfferPurchaseFinished -= OnCollectGiftSuccess;

            // A status of 0 counts as failure and shows the server's error instead of refreshing.
            if (wkEnabled.status == 0)
            {
                ErrorPopup.DisplayErrorFromServer(wkEnabled);
                return;

            }

            // After a successful claim, ended objectives are requested again from the API.
            AM.API.Agenda.RequestAgendaEndedObjectives();
        }

        private static void StartGuidedTour(string objectiveId, bool fromHomeScreen = true) {
            GuidedTourManager.Instance.StartGuidedTour(objectiveId, fromHomeScreen);
            LeftOverlayPanelManager.StaticCloseIfOpened();
        }
    }
}
