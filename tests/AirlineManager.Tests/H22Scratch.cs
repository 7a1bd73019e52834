// scratch (H22, removed before the end)
using System.Linq;
using Xunit;
namespace AirlineManager.Tests
{
    public class H22Scratch
    {
        [Fact]
        public void Scratch()
        {
            using var game = TestGame.Start("minigames");
            game.WaitFor("_loginButton");
            string P(string n) => game.Show().Split('\n').First(l => l.Split("  ")[0].EndsWith("/" + n)).Split("  ")[0];
            game.Click(P("_loginButton"));
            game.Type(P("mailInput"), "Ada@Example.com");
            game.Type(P("passwordInput"), "secret1");
            game.Click(P("loginButton"));
            game.WaitFor("420,000 :dollars:");
            game.Wait(2f);
            string what = System.Environment.GetEnvironmentVariable("H22") ?? "slot";
            if (what == "slot") PopupOpener.OpenSlotCockpit(fromNotification: true);
            if (what == "wheel") PopupOpener.OpenTCWheel(fromNotification: true);
            if (what == "bob") PopupOpener.OpenBobIntro(fromNotification: true);
            game.Wait(3f);
            if (what == "slot") { game.Send("AMPopupManager/Slot Cockpit", "Play"); game.Wait(5f); }
            if (what == "bob") { game.Send("AMPopupManager/Bob Intro", "PlayBobWithoutAdd"); game.Wait(5f); }
            if (what == "wheel") { game.Send("AMPopupManager/TC Wheel", "Play"); game.Wait(8f); }
            System.IO.File.WriteAllText("/tmp/h22/show.txt", game.Show() + "\n" + string.Join("\n", game.Requests));
            System.IO.File.Copy(UnityEngine.Debug.logFile, "/tmp/h22/log.txt", true);
        }
    }
}
