// J17, J18, J42: the finance screens (financial summary, taxes payment) from the logged-in game.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class FinanceTests
    {
        readonly Xunit.Abstractions.ITestOutputHelper _out;
        public FinanceTests(Xunit.Abstractions.ITestOutputHelper output) { _out = output; }

        [Fact]
        public void J18_FinancialSummary_ShowsTheServersSummaryAndSendsTheTaxPaymentChoice()
        {
            using var game = NetworkTests.LoggedIn("finance");
            NetworkTests.OpenPopupAsItsButtonDoes(game, () => PopupOpener.OpenFinancialSummary(false, true));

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
    
        [Fact]
        public void J42_Shareholders_KeyVOpensTheInvestmentIntroFromTheServer()
        {
            using var game = NetworkTests.LoggedIn("finance");
            NetworkTests.OpenPopupAsItsButtonDoes(game, () => { });
            game.Key("V");              // GuidedTourManager's key for the shareholders screen
            game.Wait(3f);
            _out.WriteLine(string.Join("\n", game.Show().Split('\n').Where(l => l.Contains("Actionnaires"))));
            _out.WriteLine(string.Join("\n", game.Requests));
            _out.WriteLine(string.Join("\n", System.IO.File.ReadAllLines(UnityEngine.Debug.logFile).Where(l => (l.Contains("xception") || l.Contains("   at "))).Skip(0).Take(80)));
            Assert.Single(game.RequestsTo("/1/investment/intro"));
        }
    }
}
