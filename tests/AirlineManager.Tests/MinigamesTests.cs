// J35-J37: the mini-games (Bob the mechanic, slot machine, travel-cards wheel), reached from the word of the day that the
// home page shows at login (its "go there" button opens the game the server's link names).
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class MinigamesTests
    {
        static string PathOf(TestGame game, string name)
        {
            string? line = game.Show().Split('\n').FirstOrDefault(l => l.Split("  ")[0].EndsWith("/" + name) || l.Split("  ")[0] == name);
            Assert.True(line != null, name + " not on the screen:\n" + game.Show());
            return line!.Split("  ")[0];
        }

        // The text of the shown label whose path ends with the name
        static string Label(TestGame game, string name)
        {
            string line = game.Show().Split('\n').First(l => l.Split("  ")[0].EndsWith("/" + name) && l.Contains("  label  "));
            return line.Substring(line.IndexOf("  label  ") + 10).TrimEnd('"');
        }

        // Logs in, then opens the word of the day's page (0 slot machine, 1 travel-cards wheel, 2 Bob) and clicks "go there"
        static void OpenFromWordOfTheDay(TestGame game, int page)
        {
            game.WaitFor("_loginButton");
            game.Click(PathOf(game, "_loginButton"));
            game.Type(PathOf(game, "mailInput"), "Ada@Example.com");
            game.Type(PathOf(game, "passwordInput"), "secret1");
            game.Click(PathOf(game, "loginButton"));
            game.Wait(6f); System.IO.File.WriteAllText("/tmp/h22/show.txt", game.Show() + "\n" + string.Join("\n", game.Requests)); System.IO.File.Copy(UnityEngine.Debug.logFile, "/tmp/h22/log.txt", true);//DBG
            game.WaitFor("Popup/WordOfTheDay/Button/GoThere");
            game.Send("WordOfTheDayReconnectionPopup", "GoToNextPage");      // stops the automatic scrolling
            game.Send("WordOfTheDayReconnectionPopup", "GoToPreviousPage");
            for (int i = 0; i < page; i++) game.Send("WordOfTheDayReconnectionPopup", "GoToNextPage");
            game.Click(PathOf(game, "_mainButton"));
        }

        [Fact]
        public void J36_SlotMachine_ShowsTheServersRulesAndPlaysATicket()
        {
            using var game = TestGame.Start("minigames");
            OpenFromWordOfTheDay(game, 0);

            game.WaitFor("12/20");                                            // games left today / per day
            Assert.Single(game.RequestsTo("/1/cockpitASous/rules"));
            Assert.Equal("7", Label(game, "_tickets"));
            Assert.Equal("25 :amc:", Label(game, "_costAMCForTicketsMiddle"));

            game.Send(PathOf(game, "_remainingGames").Split('/')[0], "Play");
            game.WaitFor("11/20");
            Assert.Single(game.RequestsTo("/1/cockpitASous/play"), r => r.Method == "POST");
            Assert.Equal("250,000 :dollars:", Label(game, "_winnings"));
        }
    }
}
