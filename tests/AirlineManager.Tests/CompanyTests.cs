// J19 research, J20 services, J21 staff: from the home page through the Transition Popup's Administration category.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class CompanyTests
    {
        const string Administration = "AMPopupManager/Transition Popup/AdministrationCat/";

        // Logs in, then opens the Administration category as the home page's transition button does (TransitionPopupButton).
        static TestGame AtAdministration()
        {
            var game = TestGame.Start("company");
            game.LogIn("ada@example.com", "secret1");
            game.WaitFor("420,000 :dollars:");
            game.Send("AMPopupManagerLink", "OpenTransitionPopup", "Administration");
            game.WaitFor(Administration + "RechercheButton");
            return game;
        }

        [Fact]
        public void J19_ResearchCenter_ShowsTheResearchBudgetFromTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "RechercheButton");

            string screen = game.WaitFor("3,000 :rdollars:");
            const string home = "AMPopupManager/Research Center/ResearchCenterHomeCat/";
            Assert.Contains(home + "_exchangeRateLabel  label  \"1 :dollars: = 1.5:rdollars:\"", screen);
            Assert.Contains(home + "_dailyBudgetLabel  label  \"20,000 :dollars:\"", screen);
            Assert.Contains(home + "_dailyConversionLabel  label  \"30,000 :rdollars:\"", screen);   // budget x rate
            foreach (var path in new[] { "/1/research", "/1/research/tree", "/1/services/tree" })
                Assert.Single(game.RequestsTo(path));
        }

        [Fact]
        public void J19_NewDailyBudget_IsShownConvertedAndSentToTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "RechercheButton");
            game.WaitFor("3,000 :rdollars:");

            // The player drags the budget slider to half of the 100,000 maximum.
            const string home = "AMPopupManager/Research Center/ResearchCenterHomeCat/";
            game.Host.Find(home + "_budgetSlider")!.GetComponent<UISlider>().value = 0.5f;
            string screen = game.WaitFor(home + "_dailyBudgetLabel  label  \"50,000 :dollars:\"");
            Assert.Contains(home + "_dailyConversionLabel  label  \"75,000 :rdollars:\"", screen);

            game.Click(home + "_confirmBudgetButton");
            game.Host.Until(() => game.RequestsTo("/1/airline/researchbudget").Length > 0, 10f);
            Assert.Equal("50000", game.RequestsTo("/1/airline/researchbudget").Single().Form["amount"]);
        }

        [Fact]
        public void J19_Laboratory_ShowsTheServersLimitsAndRefusesMoreResearchDollarsThanTheAirlineHas()
        {
            using var game = AtAdministration();
            game.Click(Administration + "RechercheButton");
            game.WaitFor("3,000 :rdollars:");

            // The home category's laboratory button and the laboratory's convert button are wired in the prefab.
            game.Send("AMPopupManager/Research Center", "GoToLabCat");
            const string lab = "AMPopupManager/Research Center/ResearchCenterLaboratoryCat/";
            string screen = game.WaitFor(lab + "_maxConvert  label  \"10,000 :rdollars:\"");
            Assert.Contains(lab + "_minConvert  label  \"1,000 :rdollars:\"", screen);
            Assert.Single(game.RequestsTo("/1/research/mafia"));

            game.Host.Find(lab + "_slider")!.GetComponent<UISlider>().value = 1f;   // all 10,000 R$; the airline has 3,000
            game.WaitFor(lab + "_currentConvertRD  label  \"10,000 :rdollars:\"");
            game.Send("AMPopupManager/Research Center/ResearchCenterLaboratoryCat", "OpenTC");
            game.WaitFor("MissingResources/RDollars/Description");
            Assert.Empty(game.RequestsTo("/1/research/mafia").Where(r => r.Method == "POST"));
        }

        [Fact]
        public void J20_Services_ShowsTheTotalBonusesFromTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "ServicesButton");

            string screen = game.WaitFor("\"+12\"");
            Assert.Contains("AMPopupManager/Services/ServicesHomeCat/", screen);
            Assert.Contains("\"-3\"", screen);
            Assert.Single(game.RequestsTo("/1/services"));
            Assert.Single(game.RequestsTo("/1/services/tree"));
        }

        [Fact]
        public void J21_Staff_ShowsTheDashboardTotalsFromTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "PersonnelButton");

            string screen = game.WaitFor("_totalPositionsLabel  label  \"1,200\"");
            const string staff = "AMPopupManager/Staff General Informations/";
            Assert.Contains(staff + "_totalEmployeesLabel  label  \"950\"", screen);
            Assert.Contains(staff + "_totalAgencyLabel  label  \"250\"", screen);
            Assert.Contains(staff + "_totalRecruitsLabel  label  \"120\"", screen);
            Assert.Contains(staff + "_totalBeginersLabel  label  \"600\"", screen);
            Assert.Contains(staff + "_totalManagersLabel  label  \"30\"", screen);
            Assert.Single(game.RequestsTo("/1/staff/iata/dashboard"));
        }

        [Fact]
        public void J21_Hiring_SendsTheNumberChosenOnTheSliderAfterTheConfirmation()
        {
            using var game = AtAdministration();
            game.Click(Administration + "PersonnelButton");
            game.WaitFor("_totalPositionsLabel  label  \"1,200\"");
            game.Click("AMPopupManager/Staff General Informations/_hiringButton");
            game.WaitFor("AMPopupManager/Staff Hiring/_agencyWorkerNumberLabel  label  \"250\"");

            // The player drags the slider to a fifth of the 250 agency workers; the prefab wires its onChange to the popup.
            const string hiring = "AMPopupManager/Staff Hiring";
            game.Host.Find(hiring + "/_slider")!.GetComponent<UISlider>().value = 0.2f;
            game.Send(hiring, "OnSliderValueChanged");
            string screen = game.WaitFor(hiring + "/_hiredStaffNumberLabel  label  \"50\"");
            Assert.Contains(hiring + "/_hiringCostLabel  label  \"25,000 :dollars:\"", screen);   // 50 x the recruits' 500 training cost

            game.Click(hiring + "/_hiringButton");
            game.WaitFor(hiring + "/_confirmationPopup/ContentUILabel  label  \"Popup/StaffHiringPopup/ConfirmationPopup/Description\"");
            game.Click(hiring + "/_confirmationPopup/Action1Button");
            game.Host.Until(() => game.RequestsTo("/1/staff/iata/hire").Length > 0, 10f);
            Assert.Equal("50", game.RequestsTo("/1/staff/iata/hire").Single().Form["totalWorkersToHire"]);
        }
    }
}
