/*
 * Popup that loads the bank list and shows each bank in a grid. Init subscribes to the finance
 * API's bank response and sends the request. A failed response closes the popup through an error
 * popup. A good response fills the grid over a coroutine, then fades the widget in. After that,
 * BankInfosList lets other code push an updated bank into the open popup through the static
 * _instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using APIJSON.FINANCES;

namespace Bank.BankList
{
    public class BankUpdater : AMPopupStandard
    {
        /// <summary>
        /// Seconds the main widget takes to fade in once the grid is filled.
        /// </summary>
        private const float AppearanceDuration = 0.3f;

        #region Fields
        /// <summary>
        /// Assigned in Init, so BankInfosList only works once a popup has been initialised.
        /// </summary>
        static BankUpdater _instance;
        #endregion

        #region Exposed in editor

        [Header("Bank popup")]
        public UIWidget MainWidget;
        public Helper.GridWithScrollView BankGrid;
        /// <summary>
        /// Starts as the entries already under the grid and grows when the server returns more
        /// banks.
        /// </summary>
        BankEntry[] _banks;

        #endregion

        #region OVERRIDE Behavior
        public override void SetParameters()
        {
            base.SetParameters();

            // Gathers the entries already placed under the grid; InitBanks reuses them before it
            // creates any new ones.
            _banks = BankGrid.G_Grid.GetComponentsInChildren<BankEntry>();
        }
        public override void Init()
        {
            _instance = this;
            base.Init();

            // Stays true until InitBanks finishes.
            _loading = true;

            // The subscription has to exist before RequestBanks runs, so the response is caught.
            AM.API.Finance.OnBankRequestFinished += OnBankRequestFinished;
            // The retry action sends the same request again.
            SetRetryAction(() => RequestBanks());

            RequestBanks();

        }

        #endregion

        #region Public Functions


        static void RequestBanks()
        {
            // The full-screen loader stays up until either the failure branch or InitBanks ends
            // it.
            FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
            
            AM.API.Finance.RequestBank();
        }

        void OnBankRequestFinished(APIJSON.FINANCES.BankList banksResult)
        {
            // Unsubscribes first, so this handler runs once for the subscription made in Init.
            AM.API.Finance.OnBankRequestFinished -= OnBankRequestFinished;

            // A status of 0 is treated as a failure: the loader stops, the server error is shown,
            // and closing that error closes this popup.
            if (banksResult.status == 0)
            {
                FullScreenLoader.InfiniteLoader.StaticEndLoading();
                
                ErrorPopup.DisplayErrorFromServer(banksResult);
                ErrorPopup.Instance.AddActionOnClose(() => AMPopupManager.ClosePopup());
                return;
            }

            StartCoroutine(InitBanks(banksResult));
        }

        /// <summary>
        /// When the counts match, it fills one entry per frame. Otherwise it fills the entries that
        /// already exist, then clones the first entry for each extra bank and adds the clones to
        /// _banks. After either branch the grid is reset and sorted, and the widget fades in.
        /// </summary>
        IEnumerator InitBanks(APIJSON.FINANCES.BankList banksResult)
        {
            // Case : enough slot
            if (banksResult.list.Length == _banks.Length)
            {
                for (int i = 0; i < banksResult.list.Length; i++)
                {
                    _banks[i].SetBank(banksResult.list[i], banksResult.airlineScoresInStockMarket);
                    _banks[i].name = i.ToString();
                    // Yields a frame after each bank, so a long list fills over several frames.
                    yield return null;
                }
            }

            // Case: add banks
            else
            {
                // Counts the reused entries so that creating new ones starts right after them; for
                // example 3 entries and 5 banks fill 3 and then create 2.
                int slotUpdated = 0;
                for (int i = 0; i < Math.Min(_banks.Length, banksResult.list.Length); i++)
                {
                    _banks[i].SetBank(banksResult.list[i], banksResult.airlineScoresInStockMarket);
                    _banks[i].name = i.ToString();
                    slotUpdated++;
                }

                List<BankEntry> newBanks = new List<BankEntry>();
                newBanks.AddRange(_banks);

                for (int i = slotUpdated; i < banksResult.list.Length; i++)
                {
                    // Clones the first entry as a template, so at least one entry must be under
                    // the grid; the Key of the returned pair is the new entry.
                    var result = BankGrid.AddGameObject<BankEntry>(_banks[0].gameObject);
                    newBanks.Add(result.Key);
                    result.Key.SetBank(banksResult.list[i], banksResult.airlineScoresInStockMarket);
                }
                _banks = newBanks.ToArray();
            }

            // Resets and sorts only after every entry has its data.
            BankGrid.ResetPosition();
            BankGrid.Sort();

            _loading = false;

            FullScreenLoader.InfiniteLoader.StaticEndLoading();

            // Tweens the widget alpha from its current value to 1 over AppearanceDuration.
            DOTween.To(() => MainWidget.alpha, x => MainWidget.alpha = x, 1f, AppearanceDuration);
        }

        /// <summary>
        /// Updates every entry whose id matches and keeps that entry's own market score, since the
        /// update only brings a bank.
        /// </summary>
        void UpdateBank(APIJSON.FINANCES.Bank updatedBank)
        {
            foreach (var item in _banks)
            {
                if (item.GetBankID() == updatedBank.id)
                {
                    item.SetBank(updatedBank, item.GetMarketScore());
                }
            }
        }

        /// <summary>
        /// Static entry point that forwards to the popup held in _instance.
        /// </summary>
        public static void BankInfosList(APIJSON.FINANCES.Bank bank)
        {
            _instance.UpdateBank(bank);
        }
        #endregion
    }
}
