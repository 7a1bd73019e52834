// The home page and its menus: each area's screen opens by clicks on the home page's buttons; the home page's
// objects start when the game shows the home page.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    /// <summary>
    /// Each test drives the game through TestGame by clicking scene objects by path and waiting for
    /// lines of its screen dump, written as "path  label  \"text\"" or "path  button", then checks
    /// the requests the game sent, with their Path, Method and Form.
    /// </summary>
    public class HomePageTests
    {
        [Fact]
        public void J41_J38_News_ShowsAfterSignInAndItsWordOfTheDayButtonLeadsToTheLuggageGame()
        {
            // The news is asked per device (GET /1/news/{deviceId}/...): the server's answer for this device, beside the mini-games' data.
            string data = AccountTests.DataWith("minigames", (AccountTests.News, "{\"status\":1,\"wordOfTheDay\":{\"id\":5,\"message\":\"Try your luck at the luggage belt\",\"image\":\"\",\"link\":\"minigame\"}}"));
            // The finally deletes the temporary folder that DataWith made, even when an assertion
            // fails; the using game inside the try is disposed before that.
            try
            {
                using var game = TestGame.Start(data);   // a folder's full path names it too
                // This second lets the launch screen send whatever it sends before the check that
                // nothing went to /news/.
                game.Wait(1f);
                Assert.DoesNotContain(game.Requests, r => r.Path.Contains("/news/"));   // the launch screen: no one signed in
                game.LogIn();
                game.WaitFor(TestGame.HomePage + "NewsUpdater/dayNotif/popupText  label  \"Try your luck at the luggage belt\"");
                // Single fails if the news was asked more than once after sign-in, as well as if
                // it was never asked.
                Assert.StartsWith("/1/news/", game.Requests.Single(r => r.Path.Contains("/news/")).Path);
                Assert.NotEmpty(game.RequestsTo("/1/airline/ressources"));   // the home page's resources and notifications too, and nothing for airline 0
                Assert.DoesNotContain(game.Requests, r => r.Path.StartsWith("/0/"));

                // Until polls for up to 10 seconds and returns false on timeout, which the Assert
                // turns into a failure.
                Assert.True(game.Host.Until(() => game.RequestsTo("/1/minigame/available").Length > 0, 10f));   // the home map asks whether the mini-game is open today
                // The request has been recorded, but the click waits another second after it.
                game.Wait(1f);
                game.Click(TestGame.HomePage + "NewsUpdater/dayNotif/buttonGo");   // "go there": the luggage mini-game's scene
                // The luggage scene's confirmation button appearing is what proves that the
                // "minigame" link left the home page.
                game.WaitFor("LuggagesGenerator/PopupConfirmation/YES  button");
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void J25_SendingWithoutASubject_IsRefusedWithTheMailboxsNoticeAndNothingIsSent()
        {
            // The test starts on the home page with the "social" data folder; no temporary copy is
            // needed because nothing in it is changed.
            using var game = TestGame.AtHome("social");
            game.Click(TestGame.HomePage + "ProfileButton");
            game.Click("Profile/_rankingButton");
            // Waiting on row 2's name before clicking its button makes sure the ranking list has
            // been filled.
            game.WaitFor("Profile/Ranking/G_GameObject/2/_name  label  \"Nordic Wings\"");
            game.Click("Profile/Ranking/G_GameObject/2/_button");
            game.WaitFor("Profile/OtherProfile/companyName  label  \"Nordic Wings\"");
            game.Click("Profile/OtherProfile/MailButton");
            game.WaitFor("Mail/WriteMailCat/SendButton");

            // Only the content is typed and the subject stays empty, which is the case this test
            // is about.
            game.Type("AMPopupManager/Mail/WriteMailCat/InputMailContent", "Shall we share CDG?");
            game.Click("AMPopupManager/Mail/WriteMailCat/SendButton");   // no subject: refused on the spot, by the mailbox's notice
            // The expected text is the notice's localisation key exactly as the label shows it.
            game.WaitFor("MessagerieNotificationHandler/tween/FailObject  label  \"Popup/PopupIncomeMessages/PanelWriteMessage/Message2\"");
            // The extra second gives a late send time to be recorded, so the empty-request check
            // below means something.
            game.Wait(1f);
            Assert.Empty(game.RequestsTo("/1/message/send"));
        }

        [Fact]
        public void J25_AMailTheServerRefuses_ShowsItsReasonAndTheFormCanBeEditedAgain()
        {
            // DataWith pairs a request path with the answer to serve, here a refusal with status 0
            // and both a message key and a full error message.
            string data = AccountTests.DataWith("social", ("POST/1/message/send.json", "{\"status\":0,\"message\":\"message.tooManyMessages\",\"fullErrorMessage\":\"Too many messages today\"}"));
            try
            {
                using var game = TestGame.AtHome(data);
                game.Click(TestGame.HomePage + "ProfileButton");
                game.Click("Profile/_rankingButton");
                game.WaitFor("Profile/Ranking/G_GameObject/2/_name  label  \"Nordic Wings\"");
                game.Click("Profile/Ranking/G_GameObject/2/_button");
                game.WaitFor("Profile/OtherProfile/companyName  label  \"Nordic Wings\"");
                game.Click("Profile/OtherProfile/MailButton");
                game.WaitFor("Mail/WriteMailCat/SendButton");

                const string write = "AMPopupManager/Mail/WriteMailCat/";
                game.Type(write + "InputSubject", "Codeshare?");
                game.Type(write + "InputMailContent", "Shall we share CDG?");
                game.Click(write + "SendButton");
                // The label shows the fullErrorMessage text, not the "message.tooManyMessages"
                // key.
                game.WaitFor("MessagerieNotificationHandler/tween/FailObject  label  \"Too many messages today\"");   // the server's reason
                // An enabled BoxCollider on the subject input is what lets it take clicks again;
                // the message is shown only when it is disabled.
                Assert.True(game.Host.Find(write + "InputSubject")!.GetComponent<UnityEngine.BoxCollider>().enabled, "the form stays locked");
                // The refused mail was sent exactly once, and no retry followed.
                Assert.Single(game.RequestsTo("/1/message/send"));
            }
            finally { System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void J40_SettingsAccountTab_OpensTheAccountManagementWithTheSignedInEmailAndSendsATypedCouponCode()
        {
            using var game = TestGame.AtHome("account");
            game.Click(TestGame.HomePage + "SettingsButton");
            game.WaitFor("Options/_accountManagementButton  button");
            game.Click("Options/_accountManagementButton");
            // WaitFor returns the screen dump it matched, so the title is checked against that
            // same screen without taking another dump.
            string screen = game.WaitFor("AMPopupManager/Account Gestion/mailAdress  label  \"ada@example.com\"");
            Assert.Contains("Account Gestion/TitleIco/Title  label  \"Popup/PopupGestionduCompte/TitleIco/Title (#1)\"", screen);

            const string coupon = "AMPopupManager/Account Gestion/AccountPage/Coupon/";
            // The exact typed code must arrive in the "codeCoupon" form field, as the last
            // assertion checks.
            game.Type(coupon + "CouponCode", "SPRING24");   // a coupon code typed and sent: the server's answer shown
            game.Click(coupon + "ValiderButton");
            game.WaitFor("Account Gestion/promoPanel/InfoText  label  \"Code accepted\"");
            Assert.Equal("SPRING24", game.RequestsTo("/1/account/codeCoupon").Single().Form["codeCoupon"]);
        }

        [Fact]
        public void J41_WordOfTheDay_ShowsAfterSignInAndItsMainButtonFollowsItsLinkAndClosesIt()
        {
            // Start is used instead of AtHome so that the word of the day has to appear as a
            // result of LogIn.
            using var game = TestGame.Start("wordoftheday");
            game.LogIn();
            game.WaitFor("WordOfTheDayReconnectionPopup/RootObject/_wordOfTheDayGrid/_textualWordOfTheDayObject/_labelContent  label  \"Spin the travel-cards wheel today\"");
            game.WaitFor("WordOfTheDayReconnectionPopup/RootObject/_mainButtonLabel  label  \"Popup/WordOfTheDay/Button/GoThere\"");
            // The popup's own IsOpen state is checked as well as its labels, because the labels
            // alone could outlast it.
            Assert.True(game.Host.Until(() => WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day did not open");

            game.Click("WordOfTheDayReconnectionPopup/RootObject/_mainButton");   // its link "minigame": the travel-cards wheel
            game.WaitFor("AMPopupManager/TC Wheel/");
            Assert.True(game.Host.Until(() => !WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day is still open");
            // The full dump is split into lines, and not one line may still sit under the popup's
            // path.
            Assert.Empty(game.Show().Split('\n').Where(l => l.StartsWith("WordOfTheDayReconnectionPopup/")));   // its texts and buttons close with it
            // "12" is the id of the entry that was shown, which is the only one marked as seen.
            Assert.Equal("12", game.RequestsTo("/1/alert/seen").Single().Form["ids"]);
        }

        [Fact]
        public void J41_WordOfTheDay_AfterAnEmptyEntry_ShowsTheNextOne()
        {
            // The notification answer is replaced with two entries: id 11 with an empty message,
            // image and link, and then id 12 with the wheel's text; the text of id 12 must be the
            // one shown.
            string data = AccountTests.DataWith("wordoftheday", ("1/loading/notification.json", "{\"status\":1,\"news\":{\"count\":0},\"messages\":{\"unread\":0},\"wordOfTheDay\":["
                + "{\"id\":11,\"message\":\"\",\"image\":\"\",\"link\":\"\"},{\"id\":12,\"message\":\"Spin the travel-cards wheel today\",\"image\":\"\",\"link\":\"minigame\"}],"
                + "\"sponsorship\":{\"sponsorshipStatus\":{}},\"bobIsFree\":false,\"wheelTCGame\":{\"isAllowToPlay\":false,\"multiplierList\":[],\"multiplierBonus\":0}}"));
            try
            {
                using var game = TestGame.Start(data);
                game.LogIn();
                game.WaitFor("WordOfTheDayReconnectionPopup/RootObject/_wordOfTheDayGrid/_textualWordOfTheDayObject/_labelContent  label  \"Spin the travel-cards wheel today\"");
                // Having the right text on screen is not enough: the popup must also count itself
                // as open, even though an empty entry came before this one.
                Assert.True(game.Host.Until(() => WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day did not open");
            }
            finally { System.IO.Directory.Delete(data, true); }
        }
    }
}
