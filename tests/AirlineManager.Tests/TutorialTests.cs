// J03, J04, J05: the tutorial of a new airline (after the login, an airline whose tutorial is unfinished in loading/1 is led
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
            game.Send(PathTo(Popup("Tuto Introduction")!), "Advance"); // Sophia's button of the introduction: the next step
        }

        [Fact]
        public void J03_NewAirline_StartsTheTutorialAndGetsItsStartingMoney()
        {
            using var game = TestGame.Start("tutorial");
            StartTutorial(game);

            // Step 2: the starting money, asked of the server and shown in the big reward popup
            game.WaitFor("RewardPopupManager/bigRewardPopup/ContentUILabel  label  \"Popup/Tuto/MoneyCongrats/Description\"");
            Assert.Single(game.RequestsTo("/1/welcome/step2"));
            Assert.NotNull(Popup("Tuto Money Congrats"));
            game.Click("RewardPopupManager/bigRewardPopup/button");

            // Step 3: the transition to the hub's purchase
            Assert.True(game.Host.Until(() => Popup("Tuto Transition Hub") != null, 10f), "no hub transition:\n" + game.Show());
        }

        [Fact]
        public void J03_StartingMoneyRefused_ShowsTheServersMessageAndStaysOnTheIntroduction()
        {
            using var game = TestGame.Start("tutorial-refused");
            StartTutorial(game);

            game.WaitFor("The starting money was already given to this airline");
            Assert.Single(game.RequestsTo("/1/welcome/step2"));
            Assert.DoesNotContain("Popup/Tuto/MoneyCongrats/Description", game.Show());
            game.Send("HomePopupManager/_errorPopupFactory/_popupPrefab(Clone)", "Close");   // its OK button (wired in the prefab): back to the step before
            Assert.True(game.Host.Until(() => Popup("Tuto Money Congrats") == null, 10f), "the money step stays open");
            Assert.NotNull(Popup("Tuto Introduction"));
        }
    
        // J05: the agenda of the home page lists the objectives that came with loading/2: name, description, progress, reward.
        [Fact]
        public void J05_AgendaButton_ShowsTheObjectivesOfTheServersAgenda()
        {
            using var game = TestGame.Start("tutorial-agenda");
            game.LogIn();
            game.WaitFor("420,000 :dollars:", 15f);                       // the home page
            game.Click("AgendaButton");

            string screen = game.WaitFor("_objectiveTitle  label  \"Open 3 routes\"");
            Assert.Contains("_objectiveTable/_objectiveItemPrefab/_objectiveDescription  label  \"Open routes from your hub\"", screen);
            Assert.Contains("_objectiveTable/_objectiveItemPrefab/_objectiveProgression/gaugeLabel  label  \"1 / 3\"", screen);
            Assert.Contains("_objectiveTable/_objectiveItemPrefab/_objectiveReward  label  \"250,000 :dollars:\"", screen);
            Assert.Contains("_objectiveTable/_objectiveItemPrefab#1/_objectiveTitle  label  \"Buy 2 aircraft\"", screen);
            Assert.Single(game.RequestsTo("/1/loading/2"));
        }
    
        // J04: a guided-tour agenda (isTuto) shows its current objective with its action; the welcome gift's claim sends
        // the gift (from the notification) for the airline's first hub, then asks for the ended objectives.
        [Fact]
        public void J04_GuidedTourAgenda_ClaimsTheWelcomeGiftForTheFirstHub()
        {
            using var game = TestGame.Start("tutorial-guidedtour");
            game.LogIn();
            game.WaitFor("420,000 :dollars:", 15f);                       // the home page
            game.Click("AgendaButton");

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
    }
}
