// J25, J26, J27 and J41: the mailbox, the gazette, the home page's alliance button and the notifications of the start (unread counts on the badges,
// word of the day).
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class SocialTests
    {
        const string AllianceBadge = "AllianceNotificationBadge/BadgeCountLabel  label  ";
        const string MailBadge = "MailNotificationBadge/BadgeCountLabel  label  ";
        const string GazetteBadge = "GazetteNotificationBadge/BadgeCountLabel  label  ";

        static void LogIn(TestGame game)
        {
            game.LogIn("ada@example.com", "secret1");
            game.WaitFor("420,000 :dollars:");
        }

        [Fact]
        public void J41_Notification_ShowsTheUnreadCountsAndTheWordOfTheDay()
        {
            using var game = TestGame.Start("social");
            LogIn(game);

            game.WaitFor("Fuel prices fall by 12% this week");   // the word of the day in the reconnection popup
            string screen = game.WaitFor(MailBadge + "\"4\"");
            Assert.Contains(AllianceBadge + "\"2\"", screen);
            Assert.Contains(GazetteBadge + "\"!\"", screen);
            var notification = game.RequestsTo("/1/loading/notification");
            Assert.NotEmpty(notification);
            Assert.Equal("android", notification.Last().Query["mobileOS"]);
        }

        [Fact]
        public void J27_AllianceButton_RefreshesTheUnreadAllianceNews()
        {
            using var game = TestGame.Start("social");
            LogIn(game);
            game.WaitFor(AllianceBadge + "\"2\"");

            game.Click("AllianceButton");

            game.WaitFor(AllianceBadge + "\"5\"");
            Assert.Single(game.RequestsTo("/1/alliance/wall/unread"));
        }

        [Fact]
        public void J27_AllNewsRead_HidesTheAllianceBadge()
        {
            using var game = TestGame.Start("social-read");
            LogIn(game);
            game.WaitFor(AllianceBadge + "\"2\"");
            var badge = game.Host.Find("AllianceNotificationBadge/BadgeSpriteObject")!;
            Assert.True(badge.activeSelf);

            game.Click("AllianceButton");

            Assert.True(game.Host.Until(() => !badge.activeSelf, 10f), "the alliance badge is still shown");
            Assert.Single(game.RequestsTo("/1/alliance/wall/unread"));
        }
        [Fact]
        public void J25_MailboxButton_ListsTheSentMessagesFromTheServer()
        {
            using var game = TestGame.Start("social");
            LogIn(game);

            game.Click("MailboxButton");

            string screen = game.WaitFor("Mail/OutcomeMailCat/mailList/prefabMail/Subject  label  \"Hub sharing in Paris\"");
            Assert.Contains("Mail/OutcomeMailCat/mailList/prefabMail/Emitter  label  \"SkyBlue Airways\"", screen);
            Assert.Contains("Mail/OutcomeMailCat/mailList/prefabMail/Content  label  \"Shall we share [b]CDG[/b]?\"", screen);   // the server's HTML as NGUI markup
            Assert.Contains("Mail/OutcomeMailCat/mailList/prefabMail#1/Emitter  label  \"Nordic Wings\"", screen);
            Assert.Single(game.RequestsTo("/1/message/outcome/1"));
        }

        [Fact]
        public void J26_GazetteButton_ShowsTheHeadlinesFromTheServer()
        {
            using var game = TestGame.Start("social");
            LogIn(game);

            game.Click("GazetteButton");

            string screen = game.WaitFor("GazetteHeadlines/G_GameObject/0/_title  label  \"Pilots strike in Europe\"");
            Assert.Contains("GazetteHeadlines/G_GameObject/0/_subtitle  label  \"Flights delayed at every hub\"", screen);
            Assert.Contains("GazetteHeadlines/G_GameObject/1/_title  label  \"Oil price soars\"", screen);
            Assert.Single(game.RequestsTo("/1/gazette"));
        }
        [Fact]
        public void J26_NewArticle_IsFetchedClearsTheBadgeAndTakesTheReaction()
        {
            using var game = TestGame.Start("social");
            LogIn(game);
            game.WaitFor(GazetteBadge + "\"!\"");
            game.Click("GazetteButton");
            game.Click("GazetteManager/_newSelector");
            game.WaitFor("GazetteComingSoon/G_GameObject/0/_title  label  \"Airport tax reform\"");

            game.Click("GazetteManager/GazetteComingSoon/G_GameObject/0/_button");   // a new article: read from the server first

            string screen = game.WaitFor("GazetteComingSoon/_detail/_description  label  \"A new tax on every departing passenger.\"");
            Assert.Contains("GazetteComingSoon/_detail/G_GameObject/2/_title  label  \"Raise ticket prices\"", screen);
            Assert.Single(game.RequestsTo("/1/gazette/article/41"));
            Assert.False(game.Host.Find("GazetteNotificationBadge/BadgeSpriteObject")!.activeSelf);

            game.Click("GazetteManager/GazetteComingSoon/_detail/G_GameObject/2");
            Assert.True(game.Host.Until(() => game.Host.Find("GazetteManager/GazetteComingSoon/_detail/G_GameObject/2/_check")!.activeSelf, 10f), "the reaction is not checked");
            var choice = game.RequestsTo("/1/gazette/reactionChoice").Single();
            Assert.Equal("POST", choice.Method);
            Assert.Equal("12", choice.Form["reactionId"]);
            Assert.False(game.Host.Find("GazetteManager/GazetteComingSoon/_detail/G_GameObject/1/_check")!.activeSelf);
        }
    }
}
