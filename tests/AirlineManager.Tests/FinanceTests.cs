// J17, J18: the banks, the financial summary and the tax payment choice, from the logged-in game.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class FinanceTests
    {
        [Fact]
        public void J17_Banks_ListsEachBanksRateAndLoansAvailable()
        {
            using var game = NetworkTests.LoggedIn("finance");
            game.Send("AMPopupManagerLink", "OpenTransitionPopup", "Administration");
            game.Wait(1f);
            game.Click(game.PathOf("FinanceButton"));
            game.WaitFor("FinancesCat/BanquesButton");
            game.Click(game.PathOf("BanquesButton"));

            // the prefab's two ready-made rows take the first two banks, a copy of the first row takes the third
            string screen = game.WaitFor("AMPopupManager/Bank/G_GameObject/0/InterestRateLabel  label  \"4%\"");
            Assert.Contains("AMPopupManager/Bank/G_Grid/0/InterestRateLabel  label  \"2.5%\"", screen);
            Assert.Contains("AMPopupManager/Bank/G_Grid/0/AvailableExpressLoanLabel  label  \"5,000,000 :dollars:\"", screen);
            Assert.Contains("AMPopupManager/Bank/G_Grid/0/AvailableMFLoanLabel  label  \"20,000,000 :dollars:\"", screen);
            Assert.Contains("AMPopupManager/Bank/G_Grid/1/InterestRateLabel  label  \"1.75%\"", screen);
            Assert.Single(game.RequestsTo("/1/finance/bank"));
        }

        [Fact]
        public void J18_FinancialSummary_ShowsTheServersSummaryAndSendsTheTaxPaymentChoice()
        {
            using var game = NetworkTests.LoggedIn("finance");
            game.Send("AMPopupManagerLink", "OpenTransitionPopup", "Administration");   // the home page's menu button
            game.Wait(1f);
            game.Click(game.PathOf("FinanceButton"));
            game.WaitFor("FinancesCat/ResumeFinancierButton");
            game.Click(game.PathOf("ResumeFinancierButton"));

            string screen = game.WaitFor("48,250,000 :dollars:");                 // valorization
            Assert.Contains("Financial Summary/flightProfits  label  \"1,234,567 :dollars:\"", screen);
            Assert.Contains("Financial Summary/weeklyFees  label  \"138,500 :dollars:\"", screen);   // 1 500 + 45 000 + 30 000 + 62 000
            Assert.Single(game.RequestsTo("/1/finance/summary"));

            // paying the tax three times a week instead of once
            game.Send("AMPopupManager/Financial Summary", "CheckTaxPayment", "true");
            game.Wait(1f);
            var sent = game.RequestsTo("/1/finance/taxes/paymentType").Single();
            Assert.Equal("POST", sent.Method);
            Assert.Equal("1", sent.Form["weekPayment"]);
        }
    }
}
