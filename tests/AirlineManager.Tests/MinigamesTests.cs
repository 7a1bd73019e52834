// The mini-games of the games menu (JeuxCat, from the home page's games button): Bob the mechanic, the slot machine and the travel-cards wheel, from the logged-in game;
// The luggage mini-game of the older shop's gift category; that category's gift.
using System;
using System.IO;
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
            Assert.Equal("POST", game.RequestsTo("/1/cockpitASous/play").First().Method);
            Assert.Equal("6", Label(game, "AMPopupManager/Slot Cockpit/_tickets"));   // the server's count after the game
            game.WaitFor("Slot Cockpit/_winnings  label  \"250,000 :dollars:\"");           // the reels stopped: the server's gain
            game.WaitFor("Slot Cockpit/_leverToggler/_collider  button\n");                 // the lever enabled again
            game.Click("AMPopupManager/Slot Cockpit/_leverToggler/_collider");             // a second game
            game.WaitFor("Slot Cockpit/_remainingGames  label  \"10/20\"");
            game.WaitFor("Slot Cockpit/_leverToggler/_collider  button\n");
            Assert.Equal(2, game.RequestsTo("/1/cockpitASous/play").Length);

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

            game.Click("AMPopupManager/Slot Cockpit/_noTicketsPopup/WatchVideoButton");    // watch a video: the ad network has none to show
            game.WaitFor("ContentUILabel  label  \"MenuRoot/ErrorPopup/AdError\"");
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
            // the game leaves the loader, the play answer's AM coins shown in the x2 (two) and x4 (one) containers
            Assert.True(game.Host.Until(() => !FullScreenLoader.BasicLoader.IsLoading, 3f), "the game stays under the loader");
            string containers = "BobGameCreator/_bobGamePrefab(Clone)/_initManager/";
            Assert.Equal((true, true, false, true, false), (game.Host.Find(containers + "Score2/AMCoin1")!.activeSelf, game.Host.Find(containers + "Score2/AMCoin2")!.activeSelf,
                game.Host.Find(containers + "Score2/AMCoin3")!.activeSelf, game.Host.Find(containers + "Score4/AMCoin1")!.activeSelf, game.Host.Find(containers + "Score1/AMCoin1")!.activeSelf));

            game.Click("BobGameCreator/_bobGamePrefab(Clone)/_uiManager/_playButton");       // the game's play button: the nut is released
            string screen = game.Show();
            Assert.DoesNotContain("_uiManager/_playButton", screen);
            Assert.DoesNotContain("_destroyObstacleManager/_uiManager", screen);             // the obstacles answer to the game's own UI
        }

        [Fact]
        public void J35_Bob_PaidGame_CostsTravelCardsAndStarts()
        {
            using var game = TestGame.AtHome("minigames-paid");                              // today's free game played: 15 travel cards, the player has 20
            game.ClickMenu("Jeux", "JeuMaintenanceButton");
            game.WaitFor("Bob Intro/_description  label  \"GameMaintenance/IntroPopup/AlreadyPlayedDescription\"");

            game.Click("AMPopupManager/Bob Intro/_useTcCoinsObject");                         // play with travel cards, then confirm
            game.WaitFor("ContentUILabel  label  \"GameMaintenance/IntroPopup/ConfirmationPopup/Content\"");
            game.Click("HomePopupManager/_confirmationFactory/_popupPrefab(Clone)/Action1Button");
            game.WaitFor("BobGameCreator/_bobGamePrefab(Clone)/_uiManager/_playButton  button");
            Assert.Equal("0", game.RequestsTo("/1/maintenance/bob/play").Single().Form["hadAd"]);
        }

        [Fact]
        public void J35_Bob_PaidGame_WithoutEnoughTravelCards_OffersThemAndDoesNotStart()
        {
            using var game = TestGame.AtHome("minigames-notickets");                         // 25 travel cards, the player has 20
            game.ClickMenu("Jeux", "JeuMaintenanceButton");
            game.WaitFor("AMPopupManager/Bob Intro/_useTcCoinsObject  button");

            game.Click("AMPopupManager/Bob Intro/_useTcCoinsObject");
            game.WaitFor("ContentUILabel  label  \"GameMaintenance/IntroPopup/ConfirmationPopup/Content\"");
            game.Click("HomePopupManager/_confirmationFactory/_popupPrefab(Clone)/Action1Button");
            game.WaitFor("HeaderTitleLabel  label  \"MissingResources/TravelCards/Title\"");   // the missing travel cards' offer
            game.Wait(1f);
            Assert.Contains("_confirmationFactory/_popupPrefab(Clone)/ContentLabel  label  \"MissingResources/TravelCards/Description\"", game.Show());   // stays open
            Assert.Empty(game.RequestsTo("/1/maintenance/bob/play"));
            Assert.DoesNotContain("_bobGamePrefab(Clone)", game.Show());
            game.Click("HomePopupManager/_confirmationFactory/_popupPrefab(Clone)/Action2Button");   // "no": the offer closes
            Assert.True(game.Host.Until(() => !game.Show().Contains("_confirmationFactory/_popupPrefab(Clone)/ContentLabel"), 3f), "the offer stays open");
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

        const string LuggageButton = "AMPopupManager/Shop/GiftCat/Games/Valise/NoClip/PriceButton";

        /// <summary>The game on a copy of a data folder whose news (asked per device, GET /1/news/{deviceId}/...) links to the older
        /// shop's gifts ("cadeau"), at home; the copy is removed with the game.</summary>
        sealed class GiftsNewsGame : IDisposable
        {
            public readonly TestGame Game;
            readonly string _data = Path.Combine(Path.GetTempPath(), "am-news-" + Guid.NewGuid().ToString("N"));

            public GiftsNewsGame(string dataName)
            {
                foreach (string file in Directory.GetFiles(TestGame.DataFolder(dataName), "*.json", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(_data, Path.GetRelativePath(TestGame.DataFolder(dataName), file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
                    File.Copy(file, copy);
                }
                string news = Path.Combine(_data, "1", "news", UnityEngine.SystemInfo.deviceUniqueIdentifier, "30070", "android.json");
                Directory.CreateDirectory(Path.GetDirectoryName(news)!);
                File.WriteAllText(news, "{\"status\":1,\"wordOfTheDay\":{\"id\":7,\"message\":\"A gift waits for you\",\"image\":\"\",\"link\":\"cadeau\"}}");
                Game = TestGame.AtHome(_data);
            }

            // The news's "go there" button: the older shop's gifts
            public void OpenShopGifts()
            {
                Game.Click(TestGame.HomePage + "NewsUpdater/dayNotif/buttonGo");
                Game.WaitFor("AMPopupManager/Shop/PopupTitle  label  \"Popup/PopupBoutique/Sprite/Title5\"");
            }

            public void Dispose()
            {
                Game.Dispose();
                Directory.Delete(_data, true);
            }
        }

        [Fact]
        public void J38_Luggage_OpenToday_LaunchesTheLuggageSceneAndShowsTheServersGain()
        {
            using var news = new GiftsNewsGame("minigames");
            var game = news.Game;
            Assert.True(game.Host.Until(() => GameCreator.isAvailable, 10f));          // asked once the home page is up
            Assert.Single(game.RequestsTo("/1/minigame/available"));
            news.OpenShopGifts();
            Assert.Contains(LuggageButton + "  button", game.Show());                // a click trigger only: shown as a button

            game.Click(LuggageButton);                                               // the luggage game's button: fade, then the "Valises" scene
            game.WaitFor("LuggagesGenerator/bigLuggageHandler/tableauAffichageLabel  label  \"\"");
            Assert.DoesNotContain("AMPopupManager", game.Show());                    // the main scene is left behind
            game.Click("LuggagesGenerator/Luggage12");                               // a luggage on the belt
            game.WaitFor("bigLuggageHandler/Mask/giftObject  label  \"3 WeekDays/Day\"");      // the server's gain (LGD01: days)
            Assert.Equal("Valise/BigLuggageContainer/BigLuggage/Gain1", Label(game, "LuggagesGenerator/bigLuggageHandler/messageSecretaire"));
            Assert.Equal("Valise/TableauAffichage/Label2", Label(game, "LuggagesGenerator/bigLuggageHandler/tableauAffichageLabel"));
            Assert.Single(game.RequestsTo("/1/minigame/30070"));

            game.Click("QuitMiniGameHandler/QuitButton");                                   // back: fade, then the main scene's home page
            game.WaitFor(TestGame.HomePage + "JeuxButton  button", 20f);
            Assert.DoesNotContain("LuggagesGenerator", game.Show());
            game.ClickArea("Jeux");                                                          // the main scene's popups open again
            game.WaitFor("AMPopupManager/Transition Popup/JeuxCat/");
        }

        [Fact]
        public void J38_Luggage_ClosedToday_TheShopsButtonLaunchesNothing()
        {
            using var news = new GiftsNewsGame("minigames-noluggage");
            var game = news.Game;
            game.Host.Until(() => game.RequestsTo("/1/minigame/available").Length > 0, 10f);
            game.Wait(1f);
            news.OpenShopGifts();
            Assert.False(GameCreator.isAvailable);

            game.Click(LuggageButton);
            game.Wait(2f);
            Assert.Contains("AMPopupManager/Shop/PopupTitle", game.Show());         // still in the shop
            Assert.DoesNotContain("LuggagesGenerator", game.Show());
            Assert.Empty(game.RequestsTo("/1/minigame/30070"));
        }

        [Fact]
        public void J32_OlderShopGift_IsCollectedAndGone()
        {
            using var news = new GiftsNewsGame("minigames-noluggage");                    // today's gift: 50,000 $
            var game = news.Game;
            news.OpenShopGifts();
            game.WaitFor("Shop/GiftCat/Cadeau/Cadeau/NoClip/AtelierItem/Label  label  \"50,000 $\"");

            game.Click("AMPopupManager/Shop/GiftCat/Cadeau/Timer/CollectButton");
            game.Wait(1f);
            var collect = game.RequestsTo("/1/shop/workshop/enable").Single();
            Assert.Equal("42", collect.Form["bonusId"]);
            Assert.Equal("true", collect.Form["isGiftBonus"]);
            Assert.DoesNotContain("Shop/GiftCat/Cadeau/", game.Show());                  // collected: the gift is gone
        }
    }
}
