// J39 waiting list, J40 account settings, J43 rating, J44 help: from the home page, by the home-page buttons.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class AccountTests
    {
        const string Deliveries = "LeftOverlayPanelManager/WaitingList/G_GameObject/";

        static TestGame LogIn()
        {
            var game = TestGame.Start("account");
            game.LogIn("ada@example.com", "secret1");
            game.WaitFor("420,000 :dollars:");
            return game;
        }

        [Fact]
        public void J39_WaitingList_ListsTheEventsAndDeliversAFinishedOne()
        {
            using var game = LogIn();
            game.Click("WaitingListButton");
            string screen = game.WaitFor("IATA training: pilots");
            Assert.Contains(Deliveries + "DeliveryItem/TitleLabel  label  \"A320 delivered to Paris\"", screen);
            Assert.Contains(Deliveries + "DeliveryItem/RemainingTimeLabel  label  \"MenuRoot/WaitingList/Ended\"", screen);
            Assert.Contains(Deliveries + "DeliveryItem#1/PriceLabel  label  \"40 :amc:\"", screen);
            Assert.Contains(Deliveries + "DeliveryItem#2/PriceLabel  label  \"500 :amc:\"", screen);

            game.Click(Deliveries + "DeliveryItem/DeliverButton");   // finished: delivered at once, free
            game.Host.Until(() => game.RequestsTo("/1/event/validate").Length > 0, 10f);
            var validate = game.RequestsTo("/1/event/validate").Single();
            Assert.Equal("11", validate.Form["eventId[]"]);
        }

        [Fact]
        public void J39_DeliveringEarlyWithoutEnoughAmCoins_OpensTheMissingResourcesPopupAndSendsNothing()
        {
            using var game = LogIn();
            game.Click("WaitingListButton");
            game.WaitFor("IATA training: pilots");

            game.Click(Deliveries + "DeliveryItem#2/DeliverButton");   // 500 AM coins, the airline has 150
            game.WaitFor("MissingResources/AMCoins/Description");
            Assert.Empty(game.RequestsTo("/1/event/validate"));
        }

        [Fact]
        public void J40_Settings_OpensOnTheGameSettingsAndAsksBeforeLoggingOut()
        {
            using var game = LogIn();
            game.Click("SettingsButton");
            string screen = game.WaitFor("Options/GameSettings/_musicCheckbox/_toggleButton");
            Assert.Contains("Options/_logoutButton  button", screen);

            game.Click("Options/_logoutButton");
            const string confirmation = "HomePopupManager/_confirmationFactory/_popupPrefab(Clone)/";
            game.WaitFor(confirmation + "ContentUILabel  label  \"MenuRoot/Overlay/SidePanel/Settings/Logout/Desc\"");
            game.Click(confirmation + "Action2Button");   // the player changes their mind: nothing is sent, the game goes on
            game.Wait(1f);
            Assert.Empty(game.RequestsTo("/1/account/delete/tokens"));
            Assert.Contains("WaitingListButton  button", game.Show());
        }

        [Fact]
        public void J44_SettingsHelp_OpensTheHelpVideoPageWithTheLanguageAndTheAccountsToken()
        {
            using var game = LogIn();
            game.Click("SettingsButton");
            game.WaitFor("Options/GameSettings/_helpButton");

            game.Click("Options/GameSettings/_helpButton");
            // The in-app browser stand-in keeps no page on screen; it logs the page the game asked for.
            string log = System.IO.File.ReadAllText(UnityEngine.Debug.logFile);
            Assert.Contains("InAppBrowser: open https://help.example/help_video/?locale=English&token=token-airline-1", log);
        }

        [Fact]
        public void J43_AfterABigWheelWin_ClosingTheWheelAsksWhetherThePlayerLikesTheGameThenToRateIt()
        {
            using var game = LogIn();
            NetworkTests.OpenPopupAsItsButtonDoes(game, () => PopupOpener.OpenTCWheel(false, false));   // the games menu's wheel button
            game.WaitFor("TC Wheel/Gain8  label  \"500 :tc:\"");
            game.Send("AMPopupManager/TC Wheel", "Play");
            game.WaitFor("TC Wheel/_rewardTotal  label  \"1,500 :tc:\"", 12f);   // more than the 1,000 that makes the game ask

            game.Key("Escape");   // the back key closes the popup
            const string step1 = "RatingPopupManager/_ratingStep1Factory/_popupPrefab(Clone)/";
            game.WaitFor(step1 + "Action1Button");
            Assert.DoesNotContain("_ratingStep2Factory", game.Show());

            game.Click(step1 + "Action1Button");   // "I like the game"
            const string step2 = "RatingPopupManager/_ratingStep2Factory/_popupPrefab(Clone)/";
            game.WaitFor(step2 + "Action1Button");
            Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("LoveAPP"));
            Assert.False(UnityEngine.PlayerPrefs.HasKey("RatingAsked"));

            game.Click(step2 + "Action1Button");   // "Rate it": the store page; the game will not ask again
            Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("RatingAsked"));
            Assert.Equal(30070, UnityEngine.PlayerPrefs.GetInt("LastRatedVersion"));
            Assert.Contains("https://play.google.com/store/apps/details?id=com.Zendara.AirlinesManager2", UnityEngine.Application.openedURLs);
        }
    }
}
