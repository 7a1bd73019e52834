// The banks, a loan taken and repaid, the financial summary and the tax payment choice, from the logged-in game;
// the shareholders' introduction during the tutorial.
using System.Linq;
using UnityEngine;
using Xunit;

namespace AirlineManager.Tests
{
    /// <summary>
    /// Most tests log in with the "finance" data, which the amounts below come from. The
    /// shareholders' test starts from "finance-tuto", whose tutorial is unfinished.
    /// </summary>
    public class FinanceTests
    {
        [Fact]
        public void J17_Banks_ListsEachBanksRateAndLoansAvailable()
        {
            using var game = TestGame.AtHome("finance");
            game.ClickMenu("Administration", "FinanceButton");
            game.WaitFor("FinancesCat/BanquesButton");
            game.Click(game.PathOf("BanquesButton"));

            // the prefab's two ready-made rows take the first two banks, a copy of the first row takes the third
            string screen = game.WaitFor("AMPopupManager/Bank/G_GameObject/0/InterestRateLabel  label  \"4%\"");
            Assert.Contains("AMPopupManager/Bank/G_Grid/0/InterestRateLabel  label  \"2.5%\"", screen);
            Assert.Contains("AMPopupManager/Bank/G_Grid/0/AvailableExpressLoanLabel  label  \"5,000,000 :dollars:\"", screen);
            Assert.Contains("AMPopupManager/Bank/G_Grid/0/AvailableMFLoanLabel  label  \"20,000,000 :dollars:\"", screen);
            Assert.Contains("AMPopupManager/Bank/G_Grid/1/InterestRateLabel  label  \"1.75%\"", screen);
            Assert.Contains("AMPopupManager/Bank/G_Grid/0/_stateSwitcher/Unlocked/gameObject  button", screen);   // its detail button
            Assert.DoesNotContain("AMPopupManager/Bank/G_GameObject/0/_stateSwitcher/", screen);                // the third bank, locked: none
            // All three banks come from one bank-list request.
            Assert.Single(game.RequestsTo("/1/finance/bank"));
        }

        // The finance menu's banks, then the first bank's row
        static void OpenRichBank(TestGame game)
        {
            game.ClickMenu("Administration", "FinanceButton");
            game.WaitFor("FinancesCat/BanquesButton");
            game.Click(game.PathOf("BanquesButton"));
            // The first row's rate is awaited so that its detail button exists before the click.
            game.WaitFor("AMPopupManager/Bank/G_Grid/0/InterestRateLabel  label  \"2.5%\"");
            game.Click("AMPopupManager/Bank/G_Grid/0/_stateSwitcher/Unlocked/gameObject");
            // The bank detail's header naming the bank is the sign that its page opened.
            game.WaitFor("MenuHeaderHandler/HeaderMainCategoryLabel  label  \"Rich Bank\"");
        }

