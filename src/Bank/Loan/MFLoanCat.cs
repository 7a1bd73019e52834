/*
 * Drives the market-finance loan form. It fixes the amount range to a floor of 1 and the bank's
 * stock-market ceiling, places the slider at a rounded half of that ceiling, shows the airline's
 * stock-market grade on a gauge, and lets the player edit an estimated structural profit.
 * SetStockMarketScore reads the score that Display stores, so Display has to have run before
 * SetData. The shared setup from the base class is delayed by one frame through a coroutine.
 * Pressing estimate sends the amount, duration, chosen profit and its percent variation to the
 * server, and a successful reply hands the server's figures to the loan-detail popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using APIJSON.FINANCES;
// using Database;
using Helper;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;
using LocalizationManager = I2.Loc.LocalizationManager;

namespace Bank.Loan
{
	/// <summary>
	/// Cat for a Market Finance Loan
	/// </summary>
	public class MFLoanCat : LoanCat
	{
		/// <summary>
		/// Lower bound of the amount range, copied into _minLoanAmount in SetData.
		/// </summary>
		private const int MIN_MF_LOAN = 1;

		[Header("Stock Market Score")]
		public UIGauge StockMarketScoreGauge;
		public Transform StockMarketScoreIndicatorTransform;

		[Header("Structural Profit")]
		public UILabel CurrentSPLabel;
		[FormerlySerializedAs("EstimatedSPLabel")]
		public UIInput EstimatedSPInput;

		// Private
		private AirlineScoresInStockMarket _stockMarketScore;
		/// <summary>
		/// Profit value sent with the estimate. It starts as AirlineInfo.StructuralProfit and then
		/// follows the input field, becoming 1 when the text does not parse.
		/// </summary>
		private long _choosedSPAmount;

		public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
		{
			// If the entry is missing or of another type, the as-cast yields null and
			// SetStockMarketScore throws when it reads the score.
			_stockMarketScore = catParams["stockMarketScore"] as AirlineScoresInStockMarket;

			return base.Display(parent, catParams);
		}

		protected override void SetData()
		{
			// Hard coded bounds
			_minLoanAmount = MIN_MF_LOAN;
			// Both bounds must be set before SetStartingValues and base.SetData, which read them.
			_maxLoanAmount = _bank.maxStockMarketLoan;

			// base.SetData wires the slider and input change handlers only after the next frame,
			// so these starting values are already in place when those handlers are added.
			SetStartingValues();

			// We have to wait that the UI is populated before setting data (The needed/choosed amounts have to be processed before)
			StartCoroutine(UpdateData());

			// These two run at once, before the delayed base setup.
			SetStockMarketScore();
			SetStructuralProfit();
		}

		private IEnumerator UpdateData()
		{
			// We set the data after the current frame, to change the needed/choosed amount Ui
			yield return null;
			base.SetData();
		}

		/// <summary>
		/// Sets the slider and UI to the right values
		/// </summary>
		private void SetStartingValues()
		{
			// Example: a ceiling of 7,500,000 gives 3,750,000, which is floored to whole millions
			// as 3,000,000. A ceiling of 1,500,000 gives 750,000, which is kept because it is not
			// above one million.
			var averageAmount = _maxLoanAmount / 2f;

			if (averageAmount > 1000000)
				averageAmount = Mathf.Floor(averageAmount / 1000000) * 1000000;

			// The cast drops any fraction, so a ceiling of 5 gives 2.5 and then 2.
			var choosedValue = (int) averageAmount;

			// Process amounts
			_choosedLoanAmount = choosedValue;

			// Maps the start amount onto the slider's 0–1 range: with bounds 1 and 7,500,000, a
			// start of 3,000,000 gives about 0.4.
			NeededAmountSlider.Set((averageAmount - _minLoanAmount) / (_maxLoanAmount - _minLoanAmount), false);
			NeededAmountInput.Set(choosedValue.FormatNumberWithSeparator(), false);
		}

		protected override void EstimateLoan()
		{
			// One subscription is added per press and removed in OnMarketLoanEstimated.
			AM.API.Finance.OnSendMarketLoanEstimationFinished += OnMarketLoanEstimated;

			float tsVariationPercent = 0;

			// The value is the percent change from the current profit to the chosen one. A current
			// profit of 200,000 and a chosen one of 250,000 give 250,000 / 200,000 * 100 - 100 =
			// 25. With a current profit of zero it stays 0, which avoids a division by zero.
			if (AirlineInfo.StructuralProfit != 0)
			{
				tsVariationPercent = ((float)_choosedSPAmount / AirlineInfo.StructuralProfit * 100) - 100;
			}

			// Action for retry
			SetRetryAction(() => RequestLoanEstimation(tsVariationPercent));

			RequestLoanEstimation(tsVariationPercent);
		}

		private void RequestLoanEstimation(float tsVariationPercent)
		{
			FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
			AM.API.Finance.SendMarketLoanEstimation(_bank.id.ToString(), _choosedLoanAmount, _weekDuration, tsVariationPercent, _choosedSPAmount);
		}

		private void OnMarketLoanEstimated(StockMarketLoanRequest stockmarketLoan)
		{
			// The handler unsubscribes first, so it runs once per request.
			AM.API.Finance.OnSendMarketLoanEstimationFinished -= OnMarketLoanEstimated;
			FullScreenLoader.InfiniteLoader.StaticEndLoading();

			// A status of 0 marks a failed response. The loader was already closed above.
			if (stockmarketLoan.status == 0)
			{
				ErrorPopup.DisplayErrorFromServer(stockmarketLoan);

				return;
			}

			// Else we can move on

			var hash = new Hashtable();

			hash.Add("bank", _bank);
			// Apart from the bank, duration and chosen profit, every figure comes from the server
			// reply. The casts match the exact types MakeLoanDetailMenu unboxes: long, float and
			// int.
			hash.Add("choosedAmount", (long)stockmarketLoan.data.requestedAmount);
			hash.Add("interestRate", (float)stockmarketLoan.data.rate.total);
			hash.Add("durationWeek", _weekDuration);
			hash.Add("loanCharges", (long)stockmarketLoan.data.financialCharges);
			hash.Add("totalCost", (long)stockmarketLoan.data.loanTotalCost);
			hash.Add("weeklyPayments", (long)stockmarketLoan.data.weeklyAmount);
			// "market" makes MakeLoanDetailMenu read choosedSPAmount and show the structural-funds
			// block.
			hash.Add("loanType", "market");
			hash.Add("choosedSPAmount", _choosedSPAmount);

			PopupOpener.HashOpenBankMakeLoanDetail(hash);
		}

		private void SetStockMarketScore()
		{
			StockMarketScoreGauge.SetGaugeFill(_stockMarketScore.scorePercent, null, false);
			StockMarketScoreIndicatorTransform.localPosition = GetStockMarketScoreIndicatorPosition(_stockMarketScore.score);
		}

		/// <summary>
		/// Maps each grade to the indicator's local x-position, searched in order.
		/// </summary>
		private readonly KeyValuePair<string, Vector3>[] _scorePositionPairs = {
			new KeyValuePair<string, Vector3>("C",   new Vector3(-469f,   0f, 0f)),
			new KeyValuePair<string, Vector3>("CC",  new Vector3(-394f,   0f, 0f)),
			new KeyValuePair<string, Vector3>("CCC", new Vector3(-289f,   0f, 0f)),
			new KeyValuePair<string, Vector3>("B",   new Vector3(-167f,   0f, 0f)),
			new KeyValuePair<string, Vector3>("BB",  new Vector3(-82f,    0f, 0f)),
			new KeyValuePair<string, Vector3>("BBB", new Vector3(13f,     0f, 0f)),
			new KeyValuePair<string, Vector3>("A",   new Vector3(135f,    0f, 0f)),
			new KeyValuePair<string, Vector3>("AA",  new Vector3(246f,    0f, 0f)),
			new KeyValuePair<string, Vector3>("AAA", new Vector3(360f,    0f, 0f)),
		};

		private Vector3 GetStockMarketScoreIndicatorPosition(string score)
		{
			foreach (var scorePositionPair in _scorePositionPairs)
			{
				if (scorePositionPair.Key == score)
					return scorePositionPair.Value;
			}

			// A grade that matches no entry leaves the indicator at the origin.
			return Vector3.zero;
		}

		private void SetStructuralProfit()
		{
			// The #SP_AMOUNT# placeholder in the localized text is replaced by the formatted
			// current profit.
			CurrentSPLabel.text = "Popup/PopupBankEmprunt/CurrentSP".locRaw().Replace("#SP_AMOUNT#", AirlineInfo.StructuralProfit.AddCurrencyAndFormat());
			EstimatedSPInput.value = AirlineInfo.StructuralProfit.FormatNumberWithSeparator();
			_choosedSPAmount = AirlineInfo.StructuralProfit;

			// The handlers are added after the field is prefilled.
			EventDelegate.Add(EstimatedSPInput.onChange, OnEstimatedSPChanged);
			EventDelegate.Add(EstimatedSPInput.onSubmit, OnEstimatedSPSubmitted);
		}

		private void OnEstimatedSPSubmitted()
		{
			// Re-inject the value so that the padding is correct
			EstimatedSPInput.value = _choosedSPAmount.FormatNumberWithSeparator();
		}

		private void OnEstimatedSPChanged()
		{
			// Parsing accepts thousands separators in the user's culture but no sign, so empty
			// text, text that is not a number, or a negative entry all set 1.
			_choosedSPAmount = long.TryParse(EstimatedSPInput.value, NumberStyles.AllowThousands, CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()), out var amount) ?  amount : 1;
		}


	}
}
