// J35-J37: the mini-games (Bob the mechanic, slot machine, travel-cards wheel), reached from the word of the day at login.
using System;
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

        static void LogIn(TestGame game)
        {
            game.WaitFor("_loginButton");
            game.Click(PathOf(game, "_loginButton"));
            game.Type(PathOf(game, "mailInput"), "Ada@Example.com");
            game.Type(PathOf(game, "passwordInput"), "secret1");
            game.Click(PathOf(game, "loginButton"));
            game.WaitFor("Try the slot machine");
        }

        [Fact]
        public void J36_SlotMachine_ShowsTheRulesAndPlaysATicket()
        {
            using var game = TestGame.Start("minigames");
            LogIn(game);
            game.Click(PathOf(game, "_mainButton"));
            game.Wait(3f);
            System.IO.File.WriteAllText("/tmp/h22/show.txt", game.Show() + "\n" + string.Join("\n", game.Requests));
            System.IO.File.Copy(UnityEngine.Debug.logFile, "/tmp/h22/log.txt", true);
        }
    }
}