        [Fact]
        public void J17_ExpressLoan_AskingMoreThanTheBankLendsIsCutToItsMaximumThenTaken()
        {
            using var game = TestGame.AtHome("finance");
            OpenRichBank(game);
            game.Click("AMPopupManager/Bank Detail/ExpressLoanButton");
            const string loan = "AMPopupManager/Bank Emprunt/ExpressLoanCat/";
            string screen = game.WaitFor(loan + "MaximumLoanLabel  label  \"5,000,000 :dollars:\"");
            Assert.Contains(loan + "MinimumLoanLabel  label  \"100,000 :dollars:\"", screen);
            // The duration label shows 4 with the weeks key; the estimate and the loan both send
            // that duration.
            Assert.Contains(loan + "SelectedDurationLabel  label  \"4 WeekDays/Weeks\"", screen);

            // 7 million asked of a bank that lends 5 at most: the estimate is asked for 5
            game.Type(loan + "NeededAmountInput", "7,000,000");
            game.Click(loan + "uiButton");
            const string detail = "AMPopupManager/Bank Make Loan Detail/";
            screen = game.WaitFor(detail + "AskedLoanAmountLabel  label  \"5,000,000 :dollars:\"");
            Assert.Contains(detail + "HebdoInterestRateLabel  label  \"3.1%\"", screen);          // the server's rate
            // 5,000,000 × 3.1 % = 155,000 in charges, so 5,155,000 in all.
            Assert.Contains(detail + "LoanTotalCostLabel  label  \"5,155,000 :dollars:\"", screen);  // the server's 3.1% charges for 4 weeks
            // 5,155,000 / 4 weeks = 1,288,750.
            Assert.Contains(detail + "HebdoPaymentsLabel  label  \"1,288,750 :dollars:\"", screen);
            var estimate = game.RequestsTo("/1/finance/bank/1/expressLoan/estimation").Single();
            // The estimate request already carries the capped 5,000,000, not the 7,000,000 typed.
            Assert.Equal("5000000", estimate.Form["amount"]);
            Assert.Equal("4", estimate.Form["duration"]);

            game.Click(detail + "uiButton");
            // The resources bar formats the new cash with spaces rather than commas. Its update
            // and the closed detail together show the loan was taken.
            screen = game.WaitFor("ResourcesUpdater/Dollars  label  \"17 500 000\"");
            Assert.DoesNotContain("Bank Make Loan Detail", screen);
            var taken = game.RequestsTo("/1/finance/bank/expressLoan").Single();
            Assert.Equal("POST", taken.Method);
            Assert.Equal("1", taken.Form["bankId"]);
            Assert.Equal("5000000", taken.Form["amount"]);
            Assert.Equal("4", taken.Form["duration"]);
        }

        [Fact]
        public void J17_LoanList_ALoanTooRecentCannotBeRepaidAnOlderOneIsPartlyRepaidWithItsReward()
        {
            using var game = TestGame.AtHome("finance");
            OpenRichBank(game);
            game.Click("AMPopupManager/Bank Detail/ExpressLoanListButton");
            // The list shows both loans of the first bank by their amounts left to repay, from a
            // single loan request.
            string screen = game.WaitFor("RepayAmountLabel  label  \"5,155,000 :dollars:\"");
            Assert.Contains("RepayAmountLabel  label  \"512,500 :dollars:\"", screen);
            Assert.Single(game.RequestsTo("/1/finance/bank/1/loan"));
            // Row finds the dump line of the loan with that repay amount, keeps its path (the text
            // before the double space), and swaps the label's name for the row's button. For
            // example, ".../RepayAmountLabel  label  \"512,500..." becomes ".../uiButton".
            string Row(string toRepay) => game.Show().Split('\n').First(l => l.Contains("RepayAmountLabel  label  \"" + toRepay))
                .Split("  ")[0].Replace("RepayAmountLabel", "uiButton");

            // the loan taken today: repaying opens only after a week
            game.Click(Row("5,155,000"));
            const string made = "AMPopupManager/Bank Made Loan Detail/";
            screen = game.WaitFor(made + "CantRepayLabel  label  \"Popup/PopupMadeLoanDetail/CantRepay\"");
            // A loan too recent to repay has no repay button in its detail, only the CantRepay
            // label.
            Assert.DoesNotContain(made + "uiButton", screen);
            game.Key("Escape");
            // The pause lets the detail close before the list's other row is clicked.
            game.Wait(1f);

            game.Click(Row("512,500"));
            screen = game.WaitFor(made + "ToRepayLabel  label  \"512,500 :dollars:\"");
            Assert.Contains(made + "AlreadyRepayedLabel  label  \"512,500 :dollars:\"", screen);
            game.Click(made + "uiButton");
            const string repay = "AMPopupManager/Bank Loan Repay/";
            screen = game.WaitFor(repay + "ToRepayLabel  label  \"512,500 :dollars:\"");
            // The two PriceLabel choices are 256,250, which is half of 512,500, and 512,500.
            Assert.Contains("/PriceLabel  label  \"256,250 :dollars:\"", screen);      // one week less
            Assert.Contains("/PriceLabel  label  \"512,500 :dollars:\"", screen);      // the whole rest

            // A typed amount of 200,000 is sent with paymentType "amount", rather than one of the
            // priced choices.
            game.Type(repay + "RepayAmountInput", "200,000");
            game.Click(repay + "uiButton");
            game.Wait(1f);
            var sent = game.RequestsTo("/1/finance/bank/expressLoan/repay").Single();
            Assert.Equal("POST", sent.Method);
            Assert.Equal("3", sent.Form["loanId"]);
            Assert.Equal("amount", sent.Form["paymentType"]);
            Assert.Equal("200000", sent.Form["amount"]);
            // The repay popup closes as soon as the request is sent.
            Assert.DoesNotContain("Bank Loan Repay", game.Show());
            screen = game.WaitFor("RewardPopupManager/smallRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/PartialRepaidLoan/Description\"");
            Assert.DoesNotContain("RepayAmountLabel", screen);                            // the loan list is closed
        }

