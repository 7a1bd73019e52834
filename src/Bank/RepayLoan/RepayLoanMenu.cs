/*
 * Lets the player repay part or all of an express loan. SetData loads the bank logo, shows the
 * loaned and owed amounts, binds the slider, +/- buttons and text input, and builds a list of
 * week-reduction entries. The slider, buttons and input all write the shared chosen amount and
 * call SelectDurationByAmount, which highlights the largest week entry that amount covers; picking
 * an entry writes its amount back into the input. The repay button sends "all" or a partial amount
 * to the API and, on success, closes every popup and shows a reward popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using static AM; // AM is the API root class
using APIJSON;
using APIJSON.FINANCES;
using Helper;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;
using WebTextureHelper = Helper.WebTextureHelper;

namespace Bank.RepayLoan {
    public class RepayLoanMenu : AMPopupStandard {
        [Header("Top")]
        public UITexture BankLogoUITexture;
        public UILabel LoanedAmountLabel;
        public UILabel ToRepayLabel;
        [Header("Bottom Left")]
        public UIInput RepayAmountInput;
        public UIButton IncreaseAmountButton;
        public UIButton DecreaseAmountButton;
        public BetterUISlider RepayAmountSlider;
        public Button AmountRepayButton;
        [Header("Bottom Right")] 
        public TableWithScrollView DurationScrollView;
        public GameObject DurationEntryPrefab;
        [FormerlySerializedAs("DurationSeperatorPrefab")]
        public GameObject DurationSeparatorPrefab;
        
        private APIJSON.FINANCES.Loan _loan;
        private string _logoPicturePath;
        private string _bankName;
        /// <summary>
        /// Static, so it is shared by all instances; Close clears it so a reopened menu does not
        /// keep rows from the previous loan.
        /// </summary>
        private static readonly List<ReduceLoanDurationEntry> _loanDurationEntries = new List<ReduceLoanDurationEntry>();

        /// <summary>
        /// Also static; these two are not reset by Close.
        /// </summary>
        private static long _choosedAmountToRepay;
        private static int _choosedDurationReduction;
        
        /// <summary>
        /// Step used by the + and - buttons, in the same units as the loan amounts.
        /// </summary>
        private const int PRECISE_AMOUNT_VARIATION = 100000;
        private long _minToRepayAmount;
        private long _maxToRepayAmount;
        private bool isFullRepay;

        public override void InitWithParams(Hashtable hash) {
            base.InitWithParams(hash);
            _loan = hash["loan"] as APIJSON.FINANCES.Loan;
            _logoPicturePath = hash["logoPicturePath"].ToString();
            _bankName = hash["bankName"].ToString();
            SetData();
        }

        private void SetData() {
            WebTextureHelper.Instantiate(_logoPicturePath, BankLogoUITexture).Load();
            HeaderMenuInfo.Header.SetMainCategory(_bankName);
            SetLoanData();
            SetInputRepay();
            SetDurationList();
            SetButtons();
        }

        private void SetLoanData() {
            LoanedAmountLabel.text = AMTools.AddCurrencyAndFormat(_loan.amount);
            ToRepayLabel.text = AMTools.AddCurrencyAndFormat(_loan.toRepayAmount);
        }

        private void SetInputRepay() {
            // Range the slider maps onto: 1 up to the whole owed amount.
            _minToRepayAmount = 1;
            _maxToRepayAmount = _loan.toRepayAmount;
            EventDelegate.Add(RepayAmountSlider.onChange, SliderAmountChanged);
            EventDelegate.Add(IncreaseAmountButton.onClick, IncreaseAmount);
            EventDelegate.Add(DecreaseAmountButton.onClick, DecreaseAmount);
            EventDelegate.Add(RepayAmountInput.onChange, OnRepayAmountInputChanged);
            // Submit goes through ForceMinValue, which raises an amount below 1 to 1 before
            // re-parsing.
            EventDelegate.Add(RepayAmountInput.onSubmit, ForceMinValue);
            RepayAmountSlider.Set(0f, true);
        }

        private void ForceMinValue() {
            // Compares the amount from the last parse or change, then rewrites the text so the
            // re-parse below reads 1.
            if (_choosedAmountToRepay < _minToRepayAmount) {
                RepayAmountInput.value = AMTools.FormatNumberWithSeparator(_minToRepayAmount, false, false);
            }

            OnRepayAmountInputChanged();
        }

        private void OnRepayAmountInputChanged() {
            // Accepts thousands separators of the user's culture; text that does not parse leaves
            // 0.
            bool hasParsed = long.TryParse(RepayAmountInput.value, NumberStyles.AllowThousands, CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()), out _choosedAmountToRepay);
            _choosedAmountToRepay = hasParsed ? _choosedAmountToRepay : 0;
            // Rewrites the text in the canonical separator format so the field always matches the
            // stored amount.
            RepayAmountInput.value = AMTools.FormatNumberWithSeparator(_choosedAmountToRepay, false, false);
            ClampLoanAmountAndSetSlider();
            SelectDurationByAmount(_choosedAmountToRepay);
        }

        private void DecreaseAmount() {
            ManuallyChangeAmount(-PRECISE_AMOUNT_VARIATION);
        }

        private void IncreaseAmount() {
            ManuallyChangeAmount(PRECISE_AMOUNT_VARIATION);
        }

        private void SliderAmountChanged() {
            // Maps the slider fraction linearly onto the range: with max 500,001 and the slider at
            // 0.5, 1 + 500,000 × 0.5 = 250,001.
            _choosedAmountToRepay = AMTools.LongClamp((long)(_minToRepayAmount + (_maxToRepayAmount - _minToRepayAmount) * RepayAmountSlider.PercentageValue), _minToRepayAmount, _maxToRepayAmount);
            RepayAmountInput.value = AMTools.FormatNumberWithSeparator(_choosedAmountToRepay, false, false);
            SelectDurationByAmount(_choosedAmountToRepay);
        }

        private void ManuallyChangeAmount(int add) {
            // Can go below 0 or above the owed amount; the clamp right after pulls it back into
            // range.
            _choosedAmountToRepay += add;
            ClampLoanAmountAndSetSlider();
            RepayAmountInput.value = AMTools.FormatNumberWithSeparator(_choosedAmountToRepay, false, false);
            SelectDurationByAmount(_choosedAmountToRepay);
        }

        private void ClampLoanAmountAndSetSlider() {
            // Clamps to [0, owed amount], then moves the slider to match: amount 250,001 with max
            // 500,001 gives (250,001 − 1) / 500,000 = 0.5.
            _choosedAmountToRepay = AMTools.LongClamp(_choosedAmountToRepay, 0, _maxToRepayAmount);
            float percent = (float) (_choosedAmountToRepay - _minToRepayAmount) / (_maxToRepayAmount - _minToRepayAmount);
            RepayAmountSlider.Set(percent);
        }

        /// <summary>
        /// Builds one entry per remaining week, each needing week × weeklyAmount capped at the owed
        /// amount. With weekly 200,000, 3 weeks and 550,000 owed, the entries need 200,000, 400,000
        /// and 550,000. Entries are named with even rows and separators with the odd rows between
        /// them, so the name sort interleaves them.
        /// </summary>
        private void SetDurationList() {
            int week = 1;
            int row = 0;
            while (week <= _loan.nbRemainingWeeks) {
                var entry = DurationScrollView.AddGameObject<ReduceLoanDurationEntry>(DurationEntryPrefab);
                entry.Key.Set(week, System.Math.Min(week * _loan.weeklyAmount, _maxToRepayAmount), this);
                entry.Value.name = row.ToString();
                _loanDurationEntries.Add(entry.Key);
                // Week 1 starts selected, matching the slider's starting position.
                if (week == 1) {
                    entry.Key.OnEntrySelected(true);
                }
                // No separator after the last week.
                if (week < _loan.nbRemainingWeeks) {
                    var separator = DurationScrollView.AddGameObject(DurationSeparatorPrefab);
                    separator.name = (row + 1).ToString();
                }
                
                week++;
                row += 2;
            }

            DurationScrollView.SetCustomSorting(SortDurations);
            DurationScrollView.SetSortingMode(UITable.Sorting.Custom);
            DurationScrollView.ResetPosition();
            DurationScrollView.SpringToZero();
            DurationScrollView.Sort();
        }

        private int SortDurations(Transform x, Transform y) {
            int indexY = int.Parse(y.name);
            int indexX = int.Parse(x.name);
            // Orders by the numeric row stored in the object name, ascending.
            return (indexX > indexY) ? 1 : -1;
        }

        private void SelectDurationByAmount(long amount) {
            // Starts from week 1 and keeps it when no entry's amount is covered; otherwise keeps
            // the entry with the largest needed amount that is at most the chosen amount. With the
            // entries above, 450,000 selects week 2.
            ReduceLoanDurationEntry choosenEntry = _loanDurationEntries[0];
            for (var i = 0; i < _loanDurationEntries.Count; i++)  { 
                var entryLoanNeeded = _loanDurationEntries[i].GetDurationInfos().Value;
                if (!(entryLoanNeeded <= amount)) {
                    continue;
                }
                if (choosenEntry == null || entryLoanNeeded > choosenEntry.GetDurationInfos().Value) {
                    choosenEntry = _loanDurationEntries[i];
                }
            }
            
            // Skipping the already-selected reduction stops a selection from re-entering this
            // method endlessly through the input submit in OnDurationSelected.
            if (choosenEntry != null && _choosedDurationReduction != choosenEntry.GetDurationInfos().Key) {
                choosenEntry.OnEntrySelected(false);
                var panel = DurationScrollView.G_ScrollView.panel;
                // Springs the scroll panel so the chosen entry's position reaches the panel
                // origin, keeping the panel's own x.
                Vector3 pos = -panel.cachedTransform.InverseTransformPoint(choosenEntry.transform.position);
                pos.x = panel.cachedTransform.localPosition.x;
                SpringPanel.Begin(panel.cachedGameObject, pos, 6f);
            }
        }

        public void OnDurationSelected(ReduceLoanDurationEntry entry, bool updateInput) {
            DisableOtherDurations(entry);

            // Recorded before the submit below, so the SelectDurationByAmount it triggers sees
            // this entry as already chosen.
            _choosedDurationReduction = entry.GetDurationInfos().Key;

            if (updateInput) {
                // Submitting runs ForceMinValue and the whole parse, clamp and slider update for
                // the entry's amount.
                RepayAmountInput.Set(entry.GetDurationInfos().Value.ToString());
                RepayAmountInput.Submit();
            }
        }

        private static void DisableOtherDurations(ReduceLoanDurationEntry entry) {
            foreach (var loanDurationEntry in _loanDurationEntries) {
                if (loanDurationEntry != entry) {
                    loanDurationEntry.Disable();
                }
            }
        }

        public override void Close() {
            base.Close();
            _loanDurationEntries.Clear();
        }

        private void SetButtons() {
            AmountRepayButton.AddEvent(RepayDirectlyWithDollar);
        }

        private void RepayDirectlyWithDollar() {
            ForceMinValue();
            // Full repayment only when the amount exactly equals the owed amount, e.g. by picking
            // the last week entry or pushing the slider to its end.
            isFullRepay = _choosedAmountToRepay == _loan.toRepayAmount;
            
            // Subscribed before sending; LoanRepayed removes the handler at its end, on error and
            // on success.
            API.Finance.OnSendRepayExpressLoanFinished += LoanRepayed;
            SetRetryAction(RepayLoan);
            RepayLoan();
        }

        private void RepayLoan() {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            // A full repayment sends "all" with amount 0; a partial one sends "amount" with the
            // chosen value.
            API.Finance.SendRepayExpressLoan(_loan.bank.id.ToString(), _loan.id.ToString(),
                isFullRepay ? "all" : "amount", isFullRepay ? 0 : _choosedAmountToRepay, 0);
        }

        private void LoanRepayed(Repay repay) {
            if (repay.status == (int) APIErrorCode.STATUS_ERR) {
                FullScreenLoader.InfiniteLoader.StaticEndLoading();
                ErrorPopup.DisplayErrorFromServer(repay);
            } else {
                FullScreenLoader.InfiniteLoader.StaticEndLoading();
                AMPopupManager.CloseAllPopup(true);
                if (isFullRepay) {
                    RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.RepaidLoan, 
                        null, null, null,
                        LocalizationManager.GetTermTranslation("Popup/PopupBankDetail/ExpressLoan/Name"),
                        LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/RepaidLoan/Description").Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(_loan.amount, false, false)).Replace("#BANK", _loan.bank.name));
                } else {
                    RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.RepaidLoan, 
                        null, null, null,
                        LocalizationManager.GetTermTranslation("Popup/PopupBankDetail/ExpressLoan/Name"),
                        LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/PartialRepaidLoan/Description")
                            .Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(_loan.amount, false, false))
                            .Replace("#BANK", _loan.bank.name)
                            .Replace("#TOPAY", AMTools.FormatNumberWithSeparator(repay.loan.toRepayAmount, false, false)));
                }
            }
            
            API.Finance.OnSendRepayExpressLoanFinished -= LoanRepayed;
        }
    }
}
