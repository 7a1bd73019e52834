// J35, J36, J37: the mini-games of the games menu (JeuxCat, from the home page's games button): Bob the mechanic, the slot machine and the travel-cards wheel, from the logged-in game;
// J38: the luggage mini-game of the shop's gift category.
using System.Collections;
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class MinigamesTests
    {
        // The text of the shown label at that path
        static string Label(TestGame game, string path)
        {
            string? line = game.Show().Split('\n').FirstOrDefault(l => l.StartsWith(path + "  label  "));
            Assert.True(line != null, path + " not on the screen:\n" + game.Show());
            return line!.Substring(path.Length + 9).Trim('"');
        }

        [Fact]
        public void J36_SlotMachine_ShowsTheServersRulesAndPlaysATicket()
        {
            using var game = TestGame.AtHome("minigames");
            game.ClickMenu("Jeux", "CockpitASousButton");   // the games menu's slot machine button

            game.WaitFor("Slot Cockpit/_remainingGames  label  \"12/20\"");            // games left today / per day
            Assert.Equal("7", Label(game, "AMPopupManager/Slot Cockpit/_tickets"));
            Assert.Equal("25 :amc:", Label(game, "AMPopupManager/Slot Cockpit/_costAMCForTicketsMiddle"));
            Assert.Equal("60 :amc:", Label(game, "AMPopupManager/Slot Cockpit/_costAMCForTicketsRight"));
            Assert.Single(game.RequestsTo("/1/cockpitASous/rules"));

            game.Click("AMPopupManager/Slot Cockpit/_leverToggler/_collider");       // the lever
            game.WaitFor("Slot Cockpit/_remainingGames  label  \"11/20\"");
            Assert.Equal("POST", game.RequestsTo("/1/cockpitASous/play").Single().Method);
            Assert.Equal("6", Label(game, "AMPopupManager/Slot Cockpit/_tickets"));   // the server's count after the game

            game.Click("AMPopupManager/Slot Cockpit/TicketsMiddleButton");            // 10 tickets for 25 AM coins
            game.WaitFor("ContentUILabel  label  \"Poup/SlotCockpitPopup/BuyTickets/Desc\"");   // the confirmation
            game.Click("HomePopupManager/_confirmationFactory/_popupPrefab(Clone)/Action1Button");
            game.WaitFor("Slot Cockpit/_tickets  label  \"16\"");                   // the server's count after the exchange
            Assert.Equal("POST", game.RequestsTo("/1/cockpitASous/exchange").Single().Method);
        }

        [Fact]
        public void J36_SlotMachine_WithoutTickets_OffersTicketsAndDoesNotPlay()
        {
            using var game = TestGame.AtHome("minigames-notickets");
            game.ClickMenu("Jeux", "CockpitASousButton");
            game.WaitFor("Slot Cockpit/_remainingGames  label  \"12/20\"");

            game.Click("AMPopupManager/Slot Cockpit/_playButtonToggler/_collider");
            game.WaitFor("Popup/SlotCockpitPopup/NoTickets/Description");            // the "not enough tickets" popup
            Assert.Equal("3", Label(game, "AMPopupManager/Slot Cockpit/_noTicketsPopup/_ticketCount"));   // tickets a video would give
            Assert.Empty(game.RequestsTo("/1/cockpitASous/play"));
        }

        [Fact]
        public void J35_Bob_ShowsTheFreeGameAndStartsItOnTheServer()
        {
            using var game = TestGame.AtHome("minigames");
            game.ClickMenu("Jeux", "JeuMaintenanceButton");   // the games menu's maintenance game button

            game.WaitFor("Bob Intro/_description  label  \"GameMaintenance/IntroPopup/Description\"");   // the free game's text
            Assert.Single(game.RequestsTo("/1/maintenance/bob/rules"));

            game.Click("AMPopupManager/Bob Intro/_playButtonSwitcher/FreeGame/gameObject");   // the free game's play button
            game.Wait(2f);
            Assert.Equal("0", game.RequestsTo("/1/maintenance/bob/play").Single().Form["hadAd"]);
            // the game is made, with the workshop tool box of the rules running until 14:00 (server time 12:00)
            Assert.StartsWith("01:5", Label(game, "BobGameCreator/_bobGamePrefab(Clone)/_uiManager/_workshopClock/timeLabel"));
        }

        [Fact]
        public void J35_Bob_AdButton_ShowsTheNoAdMessageAndTheBackKeyStillWorks()
        {
            using var game = TestGame.AtHome("minigames-nofreebob");   // the free game played: the ad's button
            game.ClickMenu("Jeux", "JeuMaintenanceButton");
            game.WaitFor("Bob Intro/_playButtonSwitcher/AdGame/gameObject  button");
            game.Click("AMPopupManager/Bob Intro/_playButtonSwitcher/AdGame/gameObject");   // "watch an ad": the ad SDK has none
            game.WaitFor("_errorPopupFactory/_popupPrefab(Clone)/ContentUILabel  label  \"MenuRoot/ErrorPopup/AdError\"");   // the game's "no ad" message
            game.Click("HomePopupManager/_errorPopupFactory/_popupPrefab(Clone)/errorButton");
            game.Wait(1f);
            game.Key("Escape");                                                                // the back key still works: the intro closes
            Assert.True(game.Host.Until(() => !game.Show().Contains("AMPopupManager/Bob Intro/"), 5f), "the back key did nothing");
        }

        [Fact]
        public void J37_TCWheel_ShowsTheServersWheelAndSpinsIt()
        {
            using var game = TestGame.AtHome("minigames");
            game.ClickMenu("Jeux", "RoueTravelcardsButton");   // the games menu's travel-cards wheel button

            game.WaitFor("TC Wheel/Gain8  label  \"500 :tc:\"");                        // the rules' winnings on the wheel
            Assert.Equal("100 :tc:", Label(game, "AMPopupManager/TC Wheel/Gain4"));
            Assert.Equal("x1.5", Label(game, "AMPopupManager/TC Wheel/_multipliers/Multiplier#1/_multiplierLabel"));   // this week's multipliers
            Assert.Single(game.RequestsTo("/1/wheelTCGame/rules"));

            game.Click("AMPopupManager/TC Wheel/_playParent/PlayButton");             // the play button (no ad to show: plays without)
            game.WaitFor("TC Wheel/_rewardTotal  label  \"150 :tc:\"", 12f);           // after the spin: the server's gain
            Assert.Equal("100 :tc: x1.5", Label(game, "AMPopupManager/TC Wheel/_rewardAndMultiplier"));
            Assert.Equal("pong", game.RequestsTo("/1/wheelTCGame/play").Single().Form["ping"]);
            game.Wait(1f);
            Assert.Contains(game.RequestsTo("/1/agenda/route"), r => r.Form["route"] == "tcwheel_play");   // the agenda objective
        }

        const string LuggageButton = "AMPopupManager/Shop/GiftCat/rootObject/Games/Valise/NoClip/PriceButton";

        // The shop's gift category, as the word of the day's "cadeau" link opens it
        static void OpenShopGifts(TestGame game)
        {
            NetworkTests.OpenPopupAsItsButtonDoes(game, () => PopupOpener.HashOpenShop(new Hashtable { { "catName", "cadeau" } }));   // no menu opens the older shop: only the word of the day's "cadeau" link (its news is served per device)
            game.WaitFor("AMPopupManager/Shop/PopupTitle  label  \"Popup/PopupBoutique/Sprite/Title5\"");
        }

        [Fact]
        public void J38_Luggage_OpenToday_LaunchesTheLuggageSceneAndShowsTheServersGain()
        {
            using var game = TestGame.AtHome("minigames");
            Assert.True(game.Host.Until(() => GameCreator.isAvailable, 10f));          // asked once the home page is up
            Assert.Single(game.RequestsTo("/1/minigame/available"));
            OpenShopGifts(game);

            game.Click(LuggageButton);                                               // the luggage game's button: fade, then the "Valises" scene
            game.WaitFor("LuggagesGenerator/bigLuggageHandler/tableauAffichageLabel  label  \"\"");
            Assert.DoesNotContain("AMPopupManager", game.Show());                    // the main scene is left behind
            game.Click("LuggagesGenerator/Luggage12");                               // a luggage on the belt
            game.WaitFor("bigLuggageHandler/Mask/giftObject  label  \"25 000 $\"");      // the server's gain (CMN10: dollars)
            Assert.Equal("Valise/BigLuggageContainer/BigLuggage/Gain1", Label(game, "LuggagesGenerator/bigLuggageHandler/messageSecretaire"));
            Assert.Equal("Valise/TableauAffichage/Label2", Label(game, "LuggagesGenerator/bigLuggageHandler/tableauAffichageLabel"));
            Assert.Single(game.RequestsTo("/1/minigame/30070"));
        }

        [Fact]
        public void J38_Luggage_ClosedToday_TheShopsButtonLaunchesNothing()
        {
            using var game = TestGame.AtHome("minigames-noluggage");
            game.Host.Until(() => game.RequestsTo("/1/minigame/available").Length > 0, 10f);
            game.Wait(1f);
            OpenShopGifts(game);
            Assert.False(GameCreator.isAvailable);

            game.Click(LuggageButton);
            game.Wait(2f);
            Assert.Contains("AMPopupManager/Shop/PopupTitle", game.Show());         // still in the shop
            Assert.DoesNotContain("LuggagesGenerator", game.Show());
            Assert.Empty(game.RequestsTo("/1/minigame/30070"));
        }
    }
}