        [Fact]
        public void J18_FinancialSummary_ShowsTheServersSummaryAndSendsTheTaxPaymentChoice()
        {
            using var game = TestGame.AtHome("finance");
            game.ClickArea("Administration");   // the home page's menu button
            // The pause lets the home page's menu open before FinanceButton is looked up.
            game.Wait(1f);
            game.Click(game.PathOf("FinanceButton"));
            game.WaitFor("FinancesCat/ResumeFinancierButton");
            game.Click(game.PathOf("ResumeFinancierButton"));

            string screen = game.WaitFor("48,250,000 :dollars:");                 // valorization
            Assert.Contains("Financial Summary/flightProfits  label  \"1,234,567 :dollars:\"", screen);
            Assert.Contains("Financial Summary/weeklyFees  label  \"138,500 :dollars:\"", screen);   // 1 500 + 45 000 + 30 000 + 62 000
            Assert.Single(game.RequestsTo("/1/finance/summary"));

            // paying the tax three times a week instead of once
            game.Click("AMPopupManager/Financial Summary/taxThrice");
            game.Wait(1f);
            var sent = game.RequestsTo("/1/finance/taxes/paymentType").Single();
            Assert.Equal("POST", sent.Method);
            // Choosing to pay three times a week sends weekPayment "1" at once, without a
            // confirmation.
            Assert.Equal("1", sent.Form["weekPayment"]);

            game.Click("AMPopupManager/Financial Summary/calculateDetails");        // the next tax, bracket by bracket
            screen = game.WaitFor("Financial Summary/taxDetails  label  \"70,000 :dollars:\"");
            Assert.Contains("/taxPercent  label  \"20 %\"", screen);
            // The tax details come from their own request, made only when calculateDetails is
            // clicked.
            Assert.Single(game.RequestsTo("/1/finance/taxes"));
        }
    

        // The home page's cash-flow button opens the left drawer's cash-flow page with the server's three days.
        [Fact]
        public void J18_CashFlow_ShowsYesterdayTodayAndTomorrowFromTheServer()
        {
            using var game = TestGame.AtHome("finance");
            game.Click(TestGame.HomePage + "CashFlowButton");

            const string page = "LeftOverlayPanelManager/CashFlow/";
            // The three days are the Yesterday, Today and Tomorrow children of the page. Each
            // label shows a signed amount from the server's cash-flow answer.
            string screen = game.WaitFor(page + "Today/SellBuyLabel  label  \"-24,500,000 :dollars:\"");
            Assert.Contains(page + "Today/TotalLabel  label  \"-23,660,000 :dollars:\"", screen);
            Assert.Contains(page + "Yesterday/TurnoverLabel  label  \"1,200,000 :dollars:\"", screen);
            Assert.Contains(page + "Yesterday/OtherLabel  label  \"-12,000 :dollars:\"", screen);
            Assert.Contains(page + "Tomorrow/LoanLabel  label  \"-256,250 :dollars:\"", screen);
            Assert.Contains(page + "Tomorrow/TotalLabel  label  \"613,750 :dollars:\"", screen);
            Assert.DoesNotContain("LeftOverlayPanelManager/WaitingList/", screen);   // the drawer shows this page only
            // This cash-flow path starts with /finance rather than /1.
            Assert.Single(game.RequestsTo("/finance/cashFlow/1"));
        }

