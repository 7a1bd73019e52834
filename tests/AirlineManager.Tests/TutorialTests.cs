// The tutorial of a new airline (after the login, an airline whose tutorial is unfinished in loading/1 is led
// through the tutorial's steps instead of reaching the home page), the guided-tour agenda and the agenda's objectives.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace AirlineManager.Tests
{
    public class TutorialTests
    {
        // The open popup of that name (a popup's object is named after its prefab)
        static GameObject? Popup(string name)
        {
            var stack = new Stack<Transform>(EngineHost.RootObjects.Select(o => o.transform));
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.name == name && t.gameObject.activeInHierarchy) return t.gameObject;
                for (int i = 0; i < t.childCount; i++) stack.Push(t.GetChild(i));
            }
            return null;
        }

        static string PathTo(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        // Logs in as an airline whose tutorial is unfinished; the tutorial opens its first step instead of the home page.
        static void StartTutorial(TestGame game)
        {
            game.LogIn();
            Assert.True(game.Host.Until(() => Popup("Tuto Introduction") != null, 15f), "no tutorial:\n" + game.Show());
            Assert.DoesNotContain("420,000 :dollars:", game.Show());      // the home page's reconnection popup stays closed
            game.Wait(1f);
            game.Click(Sophia);                                        // Sophia's button of the introduction: the next step
        }

        const string Sophia = "SophiaHelp/BottomBig/button";                 // Sophia's button under her big dialog: the next step
        const string Reward = "RewardPopupManager/bigRewardPopup/button";

        // Clicks the button once it is on (a step's button waits for its animation).
        static void ClickOnceEnabled(TestGame game, string path)
        {
            Assert.True(game.Host.Until(() => game.Show().Contains(path + "  button" + System.Environment.NewLine), 10f), path + " not on:\n" + game.Show());
            game.Click(path);
        }

        // Waits until the step of that name is the tutorial's current step and its popup is open.
        static void WaitForStep(TestGame game, string popupName)
        {
            Assert.True(game.Host.Until(() => TutoManager.Instance._currentStep == TutoManager.Instance.TutoList.GetPopupStep(popupName)
                && AMPopupManager.instance.GetLoadedPopup(popupName) != null && Popup(popupName) != null, 10f), "no step " + popupName + " (step " + TutoManager.Instance._currentStep + ": "
                + string.Join(", ", AMPopupManager.instance.popupOpenList.Select(p => p.name)) + "):\n" + game.Show());
            game.Wait(0.2f);
        }

        // The whole tutorial of a new (Pro) airline: starting money, then the hub (continent, country, airport, purchase),
        // the line, the aircraft's delivery, its planning, the first star, the company's name; then the home page.
        [Fact]
        public void J03_NewAirline_IsLedThroughHubLineAircraftAndPlanningToTheHomePage()
        {
            using var game = TestGame.Start("tutorial");
            StartTutorial(game);
            Time.timeScale = 4f;   // the steps' tweens and Sophia's typing, in game time
            try { FollowTheTutorial(game); }
            finally { Time.timeScale = 1f; }
        }

        static void FollowTheTutorial(TestGame game)
        {
            // Step 2: the starting money, asked of the server and shown in the big reward popup
            game.WaitFor("RewardPopupManager/bigRewardPopup/ContentUILabel  label  \"Popup/Tuto/MoneyCongrats/Description\"");
            Assert.Single(game.RequestsTo("/1/welcome/step2"));
            Assert.NotNull(Popup("Tuto Money Congrats"));
            game.Click(Reward);

            // The hub: Sophia's transition, the continent, the country, the airports of the country, the purchase
            WaitForStep(game, "Tuto Transition Hub");
            game.WaitFor("SophiaHelp/BottomBig/label  label  \"Popup/Tuto/Transition/Hub\"");
            game.Click(Sophia);
            WaitForStep(game, "Tuto Continents Hub");
            game.Click(PathTo(Popup("Tuto Continents Hub")!) + "/Europe");              // Europe's button on the map
            game.WaitFor("Tuto Countries Hub/_countrySelection/G_Grid/ItemPrefab/countryName  label  \"France\"");
            game.Click("AMPopupManager/Tuto Countries Hub/_countrySelection/G_Grid/ItemPrefab/button");
            const string hubs = "AMPopupManager/Tuto Hub Selection/";
            string screen = game.WaitFor(hubs + "G_GameObject/0/_lineName  label  \"NCE - Nice\"");
            Assert.Contains(hubs + "G_GameObject/1/_lineName  label  \"MRS - Marseille\"", screen);
            Assert.Single(game.RequestsTo("/1/hubtobuy/FR"));
            game.Click(hubs + "G_GameObject/0/PurchaseButton");
            game.Click(hubs + "_buyPopup/Action1Button");                               // confirms the purchase
            game.WaitFor("RewardPopupManager/bigRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/TutoHub/Description\"");
            Assert.Equal("NCE", game.RequestsTo("/1/hub/buy").Single().Form["iata"]);
            game.Click(Reward);

            // The line: from the new hub to an airport of a country
            WaitForStep(game, "Tuto Transition Line");
            game.Click(Sophia);
            WaitForStep(game, "Tuto Continents Line");
            game.Click(PathTo(Popup("Tuto Continents Line")!) + "/Europe");
            game.WaitFor("Tuto Countries Line/_countrySelection/G_Grid/ItemPrefab/countryName  label  \"France\"");
            game.Click("AMPopupManager/Tuto Countries Line/_countrySelection/G_Grid/ItemPrefab/button");
            const string lines = "AMPopupManager/Tuto Line Selection/";
            screen = game.WaitFor(lines + "G_GameObject/0/_lineName  label  \"ORY - Paris\"");
            Assert.Contains(lines + "G_GameObject/0/_priceLabel  label  \"360,000 :dollars:\"", screen);
            Assert.Single(game.RequestsTo("/1/line/open/13/33"));                     // the lines of the new hub (13) to France (33)
            game.Click(lines + "G_GameObject/0/PurchaseButton");
            game.Click(lines + "_buyPopup/Action1Button");
            game.WaitFor("RewardPopupManager/bigRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/TutoLine/Description\"");
            var open = game.RequestsTo("/1/line/open").Single().Form;
            Assert.Equal("13", open["hubId"]);
            Assert.Equal("ORY", open["iata"]);
            game.Click(Reward);

            // The aircraft: the AM coins to deliver it (welcome step 9), then its delivery from the waiting list
            WaitForStep(game, "Tuto Transition Aircraft");
            Assert.Single(game.RequestsTo("/1/welcome/step9"));
            game.Click(Sophia);
            WaitForStep(game, "Tuto Delivery");
            const string delivery = "LeftOverlayPanelManager/WaitingList/G_GameObject/DeliveryItem/";
            game.WaitFor(delivery + "TitleLabel  label  \"ATR 72-600 delivered to Nice\"");
            game.Click(delivery + "DeliverButton");
            game.WaitFor("RewardPopupManager/bigRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/TutoAircraft/Description\"");
            Assert.Equal("51", game.RequestsTo("/1/event/validate").Single().Form["eventId[]"]);
            game.Click(Reward);

            // The planning: the hub, the aircraft, the line, the explanation of the line's demand, the week's flights
            WaitForStep(game, "Tuto Transition Planning");
            game.Click(Sophia);
            WaitForStep(game, "Tuto Planning Hub Selection");
            game.WaitFor("Tuto Planning Hub Selection/_hubElement/hubName  label  \"NCE - Nice\"");
            game.Click("AMPopupManager/Tuto Planning Hub Selection/_hubElement/button");
            WaitForStep(game, "Tuto Planning Aircraft Selection");
            game.WaitFor("Tuto Planning Aircraft Selection/_aircraftElement/_nameLabel  label  \"Sky One\"");
            Assert.Null(AMPopupManager.instance.GetLoadedPopup("Planning Aircraft Selection"));   // the tutorial's planning screen alone
            Assert.Equal("13", game.RequestsTo("/1/bfa/aircraft").Last().Query["hubId"]);   // the aircraft of the tutorial's hub
            game.Click("AMPopupManager/Tuto Planning Aircraft Selection/_selectionButton");
            WaitForStep(game, "Tuto Planning Line Selection");
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/planning/lines/901").Length == 1, 10f), "no planning asked");
            game.Click("AMPopupManager/Tuto Planning Line Selection/_lineElementNextButton");
            WaitForStep(game, "Tuto Line Explanation");
            screen = game.WaitFor("SophiaHelp/Top/label  label  \"Popup/Tuto/LineExplanation/Demand\"");
            Assert.Contains("Tuto Line Explanation/_startHubLabel  label  \"NCE\"", screen);
            Assert.Contains("Tuto Line Explanation/_endHubLabel  label  \"ORY\"", screen);
            string explanation = PathTo(Popup("Tuto Line Explanation")!);
            ClickOnceEnabled(game, explanation + "/_nextButton01/_collider");            // the explanation's next buttons, on once shown
            game.WaitFor("SophiaHelp/Top/label  label  \"Popup/Tuto/LineExplanation/Aircraft\"");
            ClickOnceEnabled(game, explanation + "/_nextButton02/_collider");
            game.WaitFor("SophiaHelp/Top/label  label  \"Popup/Tuto/LineExplanation/Flights\"");
            ClickOnceEnabled(game, explanation + "/_nextButton03/_collider");
            WaitForStep(game, "Tuto Planning");
            game.WaitFor("Tuto Planning/_planningWeeklyFlights/_lineAndHubLabel  label  \"NCE/ORY\"");
            // The step goes on only once a flight is dragged onto the week by hand: the footer stays off until then.
            string week = PathTo(Popup("Tuto Planning")!) + "/_planningWeeklyFlights/";
            Assert.Contains("Footer/buttonsParent/button#2  button  (disabled)", game.Show());
            game.Click("Footer/buttonsParent/button#2");                                 // the finish button, off: nothing
            Assert.DoesNotContain("Popup/Tuto/Planning/FillPlanningExplanation", game.Show());
            game.Drag(week + "_lineLabelBackground", week + "PlanningTuesday/10h");     // the line's label dropped on Tuesday 10:00
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/planning/add/901").Length == 1, 10f), "no flight sent");
            Assert.Equal("302", game.RequestsTo("/1/planning/add/901").Single().Form["lineId"]);
            Assert.Equal("122400", game.RequestsTo("/1/planning/add/901").Single().Form["takeOffTime"]);
            game.WaitFor("SophiaHelp/Top/label  label  \"Popup/Tuto/Planning/FillPlanningExplanation\"");
            game.Click("Footer/buttonsParent/button#2");                         // the footer's finish button: the next flight told
            game.WaitFor("_nextFlightFactory/_popupPrefab(Clone)/ContentUILabel  label  \"Popup/NextFlight/Content\"");
            game.Click("HomePopupManager/_nextFlightFactory/_popupPrefab(Clone)/CloseWidget");   // its close button

            // The first star, then (a Pro airline) the company's name, and the end of the tutorial
            WaitForStep(game, "Tuto First Star Reward");
            game.WaitFor("RewardPopupManager/bigRewardPopup/ContentUILabel  label  \"Popup/Tuto/FirstStarReward/CongratulationMessage\"");
            game.Click(Reward);
            WaitForStep(game, "Tuto Company Name");
            game.Type("AMPopupManager/Tuto Company Name/_nameInput", "Nice Wings");
            game.Click(PathTo(Popup("Tuto Company Name")!) + "/ValidateButton");         // the name's validation button
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/welcome/end").Length == 1, 10f), "the tutorial's end not sent");
            Assert.Equal("Nice Wings", game.RequestsTo("/1/welcome/step1/company").Single().Form["companyName"]);
            Assert.True(game.Host.Until(() => AMPopupManager.instance.popupOpenList.Count == 0, 10f), "the tutorial's steps stay open:\n" + game.Show());
            Assert.False(API_AM_Info.IsInTuto);
            game.WaitFor("StartupNotif/CACount  label  \"+420 000$\"", 15f);          // the home page, with the airline's start-up summary
        }

        // The hub's purchase refused by the server: its message shows, the airports stay to choose another, no reward.
        [Fact]
        public void J03_HubPurchaseRefused_ShowsTheServersMessageAndStaysOnTheAirports()
        {
            using var game = TestGame.Start("tutorial-hubrefused");
            StartTutorial(game);
            Time.timeScale = 4f;
            try
            {
                game.WaitFor("RewardPopupManager/bigRewardPopup/ContentUILabel  label  \"Popup/Tuto/MoneyCongrats/Description\"");
                game.Click(Reward);
                WaitForStep(game, "Tuto Transition Hub");
                game.Click(Sophia);
                WaitForStep(game, "Tuto Continents Hub");
                game.Click(PathTo(Popup("Tuto Continents Hub")!) + "/Europe");
                game.WaitFor("Tuto Countries Hub/_countrySelection/G_Grid/ItemPrefab/countryName  label  \"France\"");
                game.Click("AMPopupManager/Tuto Countries Hub/_countrySelection/G_Grid/ItemPrefab/button");
                const string hubs = "AMPopupManager/Tuto Hub Selection/";
                game.WaitFor(hubs + "G_GameObject/1/_lineName  label  \"MRS - Marseille\"");
                game.Click(hubs + "G_GameObject/1/PurchaseButton");
                game.Click(hubs + "_buyPopup/Action1Button");

                string screen = game.WaitFor("Not enough money to buy this hub");
                Assert.Equal("MRS", game.RequestsTo("/1/hub/buy").Single().Form["iata"]);
                Assert.DoesNotContain("MicroPopup/RewardPopup/TutoHub/Description", screen);
                Assert.Contains(hubs + "G_GameObject/0/PurchaseButton  button", screen);
                Assert.Equal(TutoManager.Instance.TutoList.GetPopupStep("Tuto Hub Selection"), TutoManager.Instance._currentStep);
            }
            finally { Time.timeScale = 1f; }
        }

        [Fact]
        public void J03_StartingMoneyRefused_ShowsTheServersMessageAndStaysOnTheIntroduction()
        {
            using var game = TestGame.Start("tutorial-refused");
            StartTutorial(game);

            game.WaitFor("The starting money was already given to this airline");
            Assert.Single(game.RequestsTo("/1/welcome/step2"));
            Assert.DoesNotContain("Popup/Tuto/MoneyCongrats/Description", game.Show());
            game.Click("HomePopupManager/_errorPopupFactory/_popupPrefab(Clone)/errorButton");   // its OK button: back to the step before
            Assert.True(game.Host.Until(() => Popup("Tuto Money Congrats") == null, 10f), "the money step stays open");
            Assert.NotNull(Popup("Tuto Introduction"));
        }
    
        // The agenda of the home page lists the objectives that came with loading/2: name, description, progress, reward.
        [Fact]
        public void J05_AgendaButton_ShowsTheObjectivesOfTheServersAgenda()
        {
            using var game = TestGame.Start("tutorial-agenda");
            game.LogIn();
            game.WaitFor("420,000 :dollars:", 15f);                       // the home page
            game.CloseWordOfTheDay();
            game.Click(TestGame.HomePage + "AgendaButton");

            string screen = game.WaitFor("_objectiveTitle  label  \"Open 3 routes\"");
            Assert.Contains("_objectiveTable/_objectiveItemPrefab/_objectiveDescription  label  \"Open routes from your hub\"", screen);
            Assert.Contains("_objectiveTable/_objectiveItemPrefab/_objectiveProgression/gaugeLabel  label  \"1 / 3\"", screen);
            Assert.Contains("_objectiveTable/_objectiveItemPrefab/_objectiveReward  label  \"250,000 :dollars:\"", screen);
            Assert.Contains("_objectiveTable/_objectiveItemPrefab#1/_objectiveTitle  label  \"Buy 2 aircraft\"", screen);
            Assert.Single(game.RequestsTo("/1/loading/2"));
        }
    
        // A guided-tour agenda (isTuto) shows its current objective with its action; the welcome gift's claim sends
        // the gift (from the notification) for the airline's first hub, then asks for the ended objectives.
        [Fact]
        public void J04_GuidedTourAgenda_ClaimsTheWelcomeGiftForTheFirstHub()
        {
            using var game = TestGame.Start("tutorial-guidedtour");
            game.LogIn();
            game.WaitFor("420,000 :dollars:", 15f);                       // the home page
            game.CloseWordOfTheDay();
            game.Click(TestGame.HomePage + "AgendaButton");

            const string objective = "LeftOverlayPanelManager/Agenda/_objectiveTable/_objectiveItemGuidedTourPrefab/";
            string screen = game.WaitFor(objective + "_objectiveTitle  label  \"Claim your welcome gift\"");
            Assert.Contains(objective + "_objectiveReward  label  \"20 :amc:\"", screen);
            Assert.Contains(objective + "_subObjectivesTable/_objectiveButtonLabel  label  \"GuidedTour/WelcomeGift/Claim\"", screen);

            int endedAsked = game.RequestsTo("/1/agenda/achieved").Length;  // asked once after the airline's info
            game.Click(objective + "_subObjectivesTable/_objectiveButton");
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/shop/workshop/enable").Length > 0, 10f), "no gift sent");
            var gift = game.RequestsTo("/1/shop/workshop/enable").Single();
            Assert.Equal("42", gift.Form["bonusId"]);
            Assert.Equal("7", gift.Form["hubId"]);
            Assert.Equal("true", gift.Form["isGiftBonus"]);
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/agenda/achieved").Length > endedAsked, 10f), "no ended objectives asked");
        }
    
        // The ended objectives that the server reports (agenda/achieved, asked after the airline's info) show their
        // reward popup and the answer's new resources; the popup's button asks for the resources again.
        [Fact]
        public void J05_EndedObjective_ShowsItsRewardPopupAndTheNewResources()
        {
            using var game = TestGame.Start("tutorial-agenda");
            game.LogIn();

            string screen = game.WaitFor("RewardPopupManager/smallRewardPopup/ContentUILabel  label  \"Buy 2 aircraft\"", 15f);
            Assert.Contains("ResourcesUpdater/AMCoins  label  \"170\"", screen);
            int asked = game.RequestsTo("/1/airline/ressources").Length;
            game.Click("RewardPopupManager/smallRewardPopup/button");
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/airline/ressources").Length > asked, 10f), "no resources asked");
        }

        // The agenda's "open a line" objective starts its guided tour, whose box follows the player's clicks on the home page's
        // network button and the network menu's line creation button. The tour's next step waits for the older line purchase
        // ("Ligne Achat"), which no click opens (the line creation button opens the newer Line Creation Hub Selection): the test stops there.
        [Fact]
        public void J04_OpenLineGuidedTour_FollowsTheClicksOnTheNetworkButtonAndTheLineCreation()
        {
            using var game = TestGame.AtHome("network");
            const string Box = "GuidedTourManager/boxObject/Label  label  ";
            game.Click(TestGame.HomePage + "AgendaButton");   // the network menu never opened yet: the tour takes its line creation button once it opens
            game.WaitFor("_objectiveItemGuidedTourPrefab/_objectiveTitle  label  \"Open a line\"");
            game.Click("LeftOverlayPanelManager/Agenda/_objectiveTable/_objectiveItemGuidedTourPrefab/_subObjectivesTable/_objectiveButton");
            game.WaitFor(Box + "\"GuidedTour/OpenLine/Network\"");

            game.ClickArea("Reseau");
            game.WaitFor(Box + "\"GuidedTour/OpenLine/LineCreation\"");
            game.WaitFor("Transition Popup/ReseauCat/CreationLigneButton  button");
            game.Click("AMPopupManager/Transition Popup/ReseauCat/CreationLigneButton");

            game.WaitFor(Box + "\"GuidedTour/OpenLine/Hub\"");
            game.WaitFor("AMPopupManager/Line Creation Hub Selection/");   // the menu's own screen; the tour waits for "Ligne Achat" from here
        }
    }
}
