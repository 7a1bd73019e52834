using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class FleetTests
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
            game.Type(PathOf(game, "mailInput"), "ada@example.com");
            game.Type(PathOf(game, "passwordInput"), "secret1");
            game.Click(PathOf(game, "loginButton"));
            game.WaitFor("420,000 :dollars:");
        }

        [Fact]
        public void Explore()
        {
            using var game = TestGame.Start("fleet");
            LogIn(game);
            game.Wait(2f);
            File.WriteAllText("/tmp/h20_home.txt", game.Show());
            string open = Environment.GetEnvironmentVariable("H20_OPEN") ?? "";
            var cam = AMPopupManager.instance.GetComponentInChildren<UICamera>().gameObject;
            if (cam.GetComponent<UnityEngine.Camera>() == null) cam.AddComponent<UnityEngine.Camera>();
            if (open != "") AMPopupManager.instance.OpenPopup(open, false, true);
            game.Wait(2f);
            foreach (var line in (Environment.GetEnvironmentVariable("H20_CMDS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                try { game.Host.Execute(line); } catch (Exception e) { File.AppendAllText("/tmp/h20_err.txt", line + ": " + e + "\n"); }
            }
            File.WriteAllText("/tmp/h20_after.txt", game.Show() + "\nREQUESTS\n" + string.Join("\n", game.Requests));
            File.Copy(UnityEngine.Debug.logFile, "/tmp/h20_log.txt", true);
        }
    }
}