        [Fact]
        public void J18_AccountBook_ShowsTheLastThreeDaysValuesThenTheDaysBefore()
        {
            using var game = TestGame.AtHome("finance");
            game.ClickMenu("Administration", "FinanceButton");
            game.WaitFor("FinancesCat/LivreComptableButton");
            game.Click(game.PathOf("LivreComptableButton"));

            const string book = "AMPopupManager/Account Book/";
            // Columns Day1 to Day3 run from two days ago to today. Rows are the middle prefab for
            // flights and "#1" for salaries, aligned with the left grid's names.
            string screen = game.WaitFor(book + "_middleGrid/_middleElementPrefab/Day3  label  \"250,000 :dollars:\"");   // flights, today
            Assert.Contains(book + "_leftGrid/_leftElementPrefab/label  label  \"Flights\"", screen);
            Assert.Contains(book + "_middleGrid/_middleElementPrefab/Day1  label  \"230,000 :dollars:\"", screen);        // two days ago
            Assert.Contains(book + "_middleGrid/_middleElementPrefab#1/Day3  label  \"-90,000 :dollars:\"", screen);     // salaries
            // Dates are shown month first: 12/08 for Day1 and 12/10 for Day3.
            Assert.Contains(book + "Dates/Date1/Date  label  \"12/08/2026\"", screen);
            Assert.Contains(book + "Dates/Date3/Date  label  \"12/10/2026\"", screen);
            Assert.Contains(book + "_balance/Day2  label  \"17,340,000 :dollars:\"", screen);   // today's cash (the home page's resources) less today's result
            Assert.Equal("daily", game.RequestsTo("/1/finance/accounting/history").Single().Query["period"]);

            // The previous button moves back three days, so Date1 goes from 12/08 to 12/05.
            game.Click(book + "_prevButtonObject");
            screen = game.WaitFor(book + "_middleGrid/_middleElementPrefab/Day1  label  \"200,000 :dollars:\"");   // five days ago
            Assert.Contains(book + "_middleGrid/_middleElementPrefab/Day3  label  \"220,000 :dollars:\"", screen);
            Assert.Contains(book + "Dates/Date1/Date  label  \"12/05/2026\"", screen);
            // The history is still fetched only once, so the earlier days come from the first
            // answer.
            Assert.Single(game.RequestsTo("/1/finance/accounting/history"));

            // the footer's weekly forecast (items: the five others than the daily history)
            game.Click("Footer/buttonsParent/button/list");
            game.Click("Footer/buttonsParent/button/list/items/3");
            screen = game.WaitFor(book + "_middleGrid/_middleElementPrefab/Day1  label  \"260,000 :dollars:\"");   // this week
            Assert.Contains(book + "_middleGrid/_middleElementPrefab/Day3  label  \"280,000 :dollars:\"", screen);   // in two weeks
            Assert.Contains(book + "Dates/Date2/Date  label  \"12/17/2026\"", screen);
            Assert.Contains("Footer/buttonsParent/button/label  label  \"Prefab/AccountBook_Button/ForecastWeekly\"", screen);
            // The weekly forecast uses the forecast endpoint with period "weekly" rather than the
            // history endpoint.
            Assert.Equal("weekly", game.RequestsTo("/1/finance/accounting/forecast").Single().Query["period"]);
        }

