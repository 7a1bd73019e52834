/*
 * A MonoBehaviour row that shows one bank in a list. SetBank stores the bank and its market score,
 * fills the logo, rate and loan labels from that data, then switches the visual state by lock
 * status. OpenBankDetail and GoToRD pass the stored data to popups through a Hashtable. SetBank
 * must run first, because every other method reads _bank.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using DG;
using APIJSON.FINANCES;
using Helper;
using I2.Loc;

namespace Bank.BankList
{
    public class BankEntry : MonoBehaviour
    {
        #region Internal
        APIJSON.FINANCES.Bank _bank;
        AirlineScoresInStockMarket _scoreInMarket;
        #endregion

        #region Exposed to Inspector
        [Header("Data")]
        [SerializeField]
        BankResearchCodeData _bankResearchData;
        [Header("Logo")]
        public UITexture BankLogoTexture;
        [Header("Interest Rate")]
        public UILabel InterestRateLabel;
        [Header("Loans")]
        public UILabel AvailableExpressLoanLabel;
        public UILabel AvailableMFLoanLabel;
        [Header("Locked")]
        [SerializeField]
        UIStateSwitcher _stateSwitcher;

        #endregion

        #region Properties
        /// <summary>
        /// Reads the stored bank, so it holds only after SetBank has run.
        /// </summary>
        bool IsLocked { get { return !_bank.isUnlocked; } }

        #endregion

        #region Public Functions
        public void SetBank(APIJSON.FINANCES.Bank bank, AirlineScoresInStockMarket marketScore)
        {
            _bank = bank;
            _scoreInMarket = marketScore;

            SetLogoTexture();
            SetInterestRate();
            SetLoans();

            // A locked bank shows State03 and an unlocked one shows State01.
            _stateSwitcher.SetState(IsLocked ? UIStateSwitcher.State.State03 : UIStateSwitcher.State.State01);
        }

        public void OpenBankDetail()
        {
            // The popup reads the stored bank under the "bank" key and the market score under the
            // "score" key.
            object[] param = { new Hashtable() };
            ((Hashtable)param[0]).Add("bank", _bank);
            ((Hashtable)param[0]).Add("score", _scoreInMarket);
            PopupOpener.HashOpenBankDetail((Hashtable)param[0]);
        }

        void SetLogoTexture()
        {
            WebTextureHelper.Instantiate(_bank.logoPath, BankLogoTexture)
                .Load();
        }
        void SetInterestRate()
        {
            // The number uses the culture of the user's language preference, and "0.##" keeps at
            // most two decimals, so 3.456 shows as "3.46" and 4 as "4". French text gets a space
            // before the percent sign, as in "3,46 %", and other languages get none.
            if (LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French))
                InterestRateLabel.text = _bank.currentRate.ToString("0.##", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference())) +" %";
            else
                InterestRateLabel.text = _bank.currentRate.ToString("0.##", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()))+"%";
        }
        void SetLoans()
        {
            // Both loan ceilings come from the bank data and are formatted with the ":dollars:"
            // currency tag.
            AvailableExpressLoanLabel.text = AMTools.AddCurrencyAndFormat(_bank.expressLoanMaxAmountAvailable, ":dollars:", false, false);
            AvailableMFLoanLabel.text = AMTools.AddCurrencyAndFormat(_bank.maxStockMarketLoan, ":dollars:", false, false);
        }

        public int GetBankID()
        {
            return _bank.id;
        }

        public AirlineScoresInStockMarket GetMarketScore()
        {
            return _scoreInMarket;
        }


        public void GoToRD()
        {
            object[] param = { new Hashtable() };
            ((Hashtable)param[0]).Add("researchCode", _bankResearchData.GetResearchCode(_bank.id));
            PopupOpener.HashOpenResearchCenter((Hashtable)param[0]);
        }

        #endregion
    }
}
