// Fleet and planning (J16, J33, J34): from the home page's transition buttons (AMPopupManagerLink.OpenTransitionPopup, what
// a TransitionPopupButton does) through the Transition Popup's categories, to each screen and the server's data it shows.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class FleetTests
    {
        // The home page's transition button of that category, then the category's button
        static void OpenFromTransitionPopup(TestGame game, string category, string button)
        {
            game.Send("AMPopupManagerLink", "OpenTransitionPopup", category);
            game.Wait(1f);
            game.Click(NetworkTests.PathOf(game, category + "Cat/" + button));
            game.Wait(1f);
        }

        [Fact]
        public void J34_MaintenanceBook_ShowsTheCostOfTheLastRepairFromTheServer()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            OpenFromTransitionPopup(game, "Avions", "CarnetEntretienButton");

            game.WaitFor("Carnet Maintenance/_costOfLastRepairLabel  label  \"184,500 :dollars:\"");
            Assert.Single(game.RequestsTo("/1/maintenance/book"));
        }

        [Fact]
        public void J34_RefusedMaintenanceBook_ShowsTheServersMessageAndNoFigures()
        {
            using var game = NetworkTests.LoggedIn("fleet-refused");
            OpenFromTransitionPopup(game, "Avions", "CarnetEntretienButton");

            game.WaitFor("The maintenance book is closed for the night");
            Assert.DoesNotContain(game.Show().Split('\n'), l => l.Contains("_costOfLastRepairLabel") && l.Contains(":dollars:"));
            Assert.Single(game.RequestsTo("/1/maintenance/book"));
        }

        [Fact]
        public void J16_PlanningHubSelection_ListsTheAirlinesHubsWithTheirTaxes()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            OpenFromTransitionPopup(game, "Planning", "PlannifierVolsButton");

            string screen = game.WaitFor("\"CDG - Paris\"");
            Assert.Contains("ItemPrefab/airportName  label  \"Paris Charles de Gaulle\"", screen);
            Assert.Contains("ItemPrefab/tax  label  \"1,250 :dollars: BaseTranslation/PerFlight\"", screen);
            Assert.Contains("ItemPrefab#1/hubName  label  \"LYS - Lyon\"", screen);
            Assert.NotEmpty(game.RequestsTo("/1/bfa/hubs"));   // the hubs come from the start's cache: no request of its own
        }

        [Fact]
        public void J33_LiverySalesHistory_ShowsTheSoldLiveriesAndTheRewardGate()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            OpenFromTransitionPopup(game, "Avions", "GestionLivreesButton");
            game.Click(NetworkTests.PathOf(game, "LiveryManagerCat/SalesHistoryButton"));

            string screen = game.WaitFor("\"Sunset Stripes\"");
            Assert.Contains("Livery Sales History/start  label  \"10\"", screen);
            Assert.Contains("Livery Sales History/end  label  \"50\"", screen);
            Assert.Contains("nextLevelGauge/gaugeLabel  label  \"30\"", screen);
            Assert.Contains("/1/title  label  \"Blue Lagoon\"", screen);
            Assert.Contains("/1/soldCount  label  \"18\"", screen);
            Assert.Single(game.RequestsTo("/1/shop/skin/history/1"));
        }

        [Fact]
        public void J09_DailyFlights_ShowsEachAircraftsFlightsOfTheDayNamingOnlyTheLongOnes()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            OpenFromTransitionPopup(game, "Planning", "PlanningJourButton");

            string screen = game.WaitFor("\"Blue One\\nATR 72-600\"");
            Assert.Contains("ItemPrefab#1/_aircraftName  label  \"Red Two\\nDash 8-400\"", screen);
            Assert.Contains("ItemPrefab/_flightPrefab/_nameLabel  label  \"CDG - LYS\"", screen);   // 2 h 30: named
            Assert.Contains("ItemPrefab/_flightPrefab#1/_nameLabel  label  \"\"", screen);          // 1 h: too short for its name
            Assert.Single(game.RequestsTo("/1/planning/all/1"));
        }
        [Fact]
        public void J08_EmptyFleet_ShowsTheNoAircraftMessageWhoseButtonLeadsToThePurchase()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            OpenFromTransitionPopup(game, "Avions", "MesAvionsButton");

            string screen = game.WaitFor("_noPlanePopup/desc  label  \"Popup/PopupListeAvions/NoPlanes/Desc\"");
            Assert.Single(game.RequestsTo("/1/bfa/aircraft"));   // the fleet, answered empty
            game.Click(NetworkTests.PathOf(game, "_noPlanePopup/button"));
            game.WaitFor("Aircraft Purchase Transition Popup/AircraftPurchaseCat/courtCourriersButton");
        }
    }
}
