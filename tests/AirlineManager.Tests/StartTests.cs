// The start, from the launch screen to the home page, signing in or creating a company; a refused login.
using System;
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    /// <summary>
    /// Each test starts a new game on a data folder through TestGame.Start, drives the launch
    /// screen, then checks both the screen text and the requests the server recorded.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void J01_LogIn_SendsTheCredentialsAndLeavesTheLaunchScreen()
        {
            using var game = TestGame.Start("start");
            game.WaitFor("_loginButton");
            Assert.False(ShowsAHomeButton(game.Show()));   // the home page's buttons are not there before sign-in
            game.LogIn("Ada@Example.com", "secret1");

            // The cash figure from the start data shows only once sign-in and loading have
            // finished, so it marks that the home page has been reached.
            game.WaitFor("420,000 :dollars:");
            game.Wait(1f);
            // Single with a predicate fails on zero or several POSTs, so sign-in must post its
            // credentials exactly once.
            var login = game.RequestsTo("/oauth/token").Single(r => r.Method == "POST");
            Assert.Equal("Ada@Example.com", login.Form["username"]);
            Assert.Equal("secret1", login.Form["password"]);
            Assert.Equal("password", login.Form["grant_type"]);
            Assert.Equal("30070", login.Query["version"]);
            Assert.DoesNotContain("_loginButton", game.Show());   // the launch screen is gone
        }

        /// <summary>Whether the screen lists one of the home page's own buttons (a scene root or below the menu root).</summary>
        internal static bool ShowsAHomeButton(string screen) => screen.Split('\n').Any(line => new[] { "AgendaButton", "WaitingListButton", "SettingsButton",
            "ProfileButton", "MailboxButton", "AllianceButton", "ShopPopupButton", "CashFlowButton", "GazetteButton" }.Any(b => line.StartsWith(b + "  ") || line.Contains("/" + b + "  ")));

        /// <summary>
        /// Signs in with the helper's default credentials and checks that the figures on the home
        /// page come from the start data.
        /// </summary>
        [Fact]
        public void J02_AfterLogin_LoadsTheAccountAndShowsTheHomePageFiguresFromTheServer()
        {
            using var game = TestGame.Start("start");
            game.LogIn("Ada@Example.com", "secret1");

            string screen = game.WaitFor("420,000 :dollars:");   // the reconnection popup: income since the last login
            Assert.Contains("412 / 5,000", screen);                // ranking
            Assert.Contains("\"2,310\"", screen);                 // passengers carried
            // Each loading path must have at least one recorded request carrying the access token,
            // so every request sent after login uses the token that the login returned.
            foreach (var path in new[] { "/1/loading/1", "/1/loading/2", "/1/bfa/hubs", "/1/bfa/aircraft/skin", "/1/loading/notification", "/1/airline" })
                Assert.Contains(game.Requests, r => r.Path == path && r.Query["access_token"] == "token-airline-1");
        }

        [Fact]
        public void J41_RefusedNotification_LeavesTheStartupSummaryAndTheProfile()
        {
            // The constructor reads this folder first and then falls back to the start folder, so
            // only the notification answer differs from the start data.
            using var game = TestGame.Start("notification-refused");
            game.LogIn();
            string screen = game.WaitFor("StartupNotif/CACount  label  \"+420 000$\"", 30f);   // once the loading stopped waiting for the refused notifications (18 s)
            Assert.Contains("StartupNotif/PAXCount  label  \"2 310 MenuRoot/PanelDayNotif/Left/PAX\"", screen);
            Assert.Contains("ResumeCompagnie/companyLabel  label  \"Ada\"", screen);
            // Exactly one request, so after the refusal the loading goes on to the summary and
            // profile without asking again.
            Assert.Single(game.RequestsTo("/1/loading/notification"));
        }

        [Fact]
        public void J01_EmptyEmail_ShowsTheMissingMessageAndSendsNothing()
        {
            using var game = TestGame.Start("start");
            game.LogIn("", "secret1");

            // The popup's missing-email object appears, and no token request is sent, so the check
            // on the empty field happens on the client.
            game.WaitFor("LaunchScreen/LoginPopup/MissingEmail");
            Assert.Empty(game.RequestsTo("/oauth/token"));
        }

        [Fact]
        public void J01_NewCompany_CreatesAGuestAccountAndSignsItIn()
        {
            using var game = TestGame.Start("start");
            game.WaitFor("_newCompanyButton");
            game.Click(game.PathOf("_newCompanyButton"));

            game.WaitFor("_proButton");
            // Opening the company choice fetches the server list once, and both the pro and tycoon
            // choices are listed.
            Assert.Single(game.RequestsTo("/server/list"));
            Assert.Contains("_tycoonButton", game.Show());
            game.Click(game.PathOf("_proButton"));

            game.WaitFor("420,000 :dollars:");
            Assert.NotEmpty(game.RequestsTo("/register").Single().Form["data"]);   // RegisterData, encrypted (RJ256)
            var login = game.RequestsTo("/oauth/token").Single(r => r.Method == "POST");
            // The generated guest account is then signed in with the same token request as a typed
            // login.
            Assert.EndsWith("@guestplayer.example", login.Form["username"]);
        }

        [Fact]
        public void J01_NewTycoonCompany_RegistersOnTheTycoonServer()
        {
            using var game = TestGame.Start("start");
            game.WaitFor("_newCompanyButton");
            game.Click(game.PathOf("_newCompanyButton"));
            game.WaitFor("_tycoonButton");
            game.Click(game.PathOf("_tycoonButton"));

            game.WaitFor("420,000 :dollars:");
            // The register form carries encrypted data, which is decrypted here with the matching
            // helper to read the chosen game server as JSON text.
            string data = EncryptStringSample.StringCipher.DecryptRJ256(game.RequestsTo("/register").Single().Form["data"], "REGISTER_DATA_KEY_PLACEHOLDER");
            Assert.Contains("\"gameServerId\":2", data);   // prod_tycoon_amazon in the server list
            // A single token POST after registering shows that the new account signs in only once.
            Assert.Single(game.RequestsTo("/oauth/token"), r => r.Method == "POST");
        }

        [Fact]
        public void J01_RefusedLogin_ShowsTheServersErrorOnTheLaunchScreen()
        {
            // The start-refused data rejects the token request, and the server's error message is
            // shown on the launch screen.
            using var game = TestGame.Start("start-refused");
            game.LogIn("nobody@example.com", "secret1");

            game.WaitFor("No account matches this email");
            Assert.Single(game.RequestsTo("/oauth/token"));
            // No loading request follows a refused login, so the game stays on the launch screen.
            Assert.Empty(game.RequestsTo("/1/loading/1"));
        }
    }
}
