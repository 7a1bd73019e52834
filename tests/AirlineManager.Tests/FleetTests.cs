// J34 (fleet area): the maintenance book shows the server's figures, or the server's refusal. The other fleet and planning jobs (J06-J09, J16, J33)
// are not tested yet: their screens need scene data that the host does not give yet (see the fleet report).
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

        static TestGame LoggedIn(string data = "fleet")
        {
            var game = TestGame.Start(data);
            game.WaitFor("_loginButton");
            game.Click(PathOf(game, "_loginButton"));
            game.Type(PathOf(game, "mailInput"), "ada@example.com");
            game.Type(PathOf(game, "passwordInput"), "secret1");
            game.Click(PathOf(game, "loginButton"));
            game.WaitFor("420,000 :dollars:");
            return game;
        }

        [Fact]
        public void J34_MaintenanceBook_ShowsTheCostOfTheLastRepairFromTheServer()
        {
            using var game = LoggedIn();
            PopupOpener.OpenCarnetMaintenance();   // what the Avions category's CarnetEntretienButton does

            game.WaitFor("Carnet Maintenance/_costOfLastRepairLabel  label  \"184,500 :dollars:\"");
            Assert.Single(game.RequestsTo("/1/maintenance/book"));
        }

        [Fact]
        public void J34_RefusedMaintenanceBook_ShowsTheServersMessageAndNoFigures()
        {
            using var game = LoggedIn("fleet-refused");
            PopupOpener.OpenCarnetMaintenance();

            game.WaitFor("The maintenance book is closed for the night");
            Assert.DoesNotContain(game.Show().Split('\n'), l => l.Contains("_costOfLastRepairLabel") && l.Contains(":dollars:"));
            Assert.Single(game.RequestsTo("/1/maintenance/book"));
        }
    }
}
