// The waiting list, the account settings, the rating, the help: from the home page, by the home-page buttons.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    /// <summary>
    /// Each test starts its own game on a folder of server answers under tests/data, mostly
    /// "account", and disposes it through using. Tests that need other answers first build a copy
    /// of that folder with DataWith and delete the copy in finally.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// This is the screen-text path of the waiting list's items. Items with the same name are
        /// told apart by the #1 and #2 suffixes the assertions below use.
        /// </summary>
        const string Deliveries = "LeftOverlayPanelManager/WaitingList/G_GameObject/";

        [Fact]
        public void J39_WaitingList_ListsTheEventsAndDeliversAFinishedOne()
        {
            using var game = TestGame.AtHome("account");
            game.Click(TestGame.HomePage + "WaitingListButton");
            // WaitFor returns the screen text once it holds the given text. Each line there reads
            // path, kind and quoted label text, separated by two spaces. The label text may be a
            // key such as MenuRoot/WaitingList/Ended rather than a sentence.
            string screen = game.WaitFor("IATA training: pilots");
            Assert.Contains(Deliveries + "DeliveryItem/TitleLabel  label  \"A320 delivered to Paris\"", screen);
            Assert.Contains(Deliveries + "DeliveryItem/RemainingTimeLabel  label  \"MenuRoot/WaitingList/Ended\"", screen);
            Assert.Contains(Deliveries + "DeliveryItem#1/PriceLabel  label  \"40 :amc:\"", screen);
            Assert.Contains(Deliveries + "DeliveryItem#2/PriceLabel  label  \"500 :amc:\"", screen);

            game.Click(Deliveries + "DeliveryItem/DeliverButton");   // finished: delivered at once, free
            game.Host.Until(() => game.RequestsTo("/1/event/validate").Length > 0, 10f);
            // Until's result is not checked here. Instead Single throws if no request, or more
            // than one, reached the validate endpoint.
            var validate = game.RequestsTo("/1/event/validate").Single();
            // Form holds the posted fields. The finished delivery's id goes in eventId[] as the
            // string 11.
            Assert.Equal("11", validate.Form["eventId[]"]);
        }

        [Fact]
        public void J39_DeliveringEarlyWithoutEnoughAmCoins_OpensTheMissingResourcesPopupAndSendsNothing()
        {
            using var game = TestGame.AtHome("account");
            game.Click(TestGame.HomePage + "WaitingListButton");
            game.WaitFor("IATA training: pilots");

            game.Click(Deliveries + "DeliveryItem#2/DeliverButton");   // 500 AM coins, the airline has 150
            game.WaitFor("MissingResources/AMCoins/Description");
            // No validate request was posted, because the shortage stops the delivery at the
            // missing-resources popup.
            Assert.Empty(game.RequestsTo("/1/event/validate"));
        }

        [Fact]
        public void J40_Settings_OpensOnTheGameSettingsAndAsksBeforeLoggingOutBackToTheLaunchScreen()
        {
            using var game = TestGame.AtHome("account");
            game.Click(TestGame.HomePage + "SettingsButton");
            string screen = game.WaitFor("Options/GameSettings/_musicCheckbox/_toggleButton");
            Assert.Contains("Options/_logoutButton  button", screen);

            game.Click("Options/_logoutButton");
            // This is the prefix of the confirmation popup. The two rounds below show
            // Action2Button cancelling and Action1Button confirming.
            const string confirmation = "HomePopupManager/_confirmationFactory/_popupPrefab(Clone)/";
            game.WaitFor(confirmation + "ContentUILabel  label  \"MenuRoot/Overlay/SidePanel/Settings/Logout/Desc\"");
            game.Click(confirmation + "Action2Button");   // the player changes their mind: nothing is sent, the game goes on
            // The pause gives a logout request, if one were sent, time to be recorded before the
            // log is checked empty.
            game.Wait(1f);
            Assert.Empty(game.RequestsTo("/1/account/delete/tokens"));
            // Show returns the current screen text. The home page's waiting-list button still
            // being listed means the game stayed on the home page.
            Assert.Contains("WaitingListButton  button", game.Show());

            game.Click("Options/_logoutButton");   // this time confirmed: back to the launch screen
            game.WaitFor(confirmation + "ContentUILabel  label  \"MenuRoot/Overlay/SidePanel/Settings/Logout/Desc\"");
            game.Click(confirmation + "Action1Button");
            game.WaitFor("_launchScreenParent/_launchScreenPrefab(Clone)/_loginButton  button");
            Assert.False(StartTests.ShowsAHomeButton(game.Show()));   // the home page's buttons are hidden with it
        }

        [Fact]
        public void J44_SettingsHelp_OpensTheHelpVideoPageWithTheLanguageAndTheAccountsToken()
        {
            using var game = TestGame.AtHome("account");
            game.Click(TestGame.HomePage + "SettingsButton");
            game.WaitFor("Options/GameSettings/_helpButton");

            game.Click("Options/GameSettings/_helpButton");   // the in-app browser's page, among the addresses the game opened
            // The address carries the language name English and the token the account data gives
            // this airline.
            Assert.Contains("https://help.example/help_video/?locale=English&token=token-airline-1", UnityEngine.Application.openedURLs);
        }

        [Fact]
        public void J43_AfterABigWheelWin_ClosingTheWheelAsksWhetherThePlayerLikesTheGameThenToRateIt()
        {
            using var game = TestGame.AtHome("account");
            game.ClickMenu("Jeux", "RoueTravelcardsButton");   // the games menu's wheel button
            game.WaitFor("TC Wheel/Gain8  label  \"500 :tc:\"");
            game.Click("AMPopupManager/TC Wheel/_playParent/PlayButton");
            game.WaitFor("TC Wheel/_rewardTotal  label  \"1,500 :tc:\"", 12f);   // more than the 1,000 that makes the game ask

            game.Key("Escape");   // the back key closes the popup
            const string step1 = "RatingPopupManager/_ratingStep1Factory/_popupPrefab(Clone)/";
            game.WaitFor(step1 + "Action1Button");
            // Only the first step is shown until the player answers it.
            Assert.DoesNotContain("_ratingStep2Factory", game.Show());

            game.Click(step1 + "Action1Button");   // "I like the game"
            const string step2 = "RatingPopupManager/_ratingStep2Factory/_popupPrefab(Clone)/";
            game.WaitFor(step2 + "Action1Button");
            Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("LoveAPP"));
            Assert.False(UnityEngine.PlayerPrefs.HasKey("RatingAsked"));

            game.Click(step2 + "Action1Button");   // "Rate it": the store page; the game will not ask again
            Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("RatingAsked"));
            // The version is stored as the number 30070, the same figure the News path below uses
            // for this build.
            Assert.Equal(30070, UnityEngine.PlayerPrefs.GetInt("LastRatedVersion"));
            Assert.Contains("https://play.google.com/store/apps/details?id=com.Zendara.AirlinesManager2", UnityEngine.Application.openedURLs);

            // 51 days later on a newer version the game asks again after a big win: "I don't like it", then "write to us"
            UnityEngine.PlayerPrefs.SetString("LastRatedAskedDate", System.DateTime.UtcNow.AddDays(-51).ToString(System.Globalization.CultureInfo.InvariantCulture));
            // 30069 is one below the running build's 30070.
            UnityEngine.PlayerPrefs.SetInt("LastRatedVersion", 30069);
            game.ClickMenu("Jeux", "RoueTravelcardsButton");
            game.WaitFor("TC Wheel/_playParent/PlayButton");
            game.Click("AMPopupManager/TC Wheel/_playParent/PlayButton");
            game.WaitFor("TC Wheel/_rewardTotal  label  \"1,500 :tc:\"", 12f);
            game.Key("Escape");
            game.WaitFor(step1 + "Action2Button");
            game.Click(step1 + "Action2Button");
            const string dontLike = "RatingPopupManager/_dontLikeAppFactory/_popupPrefab(Clone)/";
            game.WaitFor(dontLike + "Action1Button");
            game.Click(dontLike + "Action1Button");   // "write to us": a mail to the support with the app's version; the popup closes
            // 3.0.70 is the dotted form of the same version stored as 30070.
            Assert.Contains(UnityEngine.Application.openedURLs, u => u.StartsWith("mailto:feedback@support.example") && u.Contains("3.0.70"));
            Assert.DoesNotContain("_dontLikeAppFactory", game.Show());
        }

        [Fact]
        public void J40_SettingsLanguage_SwitchesTheGamesLanguageAndTellsTheServer()
        {
            using var game = TestGame.AtHome("account");
            game.Click(TestGame.HomePage + "SettingsButton");
            game.WaitFor("Options/GameSettings/French/Selector/_selectButton  button");

            game.Click("Options/GameSettings/French/Selector/_selectButton");
            game.WaitFor("ContentUILabel  label  \"MenuRoot/Overlay/SidePanel/Settings/LanguageSettings/Confirmation\"");
            // The language has switched by the time the confirmation label shows. The server
            // request is awaited separately below.
            Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
            // Until returns whether the condition came true within the limit. Expecting exactly 1
            // and then 2 ties one locale update to each switch.
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/account/update/locale").Length == 1, 10f));
            // The server gets the short code fr, while LocalizationManager holds the language's
            // name, French.
            Assert.Equal("fr", game.RequestsTo("/1/account/update/locale")[0].Form["locale"]);

            game.Click("Options/GameSettings/English/Selector/_selectButton");   // and back
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/account/update/locale").Length == 2, 10f));
            Assert.Equal("en", game.RequestsTo("/1/account/update/locale")[1].Form["locale"]);
            Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
        }

        [Fact]
        public void J40_Sponsorship_FromTheNewsLink_ShowsThePlayersCodeRefusesAnEmptySponsorCodeAndSendsATypedOne()
        {
            // This is the account data plus one news file, served for this device, whose word of
            // the day links to sponsorship.
            string data = DataWith("account", (News, NewsLink("sponsorship")));
            try
            {
                // The using disposes the game at the end of the try block, before finally deletes
                // the folder it runs on.
                using var game = TestGame.AtHome(data);
                const string sponsorship = "AMPopupManager/Sponsorship/";
                game.Click(TestGame.HomePage + "NewsUpdater/dayNotif/buttonGo");   // the news's "go there": the sponsorship
                game.WaitFor(sponsorship + "promoCodeLabel  label  \"ADA-7Q2\"");   // the code the player gives friends
                // Opening the popup asks the server for the sponsorship exactly once.
                Assert.Single(game.RequestsTo("/1/account/sponsorship"));

                game.Click(sponsorship + "validateCodeButton");                      // no sponsor's code typed
                game.WaitFor(sponsorship + "labelInfoCode  label  \"Popup/PopupSponsorship/Error\"");
                // With the sponsor's input left empty, the error key shows and no coupon request
                // is posted.
                Assert.Empty(game.RequestsTo("/1/account/codeCoupon"));

                game.Type(sponsorship + "parrainCodeObject", "BOB-123");             // the sponsor's code typed in its input
                game.Click(sponsorship + "validateCodeButton");
                game.WaitFor(sponsorship + "labelInfoCode  label  \"Code accepted\"");   // the server's answer
                Assert.Equal("BOB-123", game.RequestsTo("/1/account/codeCoupon").Single().Form["codeCoupon"]);
                // Once the code is accepted, the already-sponsored notice shows in the same popup.
                Assert.Contains(sponsorship + "alreadySponserLabel  label  \"Popup/PopupSponsorship/AlreadySponsor\"", game.Show());
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void J40_CouponCode_FromTheWordOfTheDaysLink_IsSentAndTheServersAnswerShown()
        {
            // Here the word of the day comes with the loading notification answer, and its link
            // carries code=PILOT50.
            string data = DataWith("account", ("1/loading/notification.json", WordOfTheDay("code=PILOT50")));
            try
            {
                using var game = TestGame.Start(data);
                game.LogIn();
                game.WaitFor("WordOfTheDayReconnectionPopup/RootObject/_mainButtonLabel  label  \"Popup/WordOfTheDay/Button/GetGift\"");
                // Until returns false if the popup is not open within the limit, and the message
                // then names the failure.
                Assert.True(game.Host.Until(() => WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day did not open");
                // Resource requests made so far, counted before the click, so that one made by the
                // gift can be told from earlier ones.
                int resources = game.RequestsTo("/1/airline/ressources").Length;

                game.Click("WordOfTheDayReconnectionPopup/RootObject/_mainButton");   // "get the gift": the link's code sent
                game.WaitFor("PromoCodeHandlerFromScheme/InfoText  label  \"Code accepted\"");
                Assert.Equal("PILOT50", game.RequestsTo("/1/account/codeCoupon").Single().Form["codeCoupon"]);
                // A count above the one taken before the click shows that the gift's resources
                // were fetched.
                Assert.True(game.Host.Until(() => game.RequestsTo("/1/airline/ressources").Length > resources, 10f));   // the gift's resources
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void J40_CouponCode_SentWithAnExpiredToken_IsSentAgainOnTheRefreshedServerAndItsAnswerShown()
        {
            // The oauth token and ping answers are copied from the rules data rather than written
            // out here.
            string rules = TestGame.DataFolder("rules");
            // The first coupon post is answered 202 with status 0 and a token-expired message. The
            // token answers then move the game server to /refreshed, whose ping and coupon answers
            // let the code be resent there and accepted.
            string data = DataWith("account", ("1/loading/notification.json", WordOfTheDay("code=PILOT50")),
                ("POST/1/account/codeCoupon.json", "HTTP 202\n{\"status\":0,\"message\":\"token expired\"}"),
                ("POST/oauth/token.json", System.IO.File.ReadAllText(System.IO.Path.Combine(rules, "POST", "oauth", "token.json"))),
                ("oauth/token.json", System.IO.File.ReadAllText(System.IO.Path.Combine(rules, "oauth", "token.json"))),   // the refresh: gameServer {server}/refreshed
                ("refreshed/ping.json", System.IO.File.ReadAllText(System.IO.Path.Combine(rules, "refreshed", "ping.json"))),
                ("POST/refreshed/1/account/codeCoupon.json", "{\"status\":1,\"message\":\"Code accepted\"}"));
            try
            {
                using var game = TestGame.Start(data);
                game.LogIn();
                game.WaitFor("WordOfTheDayReconnectionPopup/RootObject/_mainButtonLabel  label  \"Popup/WordOfTheDay/Button/GetGift\"");
                Assert.True(game.Host.Until(() => WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day did not open");

                game.Click("WordOfTheDayReconnectionPopup/RootObject/_mainButton");   // the code sent with the expired token (202)
                game.WaitFor("PromoCodeHandlerFromScheme/InfoText  label  \"Code accepted\"");
                // Exactly one coupon post reached the refreshed server, and it carries the same
                // code as the first attempt.
                Assert.Equal("PILOT50", game.RequestsTo("/refreshed/1/account/codeCoupon").Single().Form["codeCoupon"]);
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        /// <summary>The news asked per device (GET /1/news/{deviceId}/{version}/{os}), served for this device.</summary>
        internal static string News => "1/news/" + UnityEngine.SystemInfo.deviceUniqueIdentifier + "/30070/android.json";
        /// <summary>
        /// This builds a news answer whose wordOfTheDay is a single object holding the given link.
        /// The link is put in unescaped, so it must contain no quote or backslash.
        /// </summary>
        internal static string NewsLink(string link) => "{\"status\":1,\"wordOfTheDay\":{\"id\":5,\"message\":\"Have a look\",\"image\":\"\",\"link\":\"" + link + "\"}}";
        /// <summary>
        /// This builds a loading-notification answer whose wordOfTheDay is an array of one entry,
        /// id 12, holding the link, which is also put in unescaped. The other sections are empty:
        /// no news, no unread messages, an empty sponsorship status, and wheel play not allowed.
        /// </summary>
        internal static string WordOfTheDay(string link) => "{\"status\":1,\"news\":{\"count\":0},\"messages\":{\"unread\":0},\"wordOfTheDay\":[{\"id\":12,\"message\":\"A word for you\",\"image\":\"\",\"link\":\""
            + link + "\"}],\"sponsorship\":{\"sponsorshipStatus\":{}},\"bobIsFree\":false,\"wheelTCGame\":{\"isAllowToPlay\":false,\"multiplierList\":[],\"multiplierBonus\":0}}";

        /// <summary>A copy of tests/data/&lt;name&gt; with these files added or replaced (the caller removes it): its full path names it.</summary>
        internal static string DataWith(string name, params (string path, string content)[] files)
        {
            // Each call gets a fresh folder in the temp path, named with a 32-digit GUID, so two
            // tests do not share one.
            string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "am-data-" + System.Guid.NewGuid().ToString("N"));
            // Only .json files are copied, from every subfolder, and each keeps its path relative
            // to the source. For example, 1/loading/notification.json lands at the same relative
            // path in the copy.
            foreach (string file in System.IO.Directory.GetFiles(TestGame.DataFolder(name), "*.json", System.IO.SearchOption.AllDirectories))
            {
                string copy = System.IO.Path.Combine(data, System.IO.Path.GetRelativePath(TestGame.DataFolder(name), file));
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(copy)!);
                System.IO.File.Copy(file, copy);
            }
            // The added files are written after the copy, so one whose path already exists
            // replaces the copied file, since WriteAllText overwrites.
            foreach (var (path, content) in files)
            {
                string file = System.IO.Path.Combine(data, path);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file)!);
                System.IO.File.WriteAllText(file, content);
            }
            return data;
        }

        [Fact]
        public void J44_PopupHeadersInfo_ShowsTheHelpPanelWhichLeadsToMoreHelpAndToABugReportMail()
        {
            using var game = TestGame.AtHome("account");
            game.ClickMenu("Jeux", "RoueTravelcardsButton");   // any popup (the games menu's travel-cards wheel): its header has the info button
            game.WaitFor("TC Wheel/Gain8  label  \"500 :tc:\"");

            game.Click("MenuHeaderHandler/InfoButton");
            const string help = "HomePopupManager/_helpPanelFactory/_popupPrefab(Clone)/";
            // The wheel supplies no help text, so the label shows the Info/Placeholder key.
            game.WaitFor(help + "_helpLabel  label  \"Info/Placeholder\"");      // the wheel gives no help text of its own

            game.Click(help + "_moreHelpButton");
            // The more-help page opens with lang=en for the English game.
            Assert.Contains("https://help.support-portal.example?lang=en", UnityEngine.Application.openedURLs);

            game.Click(help + "_helpPanelContent/ReportBugButton");
            game.Click(help + "_reportBugMicroPopup/Action2Button");               // without a screenshot: the player's mail app
            // The mail names the popup the bug was reported from, TC Wheel, with its space encoded
            // as %20.
            Assert.Contains(UnityEngine.Application.openedURLs, u => u.StartsWith("mailto:") && u.Contains("TC%20Wheel"));   // the screen the bug is on

            game.Click(help + "_helpPanelContent/CloseButton");   // the panel's close: gone; opened again, one tap opens the page once
            Assert.DoesNotContain("_helpPanelFactory", game.Show());
            game.Click("MenuHeaderHandler/InfoButton");
            game.WaitFor(help + "_moreHelpButton");
            game.Click(help + "_moreHelpButton");
            // The log line is counted by splitting the log on it: n openings give n+1 parts. A
            // result of 2 means one opening before the panel closed and one after it was reopened,
            // so each tap opened the page once.
            Assert.Equal(2, System.IO.File.ReadAllText(UnityEngine.Debug.logFile).Split("InAppBrowser: open https://help.support-portal.example?lang=en").Length - 1);
        }
    }
}
