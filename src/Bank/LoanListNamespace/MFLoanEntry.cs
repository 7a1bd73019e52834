/*
 * Fills one loan row. SetLoan stores a loan and the server's current time, then each private
 * setter writes one label or the sprite from those two fields. Reached profit and the comparison
 * sprite appear only once the server time is past the loan's remainingTime date. Before that, the
 * reached label shows a dash and the sprite is hidden.
 */
using System;
using APIJSON.FINANCES;
using I2.Loc;
using UnityEngine;

namespace Bank.LoanListNamespace {
    public class MFLoanEntry : MonoBehaviour {
        private StockMarketLoan _loan;
        private DateTime _serverDateTime;
        
        public UILabel StartDateLabel;
        public UILabel LoanAmountLabel;
        public UILabel EstimatedSPLabel;
        public UILabel ReachedSPLabel;
        public UILabel EndDateLabel;
        public UISprite EstimationQualitySprite;

        /// <summary>
        /// Both fields must be stored before the setters run, because every setter reads _loan and
        /// the reached-profit setters also read _serverDateTime.
        /// </summary>
        public void SetLoan(StockMarketLoan loan, DateTime serverDateTime) {
            _loan = loan;
            _serverDateTime = serverDateTime;
            
            SetCreationDate();
            SetLoanAmount();
            SetEstimatedSPLabel();
            SetReachedSPLabel();
            SetEndDate();
            SetEstimationQualitySprite();
        }

        private void SetCreationDate() {
            // The format puts day/month/year on one line and the 24-hour time on the next.
            StartDateLabel.text = _loan.createdAt.GetDateTime().ToString("dd/MM/yyyy" + Environment.NewLine + "HH:mm");
        }

        private void SetLoanAmount() {
            LoanAmountLabel.text = AMTools.AddCurrencyAndFormat(_loan.amount);
        }

        private void SetEstimatedSPLabel() {
            EstimatedSPLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupBankLoanList/MF/EstimatedSP") + "\n" + AMTools.AddCurrencyAndFormat(_loan.estimatedStructuralProfit);
        }

        private void SetReachedSPLabel() {
            ReachedSPLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupBankLoanList/MF/ReachedSP") + "\n" + (HasReachedSPCalculationLimit() ? AMTools.AddCurrencyAndFormat(_loan.reachedStructuralProfit) : "-");
        }

        private void SetEndDate() {
            EndDateLabel.text = _loan.endDate.GetDateTime().ToString("dd/MM/yyyy" + Environment.NewLine + "HH:mm");
        }

        private void SetEstimationQualitySprite() {
            if (HasReachedSPCalculationLimit()) {
                EstimationQualitySprite.alpha = 1;
                // Example: a reached profit of 120 against an estimated 100 picks Smiley3, 80
                // picks Smiley1, and exactly 100 falls through to Smiley2.
                if (_loan.reachedStructuralProfit > _loan.estimatedStructuralProfit) {
                    AMTools.ApplySprite(EstimationQualitySprite, "Picto_Smiley3");
                }
                else if (_loan.reachedStructuralProfit < _loan.estimatedStructuralProfit) {
                    AMTools.ApplySprite(EstimationQualitySprite, "Picto_Smiley1");
                }
                else {
                    AMTools.ApplySprite(EstimationQualitySprite, "Picto_Smiley2");
                }
            }
            else {
                EstimationQualitySprite.alpha = 0;
            }
        }

        /// <summary>
        /// The comparison is strict, so when the server time equals the remainingTime date the
        /// limit counts as not yet reached.
        /// </summary>
        private bool HasReachedSPCalculationLimit() {
            return _serverDateTime > _loan.remainingTime.GetDateTime();
        }

        /// <summary>
        /// _loan is null until SetLoan has run, so call this only afterwards.
        /// </summary>
        public DateTime GetLoanCreationDate() {
            return _loan.createdAt.GetDateTime();
        }
    }
}
