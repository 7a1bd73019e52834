// Issues 7 and 8: the shared rules of the API layer and the popups, on the running game after logging in: an expired token
// (202) is refreshed and the request replayed, an error answer reaches the failure events and the connection-error popup
// whose retry replays the request, and the back key closes the open popup before anything else.
using System;
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class SharedRulesTests
    {
        static string PathOf(TestGame game, string name)
        {
            string? line = game.Show().Split('\n').FirstOrDefault(l => l.Split("  ")[0].EndsWith("/" + name) || l.Split("  ")[0] == name);
            Assert.True(line != null, name + " not on the screen:\n" + game.Show());
            return line!.Split("  ")[0];
        }

        // Logs in like StartTests and waits for the home page
        static TestGame StartAtHome()
        {
            var game = TestGame.Start("rules");
            game.WaitFor("_loginButton");
            game.Click(PathOf(game, "_loginButton"));
            game.Type(PathOf(game, "mailInput"), "Ada@Example.com");
            game.Type(PathOf(game, "passwordInput"), "secret1");
            game.Click(PathOf(game, "loginButton"));
            game.WaitFor("420,000 :dollars:");
            return game;
        }

        [Fact]
        public void ExpiredToken_IsRefreshedAndTheRequestReplayedOnTheRefreshedServer()
        {
            using var game = StartAtHome();
            APIJSON.RANKINGTYCOONSEASON.RankingResult? result = null;
            AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished += r => result = r;

            AM.API.RankingTycoonSeason.RequestRankingTycoonSeason();   // answered 202: the token expired

            Assert.True(game.Host.Until(() => result != null, 10f), "no result:\n" + string.Join("\n", game.Requests));
            Assert.Equal("Season 4", result!.ranking.name);
            var expired = game.RequestsTo("/1/ranking/tycoon").Single();
            Assert.Equal(202, expired.Status);
            Assert.Equal("token-airline-1", expired.Query["access_token"]);
            var refresh = game.RequestsTo("/oauth/token").Single(r => r.Method == "GET");
            Assert.Equal("refresh_token", refresh.Query["grant_type"]);
            Assert.Equal("refresh-airline-1", refresh.Query["refresh_token"]);
            var replay = game.RequestsTo("/refreshed/1/ranking/tycoon").Single();   // the refreshed answer's gameServer
            Assert.Equal("token-refreshed", replay.Query["access_token"]);
        }

        [Fact]
        public void ErrorAnswer_ReachesTheFailureEvents_AndTheErrorPopupsRetryReplaysTheRequest()
        {
            using var game = StartAtHome();
            int badConnections = 0, failures = 0;
            void OnBad() => badConnections++;
            void OnFailed() => failures++;
            // a screen's wiring (as WaitingList does): a lost connection shows the error popup that retries its request
            void ShowError() => ErrorPopup.DisplayConnectionError(() => AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(3));
            AM.API.User.OnBadConnection += OnBad;
            AM.API.User.OnBadConnection += ShowError;
            AM.OnRequestFailed += OnFailed;
            try
            {
                AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(3);   // answered 408

                Assert.True(game.Host.Until(() => badConnections == 1, 10f), "no failure:\n" + string.Join("\n", game.Requests));
                Assert.Equal(1, failures);
                Assert.Equal(408, game.RequestsTo("/1/ranking/tycoon/3").Single().Status);
                Assert.True(HomePopupManager.ErrorPopup().IsOpen());
                game.WaitFor("BaseTranslation/LostConnection");

                game.Click(PathOf(game, "errorButton"));   // Retry

                Assert.True(game.Host.Until(() => badConnections == 2, 10f), "no replay:\n" + string.Join("\n", game.Requests));
                Assert.Equal(2, game.RequestsTo("/1/ranking/tycoon/3").Length);
            }
            finally
            {
                AM.OnRequestFailed -= OnFailed;
                if (AM.API != null) { AM.API.User.OnBadConnection -= OnBad; AM.API.User.OnBadConnection -= ShowError; }
            }
        }

        [Fact]
        public void BackKey_ClosesTheOpenPopupFirst_ThenTheHomePageAsksToQuit()
        {
            using var game = StartAtHome();
            var confirmation = HomePopupManager.ConfirmationPopup();
            // the back key closes the open popups one by one, then asks to quit
            for (int i = 0; i < 3 && !confirmation.IsOpen(); i++)
            {
                game.Key("Escape");
                game.Wait(0.5f);
            }
            Assert.True(confirmation.IsOpen(), "no quit confirmation:\n" + game.Show());
            Assert.Contains("MenuRoot/ConfirmationPopup/Close/Content", game.Show());

            game.Key("Escape");   // on the open confirmation: closes it, the game goes on
            game.Wait(1f);

            Assert.False(confirmation.IsOpen());
            Assert.False(UnityEngine.Application.quitRequested);
        }
    }
}