        // The treasury lists today's entries; its footer's period shows yesterday's instead
        [Fact]
        public void J18_Treasury_ListsTodaysEntriesThenYesterdaysChosenInItsFooter()
        {
            using var game = TestGame.AtHome("finance");
            game.ClickMenu("Administration", "FinanceButton");
            game.WaitFor("FinancesCat/TresorerieButton");
            game.Click(game.PathOf("TresorerieButton"));

            const string entry = "AMPopupManager/Finance Statement/G_GameObject/CashAccountEntryPrefab/";
            string screen = game.WaitFor(entry + "EntryDescriptionLabel  label  \"Salaries of the day\"");
            Assert.Contains(entry + "AmountLabel  label  \"-90,000 :dollars:\"", screen);
            // Today's statement is fetched from the today path. Picking yesterday in the footer
            // fetches the yesterday path once, and its entries replace today's.
            Assert.Single(game.RequestsTo("/1/finance/statements/today/true/1"));

            game.Click("Footer/buttonsParent/button/list");
            game.Click("Footer/buttonsParent/button/list/items/0");   // yesterday
            screen = game.WaitFor(entry + "EntryDescriptionLabel  label  \"Flights of the day\"");
            Assert.Contains(entry + "AmountLabel  label  \"240,000 :dollars:\"", screen);
            Assert.DoesNotContain("Salaries of the day", screen);
            Assert.Single(game.RequestsTo("/1/finance/statements/yesterday/true/1"));
        }

        [Fact]
        public void J42_Shareholders_TheirIntroductionDuringTheTutorialTellsTheServersScenario()
        {
            // Start does not log in, so the tutorial's start can be awaited after LogIn.
            using var game = TestGame.Start("finance-tuto");     // an airline whose tutorial is unfinished
            game.LogIn();
            // GameObject.Find only finds active objects, so this waits for the tutorial
            // introduction to be shown, within the 15f limit.
            Assert.True(game.Host.Until(() => GameObject.Find("Tuto Introduction") != null, 15f), "no tutorial:\n" + game.Show());
            game.Wait(1f);
            game.Key("V");    // GuidedTourManager's key for the shareholders' popup (its only opener)
            const string popup = "AMPopupManager/Actionnaires/";
            // Continue waits until some object named continueButton exists, then clicks the
            // popup's own button. A timeout fails with the screen dump.
            void Continue()
            {
                Assert.True(game.Host.Until(() => GameObject.Find("continueButton") != null, 5f), "no continue button:\n" + game.Show());
                game.Click(popup + "continueButton");
            }

            game.WaitFor(popup + "bulleWriterEffect  label  \"Your shareholders are here.\"");   // the secretary
            // The scenario's lines come from a single intro request.
            Assert.Single(game.RequestsTo("/1/investment/intro"));
            Continue();
            string screen = game.WaitFor(popup + "bulleWriterEffect  label  \"We put 10,000,000 $ in Sky Test Air.\"");   // a shareholder
            // The cheque label shows the shareholder's amount with spaces, and is empty on the
            // last line.
            Assert.Contains(popup + "chequeLabel  label  \"10 000 000\"", screen);
            Continue();
            screen = game.WaitFor(popup + "bulleWriterEffect  label  \"Make it grow!\"");
            Assert.Contains(popup + "chequeLabel  label  \"\"", screen);
            Continue();   // the scenario's end: the tutorial goes on with its next step (the starting money)
            // After the last line the tutorial requests step 2. Exactly one such request must
            // appear within the 5f limit.
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/welcome/step2").Length == 1, 5f), "the tutorial did not go on");
        }

        [Fact]
        public void J17_ExpressLoan_AnEmptyAmountAsksForTheBanksMinimum()
        {
            using var game = TestGame.AtHome("finance");
            OpenRichBank(game);
            game.Click("AMPopupManager/Bank Detail/ExpressLoanButton");
            const string loan = "AMPopupManager/Bank Emprunt/ExpressLoanCat/";
            // The amount input starts at 5,000,000, the slider's start.
            game.WaitFor(loan + "NeededAmountInput  input  \"5,000,000\"");   // the amount slider's start, announced

            game.Type(loan + "NeededAmountInput", "");
            game.Click(loan + "uiButton");
            // An emptied input asks the estimate for the bank's 100,000 minimum, both on screen
            // and in the sent amount.
            game.WaitFor("AMPopupManager/Bank Make Loan Detail/AskedLoanAmountLabel  label  \"100,000 :dollars:\"");
            Assert.Equal("100000", game.RequestsTo("/1/finance/bank/1/expressLoan/estimation").Single().Form["amount"]);
        }
    }
}
