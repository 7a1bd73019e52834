// Issues 7 and 8: the shared rules of the API layer and the popups, on the running game after logging in: an expired token
// (202) is refreshed and the request replayed, an unanswered request is sent once more after the timeout then fails, an
// error answer reaches the failure events and the connection-error popup whose retry replays the request, and the back key
// closes the open popup before anything else.
using System;
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class SharedRulesTests
    {

        [Fact]
        public void ExpiredToken_IsRefreshedAndTheRequestReplayedOnTheRefreshedServer()
        {
            using var game = TestGame.AtHome("rules");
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
        public void ExpiredToken_OnALaterPageOfTheDailyFlights_ReplaysThatPage()
        {
            using var game = TestGame.AtHome("rules");
            APIJSON.PLANNING.PlanningTypePage? result = null;
            AM.API.Planning.OnPlanningRequestFinished += r => result = r;

            AM.API.Planning.RequestPlanning("all", 2);   // answered 202: the token expired

            Assert.True(game.Host.Until(() => result != null, 10f), "no result:\n" + string.Join("\n", game.Requests));
            Assert.Equal("Green Three", result!.planning.aircrafts.Single().name);
            Assert.Single(game.RequestsTo("/refreshed/1/planning/all/2"));
            Assert.Empty(game.RequestsTo("/refreshed/1/planning/all/1"));
        }

        [Fact]
        public void ErrorAnswer_ReachesTheFailureEvents_AndTheErrorPopupsRetryReplaysTheRequest()
        {
            using var game = TestGame.AtHome("rules");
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
                Assert.True(failures >= 1);   // AM.OnRequestFailed
                Assert.Equal(408, game.RequestsTo("/1/ranking/tycoon/3").Single().Status);
                Assert.Contains("Retry", game.WaitFor("BaseTranslation/LostConnection"));   // the connection-error popup

                game.Click(game.PathOf("errorButton"));   // Retry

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
        public void UnansweredRequest_IsSentOnceMoreAfterTheTimeout_ThenFails()
        {
            using var game = TestGame.AtHome("rules");
            game.Wait(2f);   // the home page's own requests are answered
            // a game server that takes requests and never answers (the stand-in always answers at once): it keeps each
            // connection open and notes the request line
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            var open = new System.Collections.Concurrent.ConcurrentBag<System.Net.Sockets.TcpClient>();
            silent.Start();
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var client = await silent.AcceptTcpClientAsync();
                        open.Add(client);
                        var reader = new System.IO.StreamReader(client.GetStream());
                        received.Enqueue(await reader.ReadLineAsync() ?? "");
                    }
                }
                catch (Exception) { }   // the listener stopped
            });
            string rootUrl = API_AM_Info.ROOT_URL;
            int failures = 0;
            void OnFailed() => failures++;
            AM.OnRequestFailed += OnFailed;
            try
            {
                API_AM_Info.ROOT_URL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port;   // as a login answer's gameServer sets it
                UnityEngine.Time.timeScale = 10f;   // API_Request.TIMEOUT is game time: 18 s twice in under 4 s
                float sent = UnityEngine.Time.time;
                AM.API.Finance.RequestResources();

                Assert.True(game.Host.Until(() => failures > 0, 15f), "no failure; requests: " + string.Join(" | ", received));
                Assert.True(UnityEngine.Time.time - sent >= 2 * API_Request.TIMEOUT);
                var resources = received.Where(line => line.Contains("/1/airline/ressources")).ToArray();
                Assert.Equal(2, resources.Length);   // the first attempt and its retry
                Assert.Equal(1, failures);
            }
            finally
            {
                UnityEngine.Time.timeScale = 1f;
                API_AM_Info.ROOT_URL = rootUrl;
                AM.OnRequestFailed -= OnFailed;
                silent.Stop();
                foreach (var client in open) client.Dispose();
            }
        }

        [Fact]
        public void RequestWithoutAnswerStatus_ConnectionRefused_FailsAfterItsRetry_AndTheErrorPopupsRetryReplaysIt()
        {
            using var game = TestGame.AtHome("rules");
            game.Wait(2f);   // the home page's own requests are answered
            // a game server gone: its port refuses the connection, the request ends without an HTTP status
            var gone = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            gone.Start();
            int port = ((System.Net.IPEndPoint)gone.LocalEndpoint).Port;
            gone.Stop();
            string rootUrl = API_AM_Info.ROOT_URL;
            int failures = 0;
            void OnFailed() => failures++;
            // a screen's wiring: a failed request shows the connection-error popup that retries it
            void ShowError() { if (failures == 1) ErrorPopup.DisplayConnectionError(() => AM.API.Finance.RequestResources()); }
            AM.OnRequestFailed += OnFailed;
            AM.OnRequestFailed += ShowError;
            try
            {
                API_AM_Info.ROOT_URL = "http://127.0.0.1:" + port;
                UnityEngine.Time.timeScale = 10f;   // API_Request.TIMEOUT is game time
                float sent = UnityEngine.Time.time;
                AM.API.Finance.RequestResources();

                Assert.True(game.Host.Until(() => failures > 0, 15f), "the caller was never told of the failure");
                Assert.True(UnityEngine.Time.time - sent >= 2 * API_Request.TIMEOUT);   // sent once more before failing
                Assert.Contains("Retry", game.WaitFor("BaseTranslation/LostConnection"));
                Assert.Equal(1, failures);

                game.Click(game.PathOf("errorButton"));   // Retry

                Assert.True(game.Host.Until(() => failures == 2, 15f), "the retried request never failed");
                game.Wait(1f);
                Assert.Equal(2, failures);   // each request fails once
            }
            finally
            {
                UnityEngine.Time.timeScale = 1f;
                API_AM_Info.ROOT_URL = rootUrl;
                AM.OnRequestFailed -= OnFailed;
                AM.OnRequestFailed -= ShowError;
            }
        }

        [Fact]
        public void RequestWithoutAnswerStatus_ReplacedByANewerOne_IsNotSentAgain()
        {
            using var game = TestGame.AtHome("rules");
            game.Wait(2f);   // the home page's own requests are answered
            // a game server that answers the ping and every other request with a line that holds no HTTP status
            var dropping = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            dropping.Start();
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        using var client = await dropping.AcceptTcpClientAsync();
                        var stream = client.GetStream();
                        string line = await new System.IO.StreamReader(stream).ReadLineAsync() ?? "";
                        received.Enqueue(line);
                        string answer = line.Contains("/ping") ? "HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n" : "no status\r\n\r\n";
                        await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes(answer));
                    }
                }
                catch (Exception) { }   // the listener stopped
            });
            string rootUrl = API_AM_Info.ROOT_URL;
            try
            {
                API_AM_Info.ROOT_URL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)dropping.LocalEndpoint).Port;
                UnityEngine.Time.timeScale = 10f;   // API_Request.TIMEOUT is game time
                AM.API.Aircrafts.RequestAircrafts();   // the fleet's first page: no status
                Assert.True(game.Host.Until(() => received.Any(l => l.Contains("/aircrafts/1")), 10f), "no request: " + string.Join(" | ", received));
                game.Wait(0.2f);

                API_AM_Info.ROOT_URL = rootUrl;
                AM.API.Aircrafts.RequestAircrafts(-1, "all", 2);   // the player turns to the second page: the first one's request ends
                game.Wait(2 * API_Request.TIMEOUT + 5f);   // game time

                Assert.Single(received, l => l.Contains("/aircrafts/"));   // the ended request is not sent once more
            }
            finally
            {
                UnityEngine.Time.timeScale = 1f;
                API_AM_Info.ROOT_URL = rootUrl;
                dropping.Stop();
            }
        }

        [Fact]
        public void APopupTappedTwiceWhileAnotherOpens_OpensOnce()
        {
            using var game = TestGame.AtHome("fleet");
            game.ClickArea("Avions");
            game.Wait(1f);
            const string menu = "AMPopupManager/Transition Popup/AvionsCat/";
            game.Host.SecondsPerCommand = 0f;           // quick taps: one menu button, then another one twice
            game.Click(menu + "MesAvionsButton");
            game.Click(menu + "CarnetEntretienButton");
            game.Click(menu + "CarnetEntretienButton");
            game.Wait(2f);
            Assert.Single(AMPopupManager.instance.popupOpenList, p => p.name == "Carnet Maintenance");
        }

        [Fact]
        public void BackKey_ClosesTheOpenPopupFirst_ThenTheHomePageAsksToQuit()
        {
            using var game = TestGame.AtHome("rules");
            const string QuitQuestion = "MenuRoot/ConfirmationPopup/Close/Content";
            // the back key closes the open popups one by one, then asks to quit
            for (int i = 0; i < 3 && !game.Show().Contains(QuitQuestion); i++)
            {
                game.Key("Escape");
                game.Wait(0.5f);
            }
            Assert.Contains(QuitQuestion, game.Show());
            var confirmation = HomePopupManager.ConfirmationPopup();
            Assert.True(confirmation.IsOpen());

            game.Key("Escape");   // on the open confirmation: closes it, the game goes on
            game.Wait(1f);

            Assert.False(confirmation.IsOpen());
            Assert.False(UnityEngine.Application.quitRequested);
        }
    }
}
