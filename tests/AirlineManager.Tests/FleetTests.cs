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
            game.Click(game.PathOf(category + "Cat/" + button));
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
            game.Click(game.PathOf("LiveryManagerCat/SalesHistoryButton"));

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
            game.Click(game.PathOf("_noPlanePopup/button"));
            game.WaitFor("Aircraft Purchase Transition Popup/AircraftPurchaseCat/courtCourriersButton");
        }

        [Fact]
        public void J08_MyAircraft_ListsTheOwnedAircraftWithTheirModelFromTheModelsCache()
        {
            using var game = NetworkTests.LoggedIn("fleet-owned");
            OpenFromTransitionPopup(game, "Avions", "MesAvionsButton");

            const string row = "Aircrafts List/AircraftListModeData/G_GameObject/0/";
            string screen = game.WaitFor(row + "AircraftNameLabel  label  \"ATR 72-600 - Blue...\"");   // model name (bfa/aircraft/model) - aircraft name
            Assert.Contains(row + "AircraftCategoryLabel  label  \"2\"", screen);                         // from the model's takeoff distance
            Assert.Contains(row + "AircraftHubLabel  label  \"CDG\"", screen);
            Assert.Contains(row + "AircraftSeatConfigLabel  label  \"74(70/4/0)\"", screen);
            Assert.Contains(row + "AircraftBenefitsLabel  label  \"1.25 M :dollars:\"", screen);
            Assert.DoesNotContain("Red Two", screen);                                                         // the leased one is in the other list
            Assert.Single(game.RequestsTo("/1/bfa/aircraft/model"));                                         // loaded once, at the start
            Assert.Single(game.RequestsTo("/1/bfa/aircraft"));
        }

        [Fact]
        public void J06_BuyAircraft_ListsTheShortHaulModelsForSaleWithTheirPrices()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            OpenFromTransitionPopup(game, "Avions", "AchatAvionButton");
            game.Click(game.PathOf("AircraftPurchaseCat/courtCourriersButton"));

            const string list = "Aircraft Purchase Model Choice/AircraftListModeData/G_GameObject/";
            string screen = game.WaitFor(list + "0/AircraftNameLabel  label  \"ATR ATR 72-600\"");
            Assert.Contains(list + "0/PriceLabel  label  \"24,500,000:dollars:\"", screen);
            Assert.Contains(list + "0/AircraftSeatsLabel  label  \"74\"", screen);
            Assert.Contains(list + "1/PriceLabel  label  \"31,000,000:dollars:\"", screen);
            Assert.Contains("Footer/buttonsParent/button/label  label  \"Prefab/Lines_Button/ReferenceLine\"", screen);   // the footer's line filter
            Assert.Single(game.RequestsTo("/1/aircraft/buy/list/short"));
            Assert.Single(game.RequestsTo("/1/lines/all"));   // the footer's lines, asked before the list is shown
        }

        [Fact]
        public void J07_LeaseAircraft_SendsTheOfferTheNameTheWeeksAndTheHubThenShowsTheDelivery()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            OpenFromTransitionPopup(game, "Avions", "LocationAvionButton");
            game.Click(game.PathOf("AircraftPurchaseCat/courtCourriersButton"));

            const string list = "AMPopupManager/Aircraft Purchase Model Choice/Rental/G_GameObject/";
            string screen = game.WaitFor(list + "0/PriceLabel  label  \"620,000:dollars:\"");   // deposit + first week
            Assert.Contains(list + "1/UnavailableLabel  label  \"Popup/PopupAircraftPurchaseModelChoice/UnavailableForRent\"", screen);
            game.Send(list + "0", "OpenAircraftConfiguration");   // the row's lease button, as its prefab wires it

            const string lease = "AMPopupManager/Aircraft Lease Configuration/";
            game.WaitFor(lease + "_detailDisplay/_hubList/label  label  \"LYS - Lyon Saint-Exupery\"");   // the latest hub bought
            game.Type(lease + "_detailDisplay/_nameInput", "Sky Three");
            game.Send("AMPopupManager/Aircraft Lease Configuration", "OpenConfirmationPopup");   // the popup's lease button
            game.Click(lease + "_confirmationPopup/Action1Button");

            game.WaitFor("deliveryOverlay/TitleLabel  label  \"ATR 72-600\"");   // the waiting list opens on the delivery
            var form = game.RequestsTo("/1/aircraft/rent").Single().Form;
            Assert.Equal("55", form["aircraftRetailerOfferId"]);
            Assert.Equal("Sky Three", form["name"]);
            Assert.Equal("12", form["weeks"]);   // the longest lease the offer allows
            Assert.Equal("12", form["hubId"]);
        }
    }
}
