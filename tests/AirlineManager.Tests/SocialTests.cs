// The rankings and the airline profiles (the home page's profile overlay), the mailbox, the gazette, the home page's alliance
// button and the notifications of the start (unread counts on the badges, word of the day).
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    /// <summary>
    /// Each test drives the running game through TestGame: Click and Type act on scene paths,
    /// WaitFor returns the screen dump once a line appears in it, and RequestsTo lists what the
    /// game sent to a server path. The assertions therefore check both what is shown and what was
    /// asked for.
    /// </summary>
    public class SocialTests
    {
        /// <summary>
        /// Prefix of a badge's count line in the screen dump, with the two spaces around the
        /// element kind that the dump uses; callers append the quoted count so that WaitFor matches
        /// one exact value.
        /// </summary>
        const string AllianceBadge = "AllianceNotificationBadge/BadgeSpriteObject/BadgeCountLabel  label  ";
        const string MailBadge = "MailNotificationBadge/BadgeSpriteObject/BadgeCountLabel  label  ";
        /// <summary>
        /// Unlike the other two badges, the gazette's label holds "!" rather than a number, as J41
        /// and J26 expect.
        /// </summary>
        const string GazetteBadge = "GazetteNotificationBadge/BadgeSpriteObject/BadgeCountLabel  label  ";

        [Fact]
        public void J22_Ranking_ListsTheAirlinesAndOpensACompetitorsProfile()
        {
            // The profile opens on the player's own tab; waiting for its company name makes sure
            // the profile is built before the ranking tab is tapped.
            using var game = TestGame.AtHome("social");
            game.Click(TestGame.HomePage + "ProfileButton");
            game.WaitFor("Profile/MyProfile/companyName  label  \"Sky Test Air\"");

            game.Click("Profile/_rankingButton");

            string screen = game.WaitFor("Profile/Ranking/G_GameObject/2/_name  label  \"Nordic Wings\"");
            Assert.Contains("Profile/Ranking/G_GameObject/1/_name  label  \"Aurora Jet\"", screen);
            Assert.Contains("Profile/Ranking/G_GameObject/1/_valorisationLabel  label  \"520,000,000 :dollars:\"", screen);
            // Row paths use numbers that do not run in order: row 412 holds the player's own
            // airline, far down the list yet present in the dump.
            Assert.Contains("Profile/Ranking/G_GameObject/412/_structuralProfitLabel  label  \"250,000 :dollars:\"", screen);
            Assert.True(game.Host.Find("Profile/Ranking/G_GameObject/412/_myCompanyFrame")!.activeSelf);   // my airline is framed
            Assert.False(game.Host.Find("Profile/Ranking/G_GameObject/2/_myCompanyFrame")!.activeSelf);
            // Exactly one ranking request, so opening the tab does not ask twice.
            Assert.Single(game.RequestsTo("/1/ranking"));

            game.Click("Profile/Ranking/G_GameObject/2/_button");

            game.WaitFor("Profile/OtherProfile/companyName  label  \"Nordic Wings\"");
            // The competitor's profile is asked for with its own airline id in the path, 7, while
            // the player's own requests use 1.
            Assert.Single(game.RequestsTo("/7/airline"));

            // The two components are taken before the tabs are switched, so that their Toggled
            // flags can be read directly after each tap.
            var mine = game.Host.Find("Profile/MyProfile")!.GetComponent<MyProfile>();
            var competitor = game.Host.Find("Profile/OtherProfile")!.GetComponent<OtherProfile>();
            game.Click("Profile/_profileButton");      // the profile's own tab, then the competitor's: back to the one seen last
            Assert.True(mine.Toggled && !competitor.Toggled, "the profile tab does not show my profile");
            game.Click("Profile/_competitorButton");
            Assert.True(competitor.Toggled && !mine.Toggled, "the competitor tab does not show the competitor");
            // After the round trip through the player's own tab, the competitor tab still shows
            // the last airline opened.
            Assert.Contains("Profile/OtherProfile/companyName  label  \"Nordic Wings\"", game.Show());
        }

        [Fact]
        public void J23_TycoonRanking_ListsTheSeasonsAndASeasonsRankingWithItsRewards()
        {
            // The Tycoon tab (Profile._rankingTycoonButton) shows in a Tycoon game only (API_AM_Info.IsSpeed), which a registration sets:
            // a new company in Tycoon mode.
            using var game = TestGame.Start("social");
            // Registration path: a new company, then Tycoon mode. The starting cash appearing
            // confirms the company exists before the home page is awaited.
            game.WaitFor("_newCompanyButton");
            game.Click(game.PathOf("_newCompanyButton"));
            game.WaitFor("_tycoonButton");
            game.Click(game.PathOf("_tycoonButton"));
            game.WaitFor("420,000 :dollars:");
            game.WaitFor(TestGame.HomePage + "AvionsButton");
            // The word of the day opens over the new home page and has to be closed before the
            // profile button can be tapped.
            game.CloseWordOfTheDay();
            game.Click(TestGame.HomePage + "ProfileButton");
            // The tab is waited for as a button line because it only exists once the registration
            // has made this a Tycoon game.
            game.WaitFor("Profile/_rankingTycoonButton  button");
            game.Click("Profile/_rankingTycoonButton");

            const string seasons = "Profile/TycoonRankCat/_seasonsListPage/G_GameObject/";
            // Season rows: row 0 is season 3, ranked 5th and paid 40 tc, and row 1 is a season
            // without participation.
            string screen = game.WaitFor(seasons + "0/_rank  label  \"5\"");
            Assert.Contains(seasons + "0/_tc  label  \"40 :tc:\"", screen);
            Assert.Contains(seasons + "1/_noParticipationMessage  label  \"You did not take part in this season\"", screen);   // season 2: not taken part
            Assert.DoesNotContain("Profile/TycoonRankCat/_rankingPage/SeasonRewardsButton", screen);   // the ranking page is hidden until a season opens it

            game.Click(seasons + "0/_goToRanking");   // season 3's ranking

            // season 3's standings, not the current season's that the same path answers without ?season (Nordic Wings first there)
            const string ranking = "Profile/TycoonRankCat/_rankingPage/G_GameObject/";
            // Waiting on a name at row 4 checks the order of the requested season's standings,
            // which differs from the current season's order.
            screen = game.WaitFor(ranking + "4/_name  label  \"Nordic Wings\"");
            // Reward prefabs sit in the same grid as the standings; the "#1" suffix marks the
            // second instance of the prefab.
            Assert.Contains(ranking + "_rewardPrefab/_badgeName  label  \"Tycoon of the season\"", screen);   // rank 1's prize
            Assert.Contains(ranking + "_rewardPrefab#1/_badgeName  label  \"Top ten\"", screen);              // ranks 4 to 10
            Assert.Contains(ranking + "5/_valorisationLabel  label  \"61,000,000 :dollars:\"", screen);
            // The season is sent as a query parameter on the same path. Single also shows that the
            // current season's ranking was not fetched as well.
            Assert.Equal("3", game.RequestsTo("/1/ranking/tycoon").Single().Query["season"]);

            game.Click("Profile/TycoonRankCat/_rankingPage/SeasonRewardsButton");

            // The rewards page is filled from /ranking/tycoon/1. Row 0 pays 200 tc and row 3 is
            // the "Top ten" badge.
            screen = game.WaitFor("Profile/TycoonRankCat/_rewardsPage/G_GameObject/3/_badgeName  label  \"Top ten\"");
            Assert.Contains("Profile/TycoonRankCat/_rewardsPage/G_GameObject/0/_tc  label  \"200 :tc:\"", screen);
            // The season chosen on the seasons list, 3, carries over to the rewards request.
            Assert.Equal("3", game.RequestsTo("/1/ranking/tycoon/1").Single().Query["season"]);
        }

        [Fact]
        public void J24_Profiles_ShowMineAndAnotherAndReportIt()
        {
            using var game = TestGame.AtHome("social");

            game.Click(TestGame.HomePage + "ProfileButton");

            // The alliance name, the valorisation and the passenger demand gauge arrive with the
            // profile itself.
            string screen = game.WaitFor("Profile/MyProfile/allianceName  label  \"Star Club\"");
            Assert.Contains("Profile/MyProfile/valorization  label  \"48,000,000 :dollars:\"", screen);
            Assert.Contains("Profile/MyProfile/_paxDemand/GaugeLabel  label  \"3% / 5%\"", screen);
            // The fleet grid is waited for on its own instead of being checked in the dump above,
            // because its planes can appear after the other labels.
            game.WaitFor("Profile/MyProfile/G_GameObject#1/planePrefab#1/_model  label  \"B737\"");
            game.Click("Profile/_rankingButton");
            game.WaitFor("Profile/Ranking/G_GameObject/2/_name  label  \"Nordic Wings\"");
            game.Click("Profile/Ranking/G_GameObject/2/_button");
            screen = game.WaitFor("Profile/OtherProfile/companyName  label  \"Nordic Wings\"");
            // A competitor outside any alliance shows "-" instead of an empty label.
            Assert.Contains("Profile/OtherProfile/allianceName  label  \"-\"", screen);   // in no alliance
            Assert.Contains("ResumeCompagnie/companyLabel  label  \"Ada\"", screen);   // my home page keeps my CEO's name
            Assert.Equal((3, 2), (API_AM_Info._id_alliance, API_AM_Info.NbStars));     // and my alliance and stars stay mine
            // The report toggler is held as a component so its state can be compared before and
            // after reporting: enabled at first, disabled once the report has been answered.
            var report = game.Host.Find("Profile/OtherProfile/_reportToggler")!.GetComponent<UIElementToggler>();
            Assert.True(report.IsEnabled);

            // Tapping the toggler's collider opens the report popup from the home popup manager's
            // factory. The Reason3 label is awaited so the checkbox exists before it is ticked.
            game.Click("Profile/OtherProfile/_reportToggler/_collider");
            const string popup = "HomePopupManager/_reportPlayerPopupFactory/_popupPrefab(Clone)/";
            game.WaitFor(popup + "Reason3/label  label  \"Cheating\"");
            game.Click(popup + "Reason3/Checkbox");
            game.Click(popup + "Action1Button");

            // The report is sent asynchronously, so the test polls for up to 10 seconds. The form
            // then carries every reason as "1" or "0", and only the ticked one is "1".
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/airline/7/report").Length > 0, 10f), "no report sent");
            var sent = game.RequestsTo("/1/airline/7/report").Single();
            Assert.Equal("POST", sent.Method);
            Assert.Equal("1", sent.Form["reason3"]);
            Assert.Equal("0", sent.Form["reason1"]);
            // This is polled too, because the button is only disabled after the server's answer.
            Assert.True(game.Host.Until(() => !report.IsEnabled, 10f), "the report button is still enabled after reporting");

            game.Click("Profile/OtherProfile/MailButton");   // a message to him: the mailbox's writing page, addressed to his airline
            const string write = "AMPopupManager/Mail/WriteMailCat/";
            game.WaitFor(write + "DestinataireInput  input  \"[7] Bjorn (Nordic Wings)\"");   // addressed to him
            game.Type(write + "InputSubject", "Codeshare?");
            game.Type(write + "InputMailContent", "Shall we share Oslo?");
            game.Click(write + "SendButton");
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/message/send").Length > 0, 10f), "no message sent");
            var message = game.RequestsTo("/1/message/send").Single();
            // The recipient id comes from the profile that was opened, not from anything typed.
            Assert.Equal("7", message.Form["recipientId"]);
            Assert.Equal("Codeshare?", message.Form["subject"]);
        }

        [Fact]
        public void J24_AnotherAirlinesProfile_LeavesMySecretaryPicture()
        {
            using var game = TestGame.AtHome("social");
            // A secretary picture is built by hand with a 1x1 texture already assigned, as the
            // picture a screen shows. Opening another airline's profile must leave that texture in
            // place.
            var secretary = new UnityEngine.GameObject("Secretary");   // a screen's secretary picture, as its scene holds it
            var texture = secretary.AddComponent<UITexture>();
            secretary.AddComponent<SecretaryPicture>().SDSubFolderPath = "Secretary";
            var mine = new UnityEngine.Texture2D(1, 1);
            texture.mainTexture = mine;

            game.Click(TestGame.HomePage + "ProfileButton");
            game.Click("Profile/_rankingButton");
            game.WaitFor("Profile/Ranking/G_GameObject/2/_name  label  \"Nordic Wings\"");
            game.Click("Profile/Ranking/G_GameObject/2/_button");
            game.WaitFor("Profile/OtherProfile/companyName  label  \"Nordic Wings\"");
            // The short wait gives the profile a few frames to run before the texture is compared.
            game.Wait(0.2f);

            // Assert.Same requires the very same texture object, not just an equal one.
            Assert.Same(mine, texture.mainTexture);
        }

        [Fact]
        public void J24_ASecondReport_SendsItsOwnReasonAndARefusalShowsTheServersReason()
        {
            using var game = TestGame.AtHome("social");
            const string popup = "HomePopupManager/_reportPlayerPopupFactory/_popupPrefab(Clone)/";
            game.Click(TestGame.HomePage + "ProfileButton");
            // Two airlines are reported in turn, each with its rank row, name, airline id and
            // checkbox. The first report ticks Reason3 and the second Reason1, so the second form
            // shows whether the first report's choice carried over.
            foreach (var (rank, name, id, reason) in new[] { ("2", "Nordic Wings", "7", "Reason3"), ("1", "Aurora Jet", "9", "Reason1") })
            {
                game.Click("Profile/_rankingButton");
                game.WaitFor("Profile/Ranking/G_GameObject/" + rank + "/_name  label  \"" + name + "\"");
                game.Click("Profile/Ranking/G_GameObject/" + rank + "/_button");
                game.WaitFor("Profile/OtherProfile/companyName  label  \"" + name + "\"");
                game.Click("Profile/OtherProfile/_reportToggler/_collider");
                // The Reason1 label is awaited each time so the freshly built popup is ready
                // before its checkbox is ticked.
                game.WaitFor(popup + "Reason1/label  label  \"Offensive airline name\"");
                game.Click(popup + reason + "/Checkbox");
                game.Click(popup + "Action1Button");
                Assert.True(game.Host.Until(() => game.RequestsTo("/1/airline/" + id + "/report").Length > 0, 10f), "no report sent");
                // Half a second lets each answer be handled before the next report or the final
                // checks.
                game.Wait(0.5f);
            }

            // The server refuses the second report, and its own message text appears in the error
            // popup.
            game.WaitFor("You have already reported an airline today");   // the second one refused: the error popup
            var second = game.RequestsTo("/1/airline/9/report").Single().Form;
            Assert.Equal(("1", "0"), (second["reason1"], second["reason3"]));   // its own reason, not the first report's
            // After a refusal the report button stays enabled, unlike after the accepted report in
            // J24_Profiles_ShowMineAndAnotherAndReportIt.
            Assert.True(game.Host.Find("Profile/OtherProfile/_reportToggler")!.GetComponent<UIElementToggler>().IsEnabled);
        }

        // A competitor's profile that the server refuses shows the server's reason, my home page unchanged
        [Fact]
        public void J24_RefusedProfile_ShowsTheServersReason()
        {
            using var game = TestGame.AtHome("social");
            game.Click(TestGame.HomePage + "ProfileButton");
            game.Click("Profile/_rankingButton");
            // Row 3 is an airline whose profile the server refuses. Its id, 5, appears in the
            // request path checked below.
            game.WaitFor("Profile/Ranking/G_GameObject/3/_name  label  \"Closed Air\"");
            game.Click("Profile/Ranking/G_GameObject/3/_button");
            string screen = game.WaitFor("This airline has been closed");   // the error popup
            Assert.Contains("ResumeCompagnie/companyLabel  label  \"Ada\"", screen);
            // A single request means a refused profile is not asked for again.
            Assert.Single(game.RequestsTo("/5/airline"));
        }

        [Fact]
        public void J41_Notification_ShowsTheUnreadCountsAndTheWordOfTheDay()
        {
            // Start plus LogIn, rather than AtHome, lets the start notifications and the word of
            // the day be observed as they arrive.
            using var game = TestGame.Start("social");
            game.LogIn();
            game.WaitFor("Fuel prices fall by 12% this week");   // the word of the day in the popup that opens over the home page
            // The mail badge is filled from the same start notifications that bring the word of
            // the day.
            string screen = game.WaitFor(MailBadge + "\"4\"");
            Assert.Single(screen.Split('\n'), l => l.Contains("Fuel prices fall by 12% this week"));   // once in its grid
            Assert.Contains(AllianceBadge + "\"2\"", screen);
            Assert.Contains(GazetteBadge + "\"!\"", screen);
            var notification = game.RequestsTo("/1/loading/notification");
            Assert.NotEmpty(notification);
            // The notification request names the platform in mobileOS. The last request is checked
            // because more than one may have been sent.
            Assert.Equal("android", notification.Last().Query["mobileOS"]);
            // A single close-button line shows the word of the day was opened only once.
            Assert.Single(screen.Split('\n'), l => l.StartsWith("WordOfTheDayReconnectionPopup/RootObject/CloseWidget  button"));
            game.CloseWordOfTheDay();
            game.Wait(0.5f);
            Assert.Single(game.RequestsTo("/1/alert/seen"));   // one tap on its close: one "seen"
        }

        [Fact]
        public void J41_GazetteLinks_OfTheWordOfTheDayAndOfTheNews_OpenTheGazette()
        {
            // DataWith returns a data folder based on "social" with two answers replaced: a word
            // of the day linking to the gazette, and news linking to it too. The folder is deleted
            // in finally whether the test passes or not.
            string data = AccountTests.DataWith("social", ("1/loading/notification.json", AccountTests.WordOfTheDay("gazette")), (AccountTests.News, AccountTests.NewsLink("gazette")));
            try
            {
                using var game = TestGame.Start(data);
                game.LogIn();
                game.WaitFor("WordOfTheDayReconnectionPopup/RootObject/_mainButtonLabel  label  \"Popup/WordOfTheDay/Button/GoThere\"");
                // The button label being present does not prove the popup is open, so IsOpen is
                // polled for up to 3 seconds.
                Assert.True(game.Host.Until(() => WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day did not open");

                game.Click("WordOfTheDayReconnectionPopup/RootObject/_mainButton");   // the word of the day's "go there": the gazette's headlines
                string screen = game.WaitFor("Article Title  label  \"Pilots strike in Europe\"");
                Assert.Contains(screen.Split('\n'), l => l.StartsWith("AMPopupManager/Gazette/") && l.EndsWith("Article SubTitle  label  \"Flights delayed at every hub\""));
                Assert.Single(game.RequestsTo("/1/gazette"));

                // The one-second wait lets the gazette close before the news button on the home
                // page is tapped.
                game.Click("AMPopupManager/Gazette/Close");
                game.Wait(1f);
                game.Click(TestGame.HomePage + "NewsUpdater/dayNotif/buttonGo");   // the news's "go there"
                // Opening the gazette from the news makes a new request, so the count has to reach
                // two.
                Assert.True(game.Host.Until(() => game.RequestsTo("/1/gazette").Length == 2, 10f), "the news's link did not open the gazette");
                game.WaitFor("Article Title  label  \"Pilots strike in Europe\"");
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        // The word of the day's link opens the older gazette; its coming article, new to the player, is asked for on its button.
        static void TapTheGazettesNewArticle(TestGame game)
        {
            game.LogIn();
            game.WaitFor("WordOfTheDayReconnectionPopup/RootObject/_mainButtonLabel  label  \"Popup/WordOfTheDay/Button/GoThere\"");
            Assert.True(game.Host.Until(() => WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day did not open");
            game.Click("WordOfTheDayReconnectionPopup/RootObject/_mainButton");
            game.WaitFor("Article Title  label  \"Pilots strike in Europe\"");
            game.Click("AMPopupManager/Gazette/buttonAVenir");
            // This tap asks for article 41. The poll expects exactly one request for it, not zero
            // or a repeat.
            game.Click(GazetteNewArticleButton);
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/gazette/article/41").Length == 1, 10f), "the article was not asked for");
            // The wait lets the article's answer, whether success or failure, be handled before
            // callers tap the button again.
            game.Wait(1f);
        }

        /// <summary>
        /// Path of the coming article's "see more" button; the helper taps it first and the tests
        /// tap it again.
        /// </summary>
        const string GazetteNewArticleButton = "AMPopupManager/Gazette/articleAVenir/articlePrefab/VoirPlusButton";

        [Fact]
        public void J41_GazetteNewArticle_ThatFailedToLoad_IsAskedAgainOnItsButton()
        {
            // The article's answer file starts with "HTTP 500", so the first request fails. A
            // second tap must then ask again, bringing the count to two.
            string data = AccountTests.DataWith("social", ("1/loading/notification.json", AccountTests.WordOfTheDay("gazette")), ("1/gazette/article/41.json", "HTTP 500\n{}"));
            try
            {
                using var game = TestGame.Start(data);
                TapTheGazettesNewArticle(game);   // the server fails
                game.Click(GazetteNewArticleButton);
                Assert.True(game.Host.Until(() => game.RequestsTo("/1/gazette/article/41").Length == 2, 10f), "the article was not asked again");
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void J41_GazetteNewArticle_WithoutReactions_IsAskedOnceThenClosesOnItsButton()
        {
            // An answer with an empty reactions list and no selected reaction, so the article can
            // open without any reactions to show.
            const string article = "{\"status\":1,\"article\":{\"id\":41,\"title\":\"Airport tax reform\",\"description\":\"A new tax on every departing passenger.\",\"reactions\":[],\"selectedReactionId\":0}}";
            string data = AccountTests.DataWith("social", ("1/loading/notification.json", AccountTests.WordOfTheDay("gazette")), ("1/gazette/article/41.json", article));
            try
            {
                using var game = TestGame.Start(data);
                TapTheGazettesNewArticle(game);
                // The label ends in "-" while the article is open and "+" once the button has
                // closed it.
                game.WaitFor(GazetteNewArticleButton + "/Label  label  \"Prefab/Article/VoirPlusButton/Label -\"");
                game.Click(GazetteNewArticleButton);
                game.WaitFor(GazetteNewArticleButton + "/Label  label  \"Prefab/Article/VoirPlusButton/Label +\"");
                game.Wait(1f);
                // A single request shows that closing the article did not ask the server again.
                Assert.Single(game.RequestsTo("/1/gazette/article/41"));
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void J27_AllianceButton_RefreshesTheUnreadAllianceNews()
        {
            using var game = TestGame.AtHome("social");
            // The start notifications give the alliance badge 2. The alliance button then asks
            // /alliance/wall/unread and the badge shows 5.
            game.WaitFor(AllianceBadge + "\"2\"");

            game.Click(TestGame.HomePage + "AllianceButton");

            game.WaitFor(AllianceBadge + "\"5\"");
            Assert.Single(game.RequestsTo("/1/alliance/wall/unread"));
        }

        [Fact]
        public void J27_AllNewsRead_HidesTheAllianceBadge()
        {
            // With the "social-read" data, the unread-news answer after the tap leaves the badge
            // object hidden rather than showing a count.
            using var game = TestGame.AtHome("social-read");
            game.WaitFor(AllianceBadge + "\"2\"");
            var badge = game.Host.Find("AllianceNotificationBadge/BadgeSpriteObject")!;
            Assert.True(badge.activeSelf);

            game.Click(TestGame.HomePage + "AllianceButton");

            Assert.True(game.Host.Until(() => !badge.activeSelf, 10f), "the alliance badge is still shown");
            Assert.Single(game.RequestsTo("/1/alliance/wall/unread"));
        }
        [Fact]
        public void J25_MailboxButton_ListsTheSentMessagesFromTheServer()
        {
            using var game = TestGame.AtHome("social");

            game.Click(TestGame.HomePage + "MailboxButton");

            string screen = game.WaitFor("Mail/OutcomeMailCat/mailList/prefabMail/Subject  label  \"Hub sharing in Paris\"");
            Assert.Contains("Mail/OutcomeMailCat/mailList/prefabMail/Emitter  label  \"SkyBlue Airways\"", screen);
            Assert.Contains("Mail/OutcomeMailCat/mailList/prefabMail/Content  label  \"Shall we share [b]CDG[/b]?\"", screen);   // the server's HTML as NGUI markup
            Assert.Contains("Mail/OutcomeMailCat/mailList/prefabMail#1/Emitter  label  \"Nordic Wings\"", screen);
            // Only the first page of sent messages is requested, its page number being the last
            // path segment.
            Assert.Single(game.RequestsTo("/1/message/outcome/1"));

            game.Click("AMPopupManager/Mail/WriteButton");   // the mailbox's writing category, instead of the sent messages
            Assert.True(game.Host.Find("AMPopupManager/Mail/WriteMailCat")!.GetComponent<WriteMailCat>().isActive, "the writing category is not shown");
            Assert.False(game.Host.Find("AMPopupManager/Mail/OutcomeMailCat")!.GetComponent<OutcomeMailCat>().isActive);

            const string write = "AMPopupManager/Mail/WriteMailCat/";
            // The letters typed are sent in the autocomplete path, exactly once. Each proposal is
            // a row named after its airline.
            game.Type(write + "DestinataireInput", "Aur");   // the recipient's first letters: the airlines proposed
            game.WaitFor(write + "PanelListDestinataire/Aurora Jet/labelUser  label  \"Aurora Jet\"");
            const string row = write + "PanelListDestinataire/Aurora Jet";
            Assert.Equal(1, game.RequestsTo("/1/message/autocomplete/Aur").Length);
            game.Click(row);                                  // the proposal chosen, then confirmed
            game.Click(row + "/ValidateButton");
            // Once validated, the input shows the chosen airline's full name instead of the typed
            // letters.
            Assert.Contains(write + "DestinataireInput  input  \"Aurora Jet\"", game.Show());
            game.Type(write + "InputSubject", "Codeshare?");
            game.Type(write + "InputMailContent", "Shall we share Oslo?");
            game.Click(write + "SendButton");
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/message/send").Length > 0, 10f), "no message sent");
            // The send form carries the chosen airline's id, 9, rather than any name.
            Assert.Equal("9", game.RequestsTo("/1/message/send").Single().Form["recipientId"]);
        }

        [Fact]
        public void J26_GazetteButton_ShowsTheHeadlinesFromTheServer()
        {
            using var game = TestGame.AtHome("social");

            game.Click(TestGame.HomePage + "GazetteButton");

            // Headline rows are numbered from 0, and each row carries a title and a subtitle.
            string screen = game.WaitFor("GazetteHeadlines/G_GameObject/0/_title  label  \"Pilots strike in Europe\"");
            Assert.Contains("GazetteHeadlines/G_GameObject/0/_subtitle  label  \"Flights delayed at every hub\"", screen);
            Assert.Contains("GazetteHeadlines/G_GameObject/1/_title  label  \"Oil price soars\"", screen);
            Assert.Single(game.RequestsTo("/1/gazette"));
        }
        [Fact]
        public void J26_NewArticle_IsFetchedClearsTheBadgeAndTakesTheReaction()
        {
            using var game = TestGame.AtHome("social");
            // The "!" badge is shown before the gazette opens, so its later absence is the
            // article's doing.
            game.WaitFor(GazetteBadge + "\"!\"");
            game.Click(TestGame.HomePage + "GazetteButton");
            // The new selector switches the gazette to its coming articles, where the article is
            // listed before it has been read.
            game.Click("GazetteManager/_newSelector");
            game.WaitFor("GazetteComingSoon/G_GameObject/0/_title  label  \"Airport tax reform\"");

            game.Click("GazetteManager/GazetteComingSoon/G_GameObject/0/_button");   // a new article: read from the server first

            string screen = game.WaitFor("GazetteComingSoon/_detail/_description  label  \"A new tax on every departing passenger.\"");
            Assert.Contains("GazetteComingSoon/_detail/G_GameObject/2/_title  label  \"Raise ticket prices\"", screen);
            Assert.Single(game.RequestsTo("/1/gazette/article/41"));
            Assert.DoesNotContain(GazetteBadge, screen);   // the badge and its "!" hidden

            // Tapping reaction row 2 sends reactionId 12, so the row index and the reaction id are
            // not the same value.
            game.Click("GazetteManager/GazetteComingSoon/_detail/G_GameObject/2");
            Assert.True(game.Host.Until(() => game.Host.Find("GazetteManager/GazetteComingSoon/_detail/G_GameObject/2/_check")!.activeSelf, 10f), "the reaction is not checked");
            var choice = game.RequestsTo("/1/gazette/reactionChoice").Single();
            Assert.Equal("POST", choice.Method);
            Assert.Equal("12", choice.Form["reactionId"]);
            // Only the chosen reaction shows its check; the one in row 1 stays unchecked.
            Assert.False(game.Host.Find("GazetteManager/GazetteComingSoon/_detail/G_GameObject/1/_check")!.activeSelf);
            game.WaitFor("InGameNotifHandler/tween/SuccessObject  label  \"InGameNotification/GAZETTE/Success\"");
            // The success banner has to leave the dump once it hides, so the test polls until no
            // InGameNotifHandler line remains.
            Assert.True(game.Host.Until(() => !game.Show().Contains("InGameNotifHandler/"), 10f), "the success banner stays after it hides");
        }

        // The profile's small map of the airline's lines opens the big map; the big map is hidden until then
        [Fact]
        public void J09_ProfileMap_OpensTheBigMapOfTheAirlinesLines()
        {
            using var game = TestGame.AtHome("social");
            game.Click(TestGame.HomePage + "ProfileButton");
            string screen = game.WaitFor("Profile/MyProfile/companyName  label  \"Sky Test Air\"");
            const string bigMap = "HomePopupManager/_bigMapPopupFactory/_popupPrefab(Clone)/";
            Assert.DoesNotContain(bigMap, screen);

            // Tapping the small earth map opens the big map from the home popup manager's factory.
            game.Click("Profile/MyProfile/earthMap");
            game.WaitFor(bigMap + "CloseWidget");
            Assert.False(game.Host.Find("Profile/MyProfile/linesHandler")!.activeSelf);   // the small map's lines give way to the big one's

            game.Click(bigMap + "CloseWidget");
            // Closing the big map must both remove the popup and turn the small map's lines back
            // on, and one poll checks both within 5 seconds.
            Assert.True(game.Host.Until(() => !game.Show().Contains(bigMap) && game.Host.Find("Profile/MyProfile/linesHandler")!.activeSelf, 5f), "the big map is still open");
        }
    }
}
