// Research, services, staff: from the home page through the Transition Popup's Administration category.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    /// <summary>
    /// Every test builds its own TestGame and disposes it with using. Tests drive the UI by
    /// hierarchy paths, then assert on two things: the text dump that WaitFor or Show returns, and
    /// the requests the game sent to the test server.
    /// </summary>
    public class CompanyTests
    {
        /// <summary>
        /// Prefix of the Administration category's buttons in the popup hierarchy. The trailing
        /// slash matters, because callers append a bare child name such as "RechercheButton" to
        /// form a full path.
        /// </summary>
        const string Administration = "AMPopupManager/Transition Popup/AdministrationCat/";

        // Logs in, then opens the Administration category as the home page's transition button does (TransitionPopupButton).
        static TestGame AtAdministration()
        {
            // The "company" data folder supplies every server answer the assertions below expect,
            // such as the 3,000 R$ balance and the 20,000 budget.
            var game = TestGame.AtHome("company");
            game.ClickArea("Administration");
            // Waiting for the research button means the category is built before any caller clicks
            // one of its buttons straight away.
            game.WaitFor(Administration + "RechercheButton");
            return game;
        }

        // The one POST the game sent to the path, waited for; the screen and the requests otherwise.
        static GameServer.Request Posted(TestGame game, string path)
        {
            // Until polls the condition up to the 10f limit. On a timeout the test fails with the
            // whole screen dump and every recorded request, so a missing POST can be told apart
            // from a POST sent to another path.
            if (!game.Host.Until(() => game.RequestsTo(path).Any(r => r.Method == "POST"), 10f))
                Assert.Fail($"no POST {path}:\n{game.Show()}\nrequests:\n{string.Join("\n", game.Requests)}");
            // Single throws when more than one POST reached the path, so a doubled submit fails
            // the test as well.
            return game.RequestsTo(path).Single(r => r.Method == "POST");
        }

        [Fact]
        public void J19_ResearchCenter_ShowsTheResearchBudgetFromTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "RechercheButton");

            // WaitFor returns the screen dump once the text appears. The airline's 3,000 R$
            // balance is the first sign that the Research Center has its server data.
            string screen = game.WaitFor("3,000 :rdollars:");
            const string home = "AMPopupManager/Research Center/ResearchCenterHomeCat/";
            Assert.Contains(home + "_exchangeRateLabel  label  \"1 :dollars: = 1.5:rdollars:\"", screen);
            Assert.Contains(home + "_dailyBudgetLabel  label  \"20,000 :dollars:\"", screen);
            Assert.Contains(home + "_dailyConversionLabel  label  \"30,000 :rdollars:\"", screen);   // budget x rate
            // Each of the three endpoints must be fetched exactly once when the center opens; a
            // repeated fetch makes Assert.Single fail.
            foreach (var path in new[] { "/1/research", "/1/research/tree", "/1/services/tree" })
                Assert.Single(game.RequestsTo(path));
        }

        [Fact]
        public void J19_ResearchList_RefusesAResearchTooDearAndBuysTheNextStepOfAnother()
        {
            using var game = AtAdministration();
            game.Click(Administration + "RechercheButton");
            game.WaitFor("3,000 :rdollars:");
            const string center = "AMPopupManager/Research Center/";
            game.Click(center + "ServicesMenu/GameObject");   // the left menu's services tree, level 1 open, 2 to 5 locked
            const string list = center + "ResearchCenterListCat/";
            // The comfort title in the first row of Level1 is awaited as the sign that the list
            // finished building before its labels are checked.
            string screen = game.WaitFor(list + "Level1/Research1/_title  label  \"Comfort\"");
            // Comfort shows step 1 of 2, so its next purchasable step is the second; Research2,
            // the chef, has none of its single step yet.
            Assert.Contains(list + "Level1/Research1/_stepLabel  label  \"1/2\"", screen);
            Assert.Contains(list + "Level1/Research2/_stepLabel  label  \"0/1\"", screen);
            Assert.Contains(list + "Level2/_lockedProgressBar/gaugeLabel  label  \"1/8\"", screen);

            // The chef (5,000 R$) is more than the airline's 3,000 R$.
            const string details = center + "ResearchCenterResearchDetailsCat/";
            game.Click(list + "Level1/Research2/_accessButton");
            // The details category names its steps Step1, Step2 and so on. The chef's only step is
            // Step1, labelled "1/1 - Chef".
            game.WaitFor(details + "Step1/_nameLabel  label  \"1/1 - Chef\"");
            game.Click(details + "Step1/_upgradeButton");
            // At 5,000 R$ against 3,000, the upgrade opens the missing-resources popup for R$
            // rather than the purchase confirmation.
            game.WaitFor("MissingResources/RDollars/Description");

            // The leather seats (2,500 R$), the next step of the comfort research, unlock the services' gourmet meal (+9).
            game.Click(list + "Level1/Research1/_accessButton");
            // The same details category now shows the comfort research, so its second step is
            // Step2 and its bonus row shows the +9.
            screen = game.WaitFor(details + "Step2/_nameLabel  label  \"2/2 - Leather seats\"");
            Assert.Contains(details + "Step2/Bonus1/_valueLabel  label  \"+9\"", screen);
            game.Click(details + "Step2/_upgradeButton");
            // At 2,500 R$ against 3,000 the purchase goes on to a confirm popup. Its label holds
            // the localisation key path itself.
            game.WaitFor(details + "Step2/_confirmPopup/ContentUILabel  label  \"Popup/ResearchCenterPopup/Details/ResearchPurshaseConfirmText\"");
            game.Click(details + "Step2/_confirmPopup/Action1Button");
            // Action1Button confirms, and the buy endpoint's single POST must carry this itemId.
            Assert.Equal("21", Posted(game, "/1/research/buy").Form["itemId"]);
        }

        // A research step (not a service's) with an effect that the tree's effect list does not name: its other effects still show.
        [Fact]
        public void J19_ResearchStep_WithAnEffectMissingFromTheEffectList_ShowsItsOtherEffects()
        {
            // The research tree is rewritten from the copied data. The entry with researchCode 221
            // changes from a service with one comfort effect into a research with a speed effect
            // followed by the comfort effect. Replace needs the exact JSON text, spacing included;
            // otherwise the file stays as it was.
            string tree = System.IO.File.ReadAllText(System.IO.Path.Combine(TestGame.DataFolder("company"), "1/research/tree.json"))
                .Replace("\"researchType\":\"service\",\"researchCode\":221,\"effects\":[{\"slug\":\"comfort\",\"value\":9}]",
                    "\"researchType\":\"research\",\"researchCode\":221,\"effects\":[{\"slug\":\"speed\",\"value\":3},{\"slug\":\"comfort\",\"value\":9}]");
            // DataWith returns a data folder path holding the modified tree. The finally block
            // deletes that folder recursively, even when an assertion fails.
            string data = AccountTests.DataWith("company", ("1/research/tree.json", tree));
            try
            {
                // AtAdministration is fixed to the "company" data, so its steps are repeated here
                // against the modified folder.
                using var game = TestGame.AtHome(data);
                game.ClickArea("Administration");
                game.WaitFor(Administration + "RechercheButton");
                game.Click(Administration + "RechercheButton");
                game.WaitFor("3,000 :rdollars:");
                const string center = "AMPopupManager/Research Center/";
                game.Click(center + "ServicesMenu/GameObject");
                // Research2 is the chef, the step whose effects were rewritten.
                game.Click(center + "ResearchCenterListCat/Level1/Research2/_accessButton");
                const string step = center + "ResearchCenterResearchDetailsCat/Step1/";
                string screen = game.WaitFor(step + "_nameLabel  label  \"1/1 - Chef\"");
                // The comfort effect moves to the second bonus row because it comes second in the
                // rewritten effects. Its name and +9 value still show.
                Assert.Contains(step + "Bonus2/_valueLabel  label  \"+9\"", game.WaitFor(step + "Bonus2/_nameLabel  label  \"Comfort\""));
                // The first effect, speed, gets no Bonus1 row at all. This is checked on the
                // screen captured when the step's name appeared.
                Assert.DoesNotContain(step + "Bonus1/", screen);
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void J19_NewDailyBudget_IsShownConvertedAndSentToTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "RechercheButton");
            game.WaitFor("3,000 :rdollars:");

            // The budget unchanged (20,000), its confirm is off; the player drags the slider by 10 % of the 100,000 maximum and presses + (20,000).
            const string home = "AMPopupManager/Research Center/ResearchCenterHomeCat/";
            // Clicking the confirm while it is off must send nothing. If it sent the unchanged
            // budget, the Single at the end would see two requests.
            game.Click(home + "_confirmBudgetButtonToggler/_collider");
            game.Drag(home + "_budgetSlider", 10, 0);
            game.Click(home + "_plusBudgetButton/_buttonToggler/_collider");
            // 20,000 + 10,000 from the slider + 20,000 from the plus button = 50,000.
            string screen = game.WaitFor(home + "_dailyBudgetLabel  label  \"50,000 :dollars:\"");
            // 50,000 × the 1.5 rate = 75,000 R$.
            Assert.Contains(home + "_dailyConversionLabel  label  \"75,000 :rdollars:\"", screen);

            game.Click(home + "_confirmBudgetButtonToggler/_collider");
            // The wait does not fail by itself. The Single below fails when no request, or more
            // than one, was sent.
            game.Host.Until(() => game.RequestsTo("/1/airline/researchbudget").Length > 0, 10f);
            // The amount is sent as a plain integer, without the thousands separators of the
            // label.
            Assert.Equal("50000", game.RequestsTo("/1/airline/researchbudget").Single().Form["amount"]);
        }

        [Fact]
        public void J19_Laboratory_RefusesMoreResearchDollarsThanTheAirlineHasAndSendsTheConversion()
        {
            using var game = AtAdministration();
            game.Click(Administration + "RechercheButton");
            game.WaitFor("3,000 :rdollars:");

            game.Click("AMPopupManager/Research Center/ResearchCenterHomeCat/_accessLaboratoryButton");
            const string lab = "AMPopupManager/Research Center/ResearchCenterLaboratoryCat/";
            // The slider's range runs from 1,000 to 10,000 R$. Opening the laboratory fetches its
            // data from the mafia endpoint once.
            string screen = game.WaitFor(lab + "_maxConvert  label  \"10,000 :rdollars:\"");
            Assert.Contains(lab + "_minConvert  label  \"1,000 :rdollars:\"", screen);
            Assert.Single(game.RequestsTo("/1/research/mafia"));

            game.Drag(lab + "_slider", 100, 0);   // all 10,000 R$; the airline has 3,000
            game.WaitFor(lab + "_currentConvertRD  label  \"10,000 :rdollars:\"");
            game.Click(lab + "ConvertButton");
            // The conversion is refused on the client: the missing-resources popup shows and no
            // POST may follow.
            game.WaitFor("MissingResources/RDollars/Description");
            Assert.DoesNotContain(game.RequestsTo("/1/research/mafia"), r => r.Method == "POST");

            // 2,800 R$ rounds to the 500 R$ step: 3,000, all the airline has; converted without travel cards.
            game.Drag(lab + "_slider", -80, 0);
            game.WaitFor(lab + "_currentConvertRD  label  \"3,000 :rdollars:\"");
            game.Click(lab + "ConvertButton");
            // At 3,000 R$ the conversion popup offers a travel-card option costing 1 :tc:.
            // Action2Button converts without it.
            game.WaitFor(lab + "_popup/_currentConvertTC  label  \"1 :tc:\"");
            game.Click(lab + "_popup/Action2Button");
            // The form carries both fields. With travel cards declined, travelCards is "0".
            var sent = Posted(game, "/1/research/mafia");
            Assert.Equal("3000", sent.Form["researchDollars"]);
            Assert.Equal("0", sent.Form["travelCards"]);
        }

        [Fact]
        public void J20_Services_ShowsTheTotalBonusesFromTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "ServicesButton");

            // The "+12" and "-3" totals come from the services endpoint. The "+12" is awaited as
            // the sign that the Services home category is filled.
            string screen = game.WaitFor("\"+12\"");
            Assert.Contains("AMPopupManager/Services/ServicesHomeCat/", screen);
            Assert.Contains("\"-3\"", screen);
            Assert.Single(game.RequestsTo("/1/services"));
            Assert.Single(game.RequestsTo("/1/services/tree"));
        }

        /// <summary>
        /// Prefix of the Services popup. Meals is the first service row of its list category.
        /// </summary>
        const string Services = "AMPopupManager/Services/";
        const string Meals = Services + "ServicesListCat/Service1/";

        // Opens the on-board services category of the Services popup: its menu button is in the popup's prefab.
        static TestGame AtOnBoardServices()
        {
            var game = AtAdministration();
            game.Click(Administration + "ServicesButton");
            game.WaitFor("\"+12\"");
            // The on-board services entry is clicked through its EventTrigger child rather than a
            // button.
            game.Click(Services + "OnBoardServices/EventTrigger");
            // The Meals row's title is awaited so that callers find the list built.
            game.WaitFor(Meals + "_titleLabel  label  \"Meals\"");
            return game;
        }

        [Fact]
        public void J20_ServicesList_ActivatesTheChosenBonusOnTheServer()
        {
            using var game = AtOnBoardServices();
            Assert.Contains(Services + "ServicesListCat/Service2/_titleLabel  label  \"Entertainment\"", game.Show());

            game.Click(Meals + "Bonus2/_button");   // the hot meal, unlocked, not the current bonus
            const string detail = Meals + "Bonus2/_activationPopup/";
            string screen = game.WaitFor(detail + "_titleLabel  label  \"Hot meal\"");
            // An activatable bonus shows the Confirm key on its confirm button. A bonus in
            // cool-down shows the time left there instead, as the next test checks.
            Assert.Contains(detail + "_confirmButtonLabel  label  \"Popup/ServicesPopup/Details/Confirm\"", screen);

            game.Click(detail + "_confirmButtonToggler/_collider");
            // Confirming opens a second "are you sure" popup. The POST is only sent after its
            // Action1Button.
            game.WaitFor(detail + "_confirmationPopup/ContentUILabel  label  \"Popup/ServicesPopup/Details/AreYouSureToActivate\"");
            game.Click(detail + "_confirmationPopup/Action1Button");
            // serviceBonusId identifies the hot meal, the second bonus of Meals.
            Assert.Equal("1002", Posted(game, "/1/services/bonus").Form["serviceBonusId"]);
            // After the server answers, the popup moves on to the activation description.
            game.WaitFor("\"Popup/ServicesPopup/Details/ConfirmActivationDescription\"");
        }

        [Fact]
        public void J20_AServiceInItsCoolDown_ShowsTheTimeLeftAndALockedBonusOffersResearchInstead()
        {
            using var game = AtOnBoardServices();
            const string entertainment = Services + "ServicesListCat/Service2/";
            game.Click(entertainment + "Bonus1/_button");   // the service was changed lately: 1h30 left before another change
            game.WaitFor(entertainment + "Bonus1/_activationPopup/_titleLabel  label  \"Magazines\"");
            // During the cool-down the confirm label holds the remaining time, formatted hh:mm:ss.
            Assert.Contains(entertainment + "Bonus1/_activationPopup/_confirmButtonLabel  label  \"01:30:00\"", game.Show());
            game.Click(entertainment + "Bonus1/_activationPopup/_confirmButtonToggler/_collider");   // off during the cool-down: nothing
            Assert.DoesNotContain("Popup/ServicesPopup/Details/AreYouSureToActivate", game.Show());

            game.Click(Meals + "Bonus3/_button");   // the gourmet meal is not researched yet: the R&D button instead of confirm
            string screen = game.WaitFor(Meals + "Bonus3/_activationPopup/_titleLabel  label  \"Gourmet meal\"");
            // A locked bonus gets the R&D button, and its confirm collider is not in the dump at
            // all.
            Assert.Contains(Meals + "Bonus3/_activationPopup/_rdButton  button", screen);
            Assert.DoesNotContain(Meals + "Bonus3/_activationPopup/_confirmButtonToggler/_collider  button", screen);
            // Neither popup may have reached the bonus endpoint.
            Assert.Empty(game.RequestsTo("/1/services/bonus"));
        }

        [Fact]
        public void J21_Staff_ShowsTheDashboardTotalsFromTheServer()
        {
            using var game = AtAdministration();
            game.Click(Administration + "PersonnelButton");

            // The dashboard labels show the server's totals with thousands separators. All of them
            // come from the single dashboard request checked at the end.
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
            // The hiring popup opens on the 250 agency workers, which is the slider's range.
            game.WaitFor("AMPopupManager/Staff Hiring/_agencyWorkerNumberLabel  label  \"250\"");

            // The player drags the slider to a fifth of the 250 agency workers.
            const string hiring = "AMPopupManager/Staff Hiring";
            // With no one chosen, the hiring button's collider is listed as disabled, and clicking
            // it must not open the confirmation.
            Assert.Contains(hiring + "/_hiringButtonToggler/_collider  button  (disabled)", game.Show());
            game.Click(hiring + "/_hiringButtonToggler/_collider");   // nobody chosen yet: the hiring button is off
            Assert.DoesNotContain("Popup/StaffHiringPopup/ConfirmationPopup/Description", game.Show());
            // A drag of 20 out of 100 gives 250 × 0.2 = 50.
            game.Drag(hiring + "/_slider", 20, 0);
            game.WaitFor(hiring + "/_hiredStaffNumberLabel  label  \"50\"");
            // The plus and minus buttons step the count by one, so 50 becomes 51 and then 50
            // again.
            game.Click(hiring + "/_plusButton/_buttonToggler/_collider");    // one more, then one less
            game.WaitFor(hiring + "/_hiredStaffNumberLabel  label  \"51\"");
            game.Click(hiring + "/_minusButton/_buttonToggler/_collider");
            string screen = game.WaitFor(hiring + "/_hiredStaffNumberLabel  label  \"50\"");
            Assert.Contains(hiring + "/_hiringCostLabel  label  \"25,000 :dollars:\"", screen);   // 50 x the recruits' 500 training cost

            game.Click(hiring + "/_hiringButtonToggler/_collider");
            game.WaitFor(hiring + "/_confirmationPopup/ContentUILabel  label  \"Popup/StaffHiringPopup/ConfirmationPopup/Description\"");
            game.Click(hiring + "/_confirmationPopup/Action1Button");
            // The hire endpoint receives the count chosen, not the cost.
            Assert.Equal("50", Posted(game, "/1/staff/iata/hire").Form["totalWorkersToHire"]);
        }
    
        /// <summary>
        /// Prefix of the training, retirement and distribution popup shared by the three tests
        /// below.
        /// </summary>
        const string Training = "AMPopupManager/Staff Training Retirement Distribution/";

        // The staff dashboard's IATA training button opens the training home on the first domain; a course row's button
        // opens its training or retirement.
        static TestGame AtTrainingHomeRow(int row, string button)
        {
            var game = AtAdministration();
            game.Click(Administration + "PersonnelButton");
            game.WaitFor("_totalPositionsLabel  label  \"1,200\"");
            game.Click("AMPopupManager/Staff General Informations/_formationIATAButton");
            const string home = "AMPopupManager/Staff Training Home/";
            string screen = game.WaitFor(home + "_domainLabel  label  \"Pilots\"");
            Assert.Contains(home + "_grid/_courseRowPrefab#1/Workers  label  \"200\"", screen);
            Assert.DoesNotContain(home + "_grid/_courseRowPrefab#2/TrainButton", screen);   // managers are trained no further
            game.Click(home + "_grid/_courseRowPrefab" + (row == 0 ? "" : "#" + row) + "/" + button);
            // The right panel's "Pilots" title is awaited as the sign that the popup opened for
            // the first domain.
            game.WaitFor(Training + "_rightPanelTitle  label  \"Pilots\"");
            return game;
        }

        [Fact]
        public void J21_Training_SendsTheProfessionalsChosenForTheManagersCourseAfterTheConfirmation()
        {
            using var game = AtTrainingHomeRow(1, "TrainButton");   // the 200 professionals of "Pilot 2"
            const string element = Training + "StaffTrainingRetirementDistributionListElement/";
            // The course row "Pilot 2" trains toward "Pilot 3", the course label of the only list
            // element.
            Assert.Contains(element + "_courseLabel  label  \"Pilot 3\"", game.Show());

            game.Drag(element + "_slider", 50, 0);
            // 50 % of the 200 professionals = 100.
            string screen = game.WaitFor(element + "_workersLabel  label  \"100 / 200\"");
            Assert.Contains(Training + "_costAmountLabel  label  \"800,000 :dollars:\"", screen);   // 100 x the 8,000 course

            game.Click(Training + "_trainButtonToggler/_collider");   // the train button
            game.Click(Training + "_trainingConfirmationPopup/Action1Button");
            var sent = Posted(game, "/1/staff/iata/training");
            Assert.Equal("41", sent.Form["courseId"]);
            // workerToBeTrained is base64 of a UTF-8 JSON object that maps an id to a worker
            // count. It is decoded so that the test can compare the JSON text.
            Assert.Equal("{\"31\":100}", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(sent.Form["workerToBeTrained"])));
        }

        [Fact]
        public void J21_TrainingMoreManagersThanTheStaffNeeds_ShowsTheExcessWarning()
        {
            using var game = AtTrainingHomeRow(1, "TrainButton");
            const string element = Training + "StaffTrainingRetirementDistributionListElement/";

            // 600 beginners + 200 professionals need 800 / 25 = 32 managers; 30 are there: 2 more are fine, 3 are one too many.
            game.Drag(element + "_slider", 1, 0);
            game.WaitFor(element + "_workersLabel  label  \"2 / 200\"");
            // With 2 more, 30 + 2 = 32 managers meets the need, so no warning shows yet.
            Assert.DoesNotContain("TrainingTooManyManagers", game.Show());
            game.Drag(element + "_slider", 0.5f, 0);
            game.WaitFor(element + "_workersLabel  label  \"3 / 200\"");
            Assert.Contains(Training + "_warningLabel  label  \"Popup/StaffTrainingRetirementDistributionPopup/TrainingTooManyManagers\"", game.Show());
        }

        [Fact]
        public void J21_Retirement_SendsTheManagersChosenAfterTheConfirmation()
        {
            using var game = AtTrainingHomeRow(2, "RetireButton");   // the 30 managers of "Pilot 3"
            const string element = Training + "StaffTrainingRetirementDistributionListElement/";
            // In retirement mode the same popup's train button is labelled with the Retire key.
            Assert.Contains(Training + "_trainButtonLabel  label  \"BaseTranslation/Retire\"", game.Show());

            game.Drag(element + "_slider", 50, 0);
            // 50 % of the 30 managers = 15.
            game.WaitFor(element + "_workersLabel  label  \"15 / 30\"");
            game.Click(Training + "_trainButtonToggler/_collider");
            // In the retirement confirmation popup, Action2Button is the one followed by the
            // retire POST.
            game.Click(Training + "_retirementConfirmationPopup/Action2Button");
            var sent = Posted(game, "/1/staff/iata/retire");
            Assert.Equal("41", sent.Form["courseId"]);
            // The retire form sends the number of managers as a plain integer. The training form
            // instead sends an encoded map.
            Assert.Equal("15", sent.Form["staffToBeRetired"]);
        }

        [Fact]
        public void J21_DistributionAndSalaryBonus_ShowTheServersData()
        {
            using var game = AtAdministration();
            game.Click(Administration + "PersonnelButton");
            game.WaitFor("_totalPositionsLabel  label  \"1,200\"");
            const string staff = "AMPopupManager/Staff General Informations/";

            // The staff per hub, then per line.
            game.Click(staff + "_jobDistributionButton");
            const string distribution = "AMPopupManager/Staff Distribution/";
            // Rows are the prefab, then "#1" and so on. The second hub row is Lyon, and the first
            // row's fifth column shows 420.
            string screen = game.WaitFor(distribution + "grid/workerReparitionPrefab#1/desc1  label  \"Lyon\"");
            Assert.Contains(distribution + "grid/workerReparitionPrefab/desc5  label  \"420\"", screen);
            // The Lines tab refills the same grid. The first row's desc1 then holds the line's two
            // airport codes.
            game.Click(distribution + "Lines");
            screen = game.WaitFor(distribution + "grid/workerReparitionPrefab/desc1  label  \"CDG - JFK\"");
            Assert.Contains(distribution + "grid/workerReparitionPrefab/desc5  label  \"250\"", screen);
            // Each tab fetched its distribution once.
            Assert.Single(game.RequestsTo("/1/staff/iata/workers/hub/repartition/1"));
            Assert.Single(game.RequestsTo("/1/staff/iata/workers/line/repartition/1"));

            // The salary bonus grid: a row per level; two bonuses for the professionals, none for the managers.
            game.Key("Escape");   // the back key
            // Escape returns to the staff dashboard, whose more-info button opens the salary bonus
            // grid.
            game.Click(staff + "_moreInfoButton");
            const string bonus = "AMPopupManager/Staff Salary Bonus/StaffBonusSystemCat/";
            screen = game.WaitFor(bonus + "Managers/_bonusLabel  label  \"Popup/StaffSalaryBonus/Bonus/NoBonus\"");
            // The professionals' label joins two BonusDescription keys with a newline, which
            // appears escaped as \n in the expected text.
            Assert.Contains(bonus + "Professionals/_bonusLabel  label  \"Popup/StaffSalaryBonus/Bonus/BonusDescription\\nPopup/StaffSalaryBonus/Bonus/BonusDescription\"", screen);
        }
    }
}
