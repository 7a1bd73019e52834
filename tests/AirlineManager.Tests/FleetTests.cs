// Fleet and planning (and the waiting list): from the home page's transition buttons (AMPopupManagerLink.OpenTransitionPopup, what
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
            game.ClickMenu(category, button);
            game.Wait(1f);
        }

        /// <summary>
        /// Reads the maintenance book and then its incidents list. Each screen must come from
        /// exactly one request, so a screen that asked the server twice would fail the test.
        /// </summary>
        [Fact]
        public void J34_MaintenanceBook_ShowsTheCostOfTheLastRepairThenTheIncidentsWithTheirCost()
        {
            // The using declaration disposes the game when the method returns, including when an
            // assertion throws, so each test starts from its own home page.
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "CarnetEntretienButton");

            // WaitFor matches one line of the screen dump: the object's path, two spaces, its
            // kind, two spaces, its value. The thousands separator and the :dollars: token are
            // therefore part of what is checked.
            game.WaitFor("Carnet Maintenance/_costOfLastRepairLabel  label  \"184,500 :dollars:\"");
            // Single fails on zero and on two or more requests, so opening the book must ask for
            // it exactly once.
            Assert.Single(game.RequestsTo("/1/maintenance/book"));

            game.Click("AMPopupManager/Carnet Maintenance/IncidentsButton");   // the incidents history: each with its cost
            const string incident = "AMPopupManager/Incidents History/G_Grid/_incidentPrefab/";
            // WaitFor returns the dump in which the text appeared, so the Contains checks that
            // follow read that same screen and not a later one.
            string screen = game.WaitFor(incident + "IncidentPriceLabel  label  \"-12,500 :dollars:\"");
            Assert.Contains(incident + "_incidentDescriptionLabel  label  \"Engine failure\"", screen);
            // The -1 appears both in the request's path and in its aircraftId query value; Single
            // also fails if the incidents were asked for twice.
            Assert.Equal("-1", game.RequestsTo("/1/maintenance/incidents/-1/1").Single().Query["aircraftId"]);
        }

        [Fact]
        public void J34_RefusedMaintenanceBook_ShowsTheServersMessageAndNoFigures()
        {
            // Same path as the first test, but with the "fleet-refused" setup, whose book request
            // is answered with the refusal shown below.
            using var game = TestGame.AtHome("fleet-refused");
            OpenFromTransitionPopup(game, "Avions", "CarnetEntretienButton");

            // The server's own text is expected on screen as it was sent, not a localisation key.
            game.WaitFor("The maintenance book is closed for the night");
            // The dump is split into lines and no single line may hold both the label's path and a
            // dollar amount. The label may still exist while empty; only a figure on it fails.
            Assert.DoesNotContain(game.Show().Split('\n'), l => l.Contains("_costOfLastRepairLabel") && l.Contains(":dollars:"));
            // The refusal is asked for once and not retried.
            Assert.Single(game.RequestsTo("/1/maintenance/book"));
        }

        [Fact]
        public void J34_AutomaticMaintenance_ShowsEachHaulsWearThresholdAndSendsTheChoice()
        {
            // The "fleet-amplus" setup is needed because the automatic maintenance button is only
            // usable with AM+.
            using var game = TestGame.AtHome("fleet-amplus");
            OpenFromTransitionPopup(game, "Avions", "CarnetEntretienButton");
            // The book's figures are awaited first, so the button is clicked on a loaded book.
            game.WaitFor("_costOfLastRepairLabel  label  \"184,500 :dollars:\"");
            game.Click("AMPopupManager/Carnet Maintenance/AutomaticMaintenanceButton");   // AM+ only

            const string auto = "AMPopupManager/Automatic Maintenance/";
            // Each haul has a thumb label in percent and a slider on a 0 to 1 scale that must
            // agree: 40% here and 0.4 below.
            string screen = game.WaitFor(auto + "ShortHaul/_thumb  label  \"40%\"");
            Assert.Contains(auto + "MediumHaul/_thumb  label  \"55%\"", screen);
            // The long haul's row shows the raised value. The form sent at the end carries this
            // 20, not the 10 the server held.
            Assert.Contains(auto + "LongHaul/_thumb  label  \"20%\"", screen);   // 10 % asked: raised to the 20 % minimum
            Assert.Contains(auto + "ShortHaul/_slider  slider  0.4", screen);
            // The medium haul's check button switches it on, so the form below must carry
            // checkCEnabled as "1".
            game.Click(auto + "MediumHaul/_checkButton");                           // medium haul switched on
            game.Drag(auto + "ShortHaul/_slider", 20, 0);                           // the short haul's threshold dragged 20 % up
            // Trace: the short haul starts at 40% and the drag adds 20, so the thumb must read 60%
            // before validating. Waiting here keeps the click from sending the old 40.
            game.WaitFor(auto + "ShortHaul/_thumb  label  \"60%\"");
            game.Click(auto + "ValidateButton");

            // The reward popup only appears once the POST has been answered, so the request is
            // recorded before the form is read.
            game.WaitFor("MicroPopup/RewardPopup/MaintenanceAuto/Title");
            // The predicate keeps only POSTs to this path, so any other request to it does not
            // count. Exactly one POST must exist.
            var form = game.RequestsTo("/1/maintenance/auto").Single(r => r.Method == "POST").Form;
            // The form pairs each haul with a letter: checkA for short, checkC for medium and
            // checkD for long. Each carries a whole percent and its Enabled flag.
            Assert.Equal(("60", "1"), (form["checkA"], form["checkAEnabled"]));
            Assert.Equal(("55", "1"), (form["checkC"], form["checkCEnabled"]));
            Assert.Equal(("20", "1"), (form["checkD"], form["checkDEnabled"]));
        }

        [Fact]
        public void J33_MyLiveriesThenTheMarket_ListTheLiveriesOfTheOwnedModelsAndTheMarketSellsOne()
        {
            // Visits My Liveries, then the market, buys one livery and checks that the market is
            // asked again afterwards.
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "GestionLivreesButton");
            // My Liveries and the market use the same getSkins request. Only the from query tells
            // them apart: painter here, marketAndZendara later.
            game.Click(game.PathOf("LiveryManagerCat/MyLiveriesButton"));   // mine first: the same request, from the painter

            const string mine = "AMPopupManager/My Liveries/";
            // The name label holds the model, " /", a line break and the livery's full name. The
            // dump writes the break as a backslash and n, hence the escaped \\n in the expected
            // text.
            string screen = game.WaitFor(mine + "G_GameObject#1/0/_name  label  \"ATR 72-600 /\\nATR 72-600 - Sky Test Air Colours\"");
            Assert.Contains(mine + "G_GameObject#1/0/_sellOnMarketPrice  label  \"15 :amc:\"", screen);   // painted by me: for sale on the market
            Assert.Contains(mine + "_freeLiveriesLabel  label  \"Popup/MyLiveriesPopup/OneFreeLivery\"", screen);
            // Ocean, which the market sells below, is absent from this list.
            Assert.DoesNotContain("ATR 72-600 - Ocean", screen);
            Assert.Equal("painter", game.RequestsTo("/1/shop/skin/getSkins/1").Single().Query["from"]);
            // Escape closes My Liveries. The half-second wait spaces it from the click on the
            // market's button.
            game.Key("Escape");
            game.Wait(0.5f);
            game.Click(game.PathOf("LiveryManagerCat/LiveryMarketButton"));

            const string market = "AMPopupManager/Livery Market/";
            // In the market, row 1 of the second grid is Ocean at 25 AM coins and row 0 is Sunrise
            // at 40.
            screen = game.WaitFor(market + "G_GameObject#1/1/_priceLabel  label  \"25 :amc:\"");
            // The first grid is the model filter: row 1 names the owned model.
            Assert.Contains(market + "G_GameObject/1/_name  label  \"ATR 72-600\"", screen);                       // the owned model, after "all models"
            Assert.Contains(market + "G_GameObject#1/0/_name  label  \"ATR 72-600 /\\nATR 72-600 - Sunrise\"", screen);
            Assert.Contains(market + "G_GameObject#1/0/_priceLabel  label  \"40 :amc:\"", screen);
            // The livery painted by this airline, listed in My Liveries, is not offered back in
            // the market.
            Assert.DoesNotContain("Sky Test Air Colours", screen);
            var asked = game.RequestsTo("/1/shop/skin/getSkins/1").Last().Query;
            // Seven is the model's id, the same as the aircraftId sent when buying and the id in
            // getAircraftsForId/7 when applying a livery.
            Assert.Equal(("marketAndZendara", "7"), (asked["from"], asked["aircraftIds"]));   // the liveries of the owned models
            // The purchase button of row 1 opens a buy popup that names the livery as model, " / "
            // and livery name, on one line.
            game.Click(market + "G_GameObject#1/1/_purchaseButton");   // "Ocean"
            game.WaitFor("_popupPrefab(Clone)/_liveryName  label  \"ATR 72-600 / ATR 72-600 - Ocean\"");
            // Action1Button of the buy popup confirms. Nothing is bought before this click, which
            // is why the buy request is checked only afterwards.
            game.Click(game.PathOf("_buyLiveryPopupFactory/_popupPrefab(Clone)/Action1Button"));

            game.WaitFor("smallRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/LiveryBuy/Description\"");
            // The single buy request carries 303, Ocean's skin id, in its skin_id form field.
            Assert.Equal("303", game.RequestsTo("/1/shop/skin/buy").Single().Form["skin_id"]);
            // Three getSkins requests: one from My Liveries, one from the market's first showing,
            // and one after the purchase.
            Assert.Equal(3, game.RequestsTo("/1/shop/skin/getSkins/1").Length);   // the market asked again
        }

        [Fact]
        public void J33_ApplyLivery_ListsTheAircraftOfItsModelAndAppliesItToTheChosenOne()
        {
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "GestionLivreesButton");
            game.Click(game.PathOf("LiveryManagerCat/LiveryMarketButton"));
            // Classic sits at row 2 of the market's livery grid and has an apply button in place
            // of a purchase button.
            string market = game.WaitFor("G_GameObject#1/2/_name  label  \"ATR 72-600 /\\nATR 72-600 - Classic\"");
            Assert.DoesNotContain("G_GameObject#1/2/_purchaseButton", market);   // owned: to apply, not to buy
            game.Click("AMPopupManager/Livery Market/G_GameObject#1/2/_applyButton");

            const string apply = "AMPopupManager/Apply Liveries/";
            // The apply list names each aircraft of the livery's model. Row 1 is Blue Three and
            // row 0 is Blue One.
            string screen = game.WaitFor(apply + "G_GameObject/1/_aircraftName  label  \"Blue Three\"");
            Assert.Contains(apply + "G_GameObject/0/_aircraftName  label  \"Blue One\"", screen);
            Assert.Contains(apply + "G_GameObject/0/_modelName  label  \"ATR 72-600\"", screen);   // from the models cache
            // The 7 in the path is the livery's model id; the trailing 1 follows the same pattern
            // as the other airline-scoped paths.
            Assert.Single(game.RequestsTo("/1/shop/skin/getAircraftsForId/7/1"));                     // the airline's aircraft of the livery's model
            game.Click(apply + "G_GameObject/1/_selectButton");   // its prefab checks the row, then tells the popup
            // ApplyButton sends the rows checked so far, so selecting row 1 first decides which
            // aircraft is sent.
            game.Click(apply + "ApplyButton");

            game.WaitFor("MicroPopup/RewardPopup/LiveryApply/Description");
            var form = game.RequestsTo("/1/shop/skin/apply").Single().Form;
            // 304 is Classic's skin id, distinct from Ocean's 303 in the market test.
            Assert.Equal("304", form["skin_id"]);
            Assert.Equal("0", form["apply_to_all"]);   // one of the two
            // aircraft_ids is sent as an indexed form array. The single entry 103 belongs to Blue
            // Three, the row selected above.
            Assert.Equal("103", form["aircraft_ids[0]"]);
        }

        [Fact]
        public void J33_LiverySalesHistory_ShowsTheSoldLiveriesAndTheRewardGate()
        {
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "GestionLivreesButton");
            game.Click(game.PathOf("LiveryManagerCat/SalesHistoryButton"));

            // The wait matches the quoted name anywhere on screen, so it only proves that the
            // history rows have arrived.
            string screen = game.WaitFor("\"Sunset Stripes\"");
            // The start, end and gauge labels, like the rows, come from the one history request
            // checked at the end.
            Assert.Contains("Livery Sales History/start  label  \"10\"", screen);
            Assert.Contains("Livery Sales History/end  label  \"50\"", screen);
            Assert.Contains("nextLevelGauge/gaugeLabel  label  \"30\"", screen);
            // "/1/title" and "/1/soldCount" match row 1 of whichever grid holds them, so the title
            // and its count belong to the same row.
            Assert.Contains("/1/title  label  \"Blue Lagoon\"", screen);
            Assert.Contains("/1/soldCount  label  \"18\"", screen);
            Assert.Single(game.RequestsTo("/1/shop/skin/history/1"));
        }

        [Fact]
        public void J09_FollowFlights_TheMapFliesTheServersPlanesATapShowsOnesFlightAndTheDailyFlightsNameTheLongOnes()
        {
            using var game = TestGame.AtHome("fleet");

            // The home map: one plane per aircraft of the server's current flights (GET planning/current), on its route
            var particles = new UnityEngine.ParticleSystem.Particle[4];
            // Until polls for up to ten seconds. GetParticles fills the four-slot array and
            // returns how many particles are live, so a third plane would also fail. The second
            // condition waits until the first plane has been moved off the origin onto its route.
            Assert.True(game.Host.Until(() => FlightsInit.instance.planesSystem.GetParticles(particles) == 2                // a particle a plane
                && FlightsInit.Flights[0].particlePosition != UnityEngine.Vector2.zero, 10f));                            // placed on its route
            FlightHandler blue = FlightsInit.Flights[0], red = FlightsInit.Flights[1];
            // Comparing tuples checks five fields in one assertion and reports all of them when
            // any differs.
            Assert.Equal(("Blue One", "ATR 72-600", "CDG", "LYS", true), (blue.flight.immat, blue.flight.model, blue.line.departure.IATA, blue.line.arrival.IATA, blue.run));
            // run is false for the landed plane, which is still listed but not flying.
            Assert.Equal(("Red Two", "CMN", false), (red.flight.immat, red.line.arrival.IATA, red.run));     // 100 %: landed, an inactive plane
            // Enumerating a transform yields its children. Cast turns them into Transforms so that
            // the route line's name can be matched.
            Assert.Contains(FlightsInit.instance.transform.Cast<UnityEngine.Transform>(), t => t.name == "Flight");        // the routes' vector line
            Assert.Single(game.RequestsTo("/1/planning/current"));

            // A tap on the flying plane (the company summary closed first): its flight, from GET aircraft/41/currentFlight
            game.Click("StartupNotif/CloseButton");
            // The tap is simulated by setting UICamera.lastHit by hand. TransformPoint turns the
            // plane's local particle position into a world point, so the click on FlightsInit
            // reads it as a tap on Blue One.
            UICamera.lastHit = new UnityEngine.RaycastHit { point = FlightsInit.instance.transform.TransformPoint(blue.particlePosition) };
            game.Click("FlightsInit");
            string details = game.WaitFor("prefabDetails/Panel/Bot/Aircraft/Name  label  \"Blue One\"");
            Assert.Contains("prefabDetails/Panel/Middle/AirportEnd/Name  label  \"Lyon\"", details);
            // Assert.Single returns the one request, so its flightId query is read directly. The
            // 41 in the path is Blue One's aircraft id.
            Assert.Equal("501", Assert.Single(game.RequestsTo("/1/aircraft/41/currentFlight")).Query["flightId"]);
            // The aircraft's picture loads after the details, so it is polled for up to five
            // seconds and must be fetched exactly once.
            Assert.True(game.Host.Until(() => game.RequestsTo("/images/aircraft/atr72-600.png").Length == 1, 5f));   // its picture

            // A tap between the two planes: the tooltip lists both, and the second row opens its flight (GET aircraft/42/currentFlight)
            UICamera.lastHit = new UnityEngine.RaycastHit { point = FlightsInit.instance.transform.TransformPoint((blue.particlePosition + red.particlePosition) / 2) };
            // The midpoint of the two planes is close enough to both that the tooltip lists the
            // two flights instead of opening one.
            game.Click("FlightsInit");
            const string tooltip = "FlightsInit/ScrollView/panelFlightsToolitp/prefabFlightTooltip";
            // The "#1" suffix marks the second of two objects with the same name, here the second
            // row of the tooltip.
            string rows = game.WaitFor(tooltip + "#1/model_name  label  \"Dash 8-400\"");
            Assert.Contains(tooltip + "/model_name  label  \"ATR 72-600\"", rows);
            // Clicking the second row opens Red Two's details and a request to aircraft 42,
            // checked just below.
            game.Click(tooltip + "#1");
            game.WaitFor("prefabDetails/Panel/Bot/Aircraft/Name  label  \"Red Two\"");
            Assert.Single(game.RequestsTo("/1/aircraft/42/currentFlight"));

            // The day's flights (Transition Popup, Planning)
            OpenFromTransitionPopup(game, "Planning", "PlanningJourButton");
            // The day's planning rows join the aircraft name and the model with an escaped line
            // break, in the same way as the livery names.
            string screen = game.WaitFor("\"Blue One\\nATR 72-600\"");
            Assert.Contains("ItemPrefab#1/_aircraftName  label  \"Red Two\\nDash 8-400\"", screen);
            Assert.Contains("ItemPrefab/_flightPrefab/_nameLabel  label  \"CDG - LYS\"", screen);   // 2 h 30: named
            // A one-hour flight keeps its row but gets an empty name label, while the
            // two-and-a-half-hour flight above is named.
            Assert.Contains("ItemPrefab/_flightPrefab#1/_nameLabel  label  \"\"", screen);          // 1 h: too short for its name
            Assert.Single(game.RequestsTo("/1/planning/all/1"));
        }
        [Fact]
        public void J08_EmptyFleet_ShowsTheNoAircraftMessageWhoseButtonLeadsToThePurchase()
        {
            // In the "fleet" setup the fleet request is answered with no aircraft, which shows the
            // no-plane popup.
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "MesAvionsButton");

            string screen = game.WaitFor("_noPlanePopup/desc  label  \"Popup/PopupListeAvions/NoPlanes/Desc\"");
            Assert.Single(game.RequestsTo("/1/bfa/aircraft"));   // the fleet, answered empty
            // The popup's button leads to the purchase categories; the short-haul button proves
            // that screen opened.
            game.Click(game.PathOf("_noPlanePopup/button"));
            game.WaitFor("Aircraft Purchase Transition Popup/AircraftPurchaseCat/courtCourriersButton");
        }

        [Fact]
        public void J08_MyAircraft_ListsTheOwnedAircraftWithTheirModelFromTheModelsCache()
        {
            // The "fleet-owned" setup holds a bought aircraft and a leased one, used by this and
            // the following tests.
            using var game = TestGame.AtHome("fleet-owned");
            OpenFromTransitionPopup(game, "Avions", "MesAvionsButton");

            const string row = "Aircrafts List/AircraftListModeData/G_GameObject/0/";
            // The label ends in "...", so the row shortens "model - name" before showing it.
            string screen = game.WaitFor(row + "AircraftNameLabel  label  \"ATR 72-600 - Blue...\"");   // model name (bfa/aircraft/model) - aircraft name
            Assert.Contains(row + "AircraftCategoryLabel  label  \"2\"", screen);                         // from the model's takeoff distance
            Assert.Contains(row + "AircraftHubLabel  label  \"CDG\"", screen);
            // Read as total(eco/business/first): 70 + 4 + 0 = 74.
            Assert.Contains(row + "Seats/AircraftSeatConfigLabel  label  \"74(70/4/0)\"", screen);
            // The benefit is shortened to millions with two decimals: 1.25 M.
            Assert.Contains(row + "AircraftBenefitsLabel  label  \"1.25 M :dollars:\"", screen);
            Assert.DoesNotContain("Red Two", screen);                                                         // the leased one is in the other list
            Assert.DoesNotContain("QuickExtend", screen);                                                     // a bought aircraft's lease is not extended
            Assert.Single(game.RequestsTo("/1/bfa/aircraft/model"));                                         // loaded once, at the start
            // The fleet itself is asked for once, as is the model list on the line above.
            Assert.Single(game.RequestsTo("/1/bfa/aircraft"));
        }

        [Fact]
        public void J08_AircraftDetails_ShowsTheServersReportAndSendsTheACheck()
        {
            using var game = TestGame.AtHome("fleet-owned");
            // The helper opens the first aircraft's details and returns the screen it found, which
            // the checks below read.
            string screen = OpenFirstAircraftsDetails(game);

            const string details = "AMPopupManager/Aircraft Details/";
            // The expected hub text ends in a space; without that trailing space the match fails.
            Assert.Contains(details + "HubIATALabel  label  \"CDG \"", screen);
            Assert.Contains(details + "WearLabel  label  \"4.5%\"", screen);
            // Fourteen months splits into one year and two months. Each unit is shown by its
            // duration key.
            Assert.Contains(details + "AgeLabel  label  \"1 Duration/Year 2 Duration/Month\"", screen);   // 14 months
            Assert.Contains(details + "PayloadGauge/gaugeLabel  label  \"7.5/7.5\"", screen);              // 70 eco and 4 business seats weigh the model's payload
            // The check's name key, a colon and the price formatted with separators and the
            // :dollars: token.
            Assert.Contains(details + "ACheckPriceLabel  label  \"BaseTranslation/CheckA: 150,000 :dollars:\"", screen);
            Assert.Single(game.RequestsTo("/1/aircraft/101"));

            // its flights button: the aircraft's flights of its in-game day (2026-12-10 12:00 UTC), first page, one row each
            game.Click(details + "AircraftFlightButton");
            const string flights = "AMPopupManager/Vols Aircraft/";
            string list = game.WaitFor(flights + "grid/1/planeName  label  \"LHR - CDG\"");
            Assert.Contains(flights + "aircraftName  label  \"Blue One\"", list);
            Assert.Contains(flights + "grid/0/planeName  label  \"CDG - LHR\"", list);
            Assert.Contains(flights + "grid/0/departure  label  \"08:15\"", list);
            // 68 economy and 4 business passengers add up to the 72 shown.
            Assert.Contains(flights + "grid/0/payload  label  \"72 PAX\"", list);                     // 68 eco + 4 business carried
            Assert.Contains(flights + "grid/0/result  label  \"14 200$\"", list);
            // The second flight has not flown yet, so its planning button is shown disabled.
            Assert.Contains(flights + "grid/1/planningButton  button  (disabled)", list);             // a flight still to come
            Assert.Contains(flights + "benefits  label  \"23 500$\"", list);
            // The path carries the aircraft id, the day's start as a Unix time in seconds and page
            // 1. There must be exactly one request.
            Assert.Single(game.RequestsTo("/1/aircraft/101/flights/1796904000/1"));
            game.Key("Escape");
            game.Wait(0.5f);
            // Escape closes only the flights list: the details stay open for the check button
            // clicked next.
            Assert.DoesNotContain(flights, game.Show());                                               // back to the details

            game.Click(details + "ACheckButton");
            // The check is sent only after its confirmation popup's Action1Button.
            game.Click(game.PathOf("_popupPrefab(Clone)/Action1Button"));   // the check's confirmation
            string overlay = game.WaitFor("deliveryOverlay/TitleLabel  label  \"BaseTranslation/CheckA\"");
            Assert.Contains("deliveryOverlay/DescriptionLabel  label  \"Blue One\"", overlay);   // the check, in the waiting list
            // The repair request's checkType is the letter of the check: "A".
            Assert.Equal("A", game.RequestsTo("/1/aircraft/101/repair").Single().Form["checkType"]);
        }

        // The fleet list's first aircraft, its detail button, the details the server sends
        static string OpenFirstAircraftsDetails(TestGame game)
        {
            OpenFromTransitionPopup(game, "Avions", "MesAvionsButton");
            // The detail button of row 0, the bought aircraft.
            game.Click(game.PathOf("Aircrafts List/AircraftListModeData/G_GameObject/0/DetailButton"));
            // The name joins the maker and the model name, "ATR" and "ATR 72-600", then " / " and
            // the aircraft's name.
            return game.WaitFor("Aircraft Details/NameLabel  label  \"ATR ATR 72-600 / Blue One\"");   // model / name (aircraft/101)
        }

        [Fact]
        public void J08_SellAircraft_SendsTheAircraftAndShowsTheReward()
        {
            using var game = TestGame.AtHome("fleet-owned");
            OpenFirstAircraftsDetails(game);
            // On a bought aircraft this button sells; its confirmation popup opens next.
            game.Click("AMPopupManager/Aircraft Details/SellOrGiveBackButton");
            game.WaitFor("ContentUILabel  label  \"MicroPopup/AircraftDetail/Sell/Content\"");
            game.Click(game.PathOf("_popupPrefab(Clone)/Action1Button"));

            game.WaitFor("MicroPopup/RewardPopup/SellAircraft/Title");
            // The aircraftId sent, 101, is the same id as the one in the details request path.
            Assert.Equal("101", game.RequestsTo("/1/aircraft/sellOrStopRent").Single().Form["aircraftId"]);
            // After a sale no details remain on screen.
            Assert.DoesNotContain("Aircraft Details/NameLabel", game.Show());   // every popup closed
        }

        [Fact]
        public void J08_SellingAnAircraftInFlight_ShowsTheInFlightMessageAndKeepsTheDetails()
        {
            // In the "fleet-inflight" setup the sell request is answered with an error, error
            // 51201.
            using var game = TestGame.AtHome("fleet-inflight");
            OpenFirstAircraftsDetails(game);
            game.Click("AMPopupManager/Aircraft Details/SellOrGiveBackButton");
            game.Click(game.PathOf("_popupPrefab(Clone)/Action1Button"));

            // The error shown is a localisation key chosen by the client for this code, not the
            // text the server sent.
            string screen = game.WaitFor("MicroPopup/AircraftDetail/Sell/Error");   // error 51201: not the server's own text
            Assert.DoesNotContain("Aircraft in flight", screen);
            Assert.DoesNotContain("MicroPopup/RewardPopup/SellAircraft/Title", screen);
            // On this error the details stay open, unlike after a sale.
            Assert.Contains("Aircraft Details/NameLabel", screen);
            // A single sell request, with no retry after the error.
            Assert.Single(game.RequestsTo("/1/aircraft/sellOrStopRent"));
        }

        [Fact]
        public void J08_ReconfigureAircraft_SendsTheNewSeatsAndNameThenShowsTheDetailsAgain()
        {
            using var game = TestGame.AtHome("fleet-owned");
            OpenFirstAircraftsDetails(game);
            game.Click("AMPopupManager/Aircraft Details/ConfigurationOrRentDurationButton");

            const string config = "AMPopupManager/Aircraft Purchase Reconfiguration/";
            // The business input must first show the aircraft's current 4, so the values typed
            // next are not overwritten when the screen fills in the current seats.
            game.WaitFor(config + "_seatDistributionManager/_businessSlider/_seatInput  input  \"4\"");   // the aircraft's seats
            SetSeats(game, config + "_seatDistributionManager/_ecoSlider/_seatInput", "60");
            SetSeats(game, config + "_seatDistributionManager/_businessSlider/_seatInput", "7");
            game.Type(config + "_detailDisplay/_nameInput", "Blue Prime");
            game.Click(config + "ValidateButton");
            // The reconfiguration is sent only after its confirmation popup is accepted.
            game.Click(config + "_confirmationPopup/Action1Button");

            // Polls until the details have been asked for a second time and the reconfiguration
            // screen is gone. The details are reloaded after the change rather than edited in
            // place.
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/aircraft/101").Length == 2   // back to the details, asked again
                && !game.Show().Contains("Aircraft Purchase Reconfiguration/"), 10f));
            Assert.Contains("Aircraft Details/NameLabel", game.Show());
            var form = game.RequestsTo("/1/aircraft/reconfigure").Single().Form;
            Assert.Equal("101", form["aircraftId"]);
            Assert.Equal("Blue Prime", form["name"]);
            Assert.Equal("60", form["seatsEco"]);
            Assert.Equal("7", form["seatsBus"]);
            // The seats go from 70/4/0 to 60/7/0. First class, left untouched, is still sent as
            // "0".
            Assert.Equal("0", form["seatsFirst"]);
        }

        [Fact]
        public void J07_LeasedAircraftList_QuicklyExtendsALeaseThenByTheSlidersPlusButtonAndShowsTheDetailsAgain()
        {
            using var game = TestGame.AtHome("fleet-owned");
            OpenFromTransitionPopup(game, "Avions", "MesAvionsButton");
            game.WaitFor("Aircrafts List/AircraftListModeData/G_GameObject/0/AircraftNameLabel");
            // The footer's list switches between bought and leased aircraft. Item 0 is the leased
            // list.
            game.Click("Footer/buttonsParent/button/list");             // the footer's bought / leased list
            game.Click("Footer/buttonsParent/button/list/items/0");     // leased
            const string row = "AMPopupManager/Aircrafts List/Rental/G_GameObject/0/";
            string screen = game.WaitFor(row + "AircraftNameLabel  label  \"Dash 8-400 - Red Two\"");
            Assert.Contains(row + "Seats/AircraftSeatConfigLabel  label  \"78(78/0/0)\"", screen);
            // A path under "Payload/" would mean the payload part is present; the row itself is
            // still checked above.
            Assert.DoesNotContain(row + "Payload/", screen);             // no cargo: its payload hidden, not the row

            // the row's quick extension: 36 days left of 52 at most, extended by its second step of a week (50 days); then
            // 2 days from the most, no more quick extension
            Assert.Contains(row + "QuickExtendRentToggler/_collider  button\n", screen);
            game.Click(row + "QuickExtendRentToggler/_collider");
            // After one quick extension the button is expected disabled, no longer offered.
            game.WaitFor(row + "QuickExtendRentToggler/_collider  button  (disabled)");
            // A single request with the aircraft's id 102 in its path. Its form sends the days as
            // "50" by POST.
            var quick = Assert.Single(game.RequestsTo("/1/aircraft/102/extendRent"));
            Assert.Equal(("50", "POST"), (quick.Form["days"], quick.Method));

            game.Click(row + "DetailButton");
            // The leased aircraft's details name the maker and the model in full, then " / " and
            // the name.
            game.WaitFor("Aircraft Details/NameLabel  label  \"De Havilland Dash 8-400 / Red Two\"");
            game.Click("AMPopupManager/Aircraft Details/ConfigurationOrRentDurationButton");

            const string lease = "AMPopupManager/Aircraft Lease Reconfiguration/";
            game.WaitFor(lease + "_configDisplay/_ecoLabel");
            // The lease screen's plus button moves the period slider one step. The days sent
            // follow that step.
            game.Click(lease + "_leasePeriodManager/_plusButton/_buttonToggler/_collider");   // the slider's second step
            game.Click(lease + "ValidateButton");
            game.WaitFor(lease + "_confirmationPopup/ContentUILabel  label  \"Popup/PopupReconfigAvion/ConfirmPanel/Rental\"");
            game.Click(lease + "_confirmationPopup/Action1Button");

            Assert.True(game.Host.Until(() => game.RequestsTo("/1/aircraft/102").Length == 2   // back to the details, asked again
                && !game.Show().Contains("Aircraft Lease Reconfiguration/"), 10f));
            // Requests are listed in the order they were made, so [1] is the slider's extension,
            // after the quick one at [0].
            Assert.Equal("28", game.RequestsTo("/1/aircraft/102/extendRent")[1].Form["days"]);   // the slider's second step
        }

        [Fact]
        public void J06_BuyAircraft_ListsTheModelsConfiguresTwoPicksALiveryAndSendsThePurchase()
        {
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "AchatAvionButton");
            // The short-haul category lists the models to buy. Its list needs the footer's lines
            // too, as checked below.
            game.Click(game.PathOf("AircraftPurchaseCat/courtCourriersButton"));

            const string list = "Aircraft Purchase Model Choice/AircraftListModeData/G_GameObject/";
            // The row's name joins maker and model, and its price has no space before :dollars:.
            string screen = game.WaitFor(list + "0/AircraftNameLabel  label  \"ATR ATR 72-600\"");
            Assert.Contains(list + "0/PriceLabel  label  \"24,500,000:dollars:\"", screen);
            Assert.Contains(list + "0/AircraftSeatsLabel  label  \"74\"", screen);
            Assert.Contains(list + "1/PriceLabel  label  \"31,000,000:dollars:\"", screen);
            Assert.Contains("Footer/buttonsParent/button/label  label  \"Prefab/Lines_Button/ReferenceLine\"", screen);   // the footer's line filter
            Assert.Single(game.RequestsTo("/1/aircraft/buy/list/short"));
            // The lines request must be single, so the footer's line filter is not loaded twice.
            Assert.Single(game.RequestsTo("/1/lines/all"));   // the footer's lines, asked before the list is shown

            game.Click("AMPopupManager/" + list + "0/PurchaseButton");   // the row's buy button
            const string config = "AMPopupManager/Aircraft Purchase Configuration/";
            // The hub list opens on LYS without any choice made here. Its id, 12, is sent as hubId
            // at the end.
            game.WaitFor(config + "_detailDisplay/_hubList/label  label  \"LYS - Lyon Saint-Exupery\"");   // the latest hub bought
            SetSeats(game, config + "_seatDistributionManager/_ecoSlider/_seatInput", "60");
            SetSeats(game, config + "_seatDistributionManager/_businessSlider/_seatInput", "5");
            game.Type(config + "_detailDisplay/_nameInput", "Sky Four");
            game.Type(config + "_quantityInput", "2");
            // Trace: 2 × 24,500,000 = 49,000,000, and 0.61% of that is 298,900, which leaves
            // 48,701,100.
            game.WaitFor(config + "_priceLabel  label  \"Popup/PopupAircraftPurchaseConfiguration/Price 48,701,100:dollars:\"");   // 0.61 % off for 2
            game.Click(config + "NextButton");

            const string liveries = "AMPopupManager/Aircraft Purchase Livery Choice/grid/";
            game.WaitFor(liveries + "skinPrefab#1/priceLabel  label  \"Popup/PopupAircraftPurchaseLiveryChoice/Unlock\"");   // the liveries of the model
            // Selecting Sunrise, row #1 of the livery grid, adds its 40 AM coins to the total and
            // sends its skin id, 302.
            game.Click(liveries + "skinPrefab#1/button");   // "Sunrise", 40 AM coins
            game.Click("AMPopupManager/Aircraft Purchase Livery Choice/NextButton");

            const string confirmation = "AMPopupManager/Aircraft Purchase Confirmation/";
            screen = game.WaitFor(confirmation + "aircraftNameLabel  label  \"ATR 72-600 - Sky Four - Sunrise\"");
            Assert.Contains(confirmation + "ecoCountLabel  label  \"60\"", screen);
            Assert.Contains(confirmation + "affCountLabel  label  \"5\"", screen);
            // The total shows the dollar price and the livery's AM coins side by side, joined by "
            // + ".
            Assert.Contains(confirmation + "totalPriceLabel  label  \"Popup/PopupAircraftPurchaseConfiguration/Price 48,701,100:dollars: + 40:amc:\"", screen);
            game.Click(confirmation + "BuyButton");
            game.Click(confirmation + "buyPopup/Action1Button");

            game.WaitFor("deliveryOverlay/TitleLabel  label  \"MenuRoot/HomePage/DeliveryOverlay/AircraftPurchase\"");
            var form = game.RequestsTo("/1/aircraft/buy").Single().Form;
            // aircraftId is the model's id 7, not an aircraft's id. quantity carries the 2 typed
            // above.
            Assert.Equal("7", form["aircraftId"]);
            Assert.Equal("2", form["quantity"]);
            Assert.Equal("Sky Four", form["name"]);
            Assert.Equal("60", form["seatsEco"]);
            Assert.Equal("5", form["seatsBus"]);
            Assert.Equal("0", form["seatsFirst"]);
            // 12 is the hub preselected above, LYS, and 302 is Sunrise's skin id.
            Assert.Equal("12", form["hubId"]);
            Assert.Equal("302", form["skinId"]);
            // The livery choice's request puts the model id before getSkins, unlike the market's
            // getSkins/1 with its query.
            Assert.Single(game.RequestsTo("/1/shop/skin/7/getSkins"));
        }

        // A seat input of the configuration, typed and confirmed
        static void SetSeats(TestGame game, string input, string seats)
        {
            // The seat input only takes the typed count once it is confirmed with Return; the
            // tests send the seats only after that.
            game.Type(input, seats);
            game.Key("Return");
        }

        [Fact]
        public void J06_MoreAircraftThanTheCashAllows_CapsTheNumberAndTheDiscountAndSendsNoPurchase()
        {
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "AchatAvionButton");
            game.Click(game.PathOf("AircraftPurchaseCat/courtCourriersButton"));
            game.WaitFor("0/PriceLabel  label  \"24,500,000:dollars:\"");
            game.Click("AMPopupManager/Aircraft Purchase Model Choice/AircraftListModeData/G_GameObject/0/PurchaseButton");

            const string config = "AMPopupManager/Aircraft Purchase Configuration/";
            // The quantity starts at 1 and is awaited before typing, so the 50 is not overwritten
            // when the screen fills in that default.
            game.WaitFor(config + "_quantityInput  input  \"1\"");
            game.Type(config + "_quantityInput", "50");
            // Fifty is brought down to 30, the most this purchase allows.
            game.WaitFor(config + "_quantityInput  input  \"30\"");   // 30 at most
            // Trace: 30 × 24,500,000 = 735,000,000, and 5% off (36,750,000) leaves 698,250,000.
            game.WaitFor(config + "_priceLabel  label  \"Popup/PopupAircraftPurchaseConfiguration/Price 698,250,000:dollars:\"");   // 5 %: the list's maximum
            game.Click(config + "NextButton");
            // With no livery chosen the model's Standard livery stays selected and is named on the
            // confirmation.
            game.WaitFor("skinPrefab/nameLabel  label  \"ATR 72-600 - Standard\"");
            game.Click("AMPopupManager/Aircraft Purchase Livery Choice/NextButton");
            game.WaitFor("Aircraft Purchase Confirmation/aircraftNameLabel  label  \"ATR 72-600 - Standard\"");
            game.Click("AMPopupManager/Aircraft Purchase Confirmation/BuyButton");
            game.Click("AMPopupManager/Aircraft Purchase Confirmation/buyPopup/Action1Button");
            // The missing-dollars message replaces the purchase. The buy endpoint must never have
            // been called.
            game.WaitFor("ContentLabel  label  \"MissingResources/Dollars/Description\"");   // 698 M asked, 60 M in cash
            Assert.Empty(game.RequestsTo("/1/aircraft/buy"));
        }

        [Fact]
        public void J07_LeaseAircraft_SendsTheOfferTheNameTheWeeksAndTheHubThenShowsTheDelivery()
        {
            using var game = TestGame.AtHome("fleet");
            OpenFromTransitionPopup(game, "Avions", "LocationAvionButton");
            game.Click(game.PathOf("AircraftPurchaseCat/courtCourriersButton"));

            const string list = "AMPopupManager/Aircraft Purchase Model Choice/Rental/G_GameObject/";
            // 620,000 is the 500,000 deposit plus the 120,000 of one week.
            string screen = game.WaitFor(list + "0/PriceLabel  label  \"620,000:dollars:\"");   // deposit + first week
            Assert.Contains(list + "1/UnavailableLabel  label  \"Popup/PopupAircraftPurchaseModelChoice/UnavailableForRent\"", screen);
            Assert.Contains(list + "1/PurchaseButton  button  (disabled)", screen);
            // The click on a disabled button does nothing: the lease screen must not open, as the
            // next line checks.
            game.Click(list + "1/PurchaseButton");   // unavailable for rent: its button is off
            Assert.DoesNotContain("AMPopupManager/Aircraft Lease Configuration/", game.Show());
            game.Click(list + "0/PurchaseButton");   // the row's lease button

            const string lease = "AMPopupManager/Aircraft Lease Configuration/";
            screen = game.WaitFor(lease + "_detailDisplay/_hubList/label  label  \"LYS - Lyon Saint-Exupery\"");   // the latest hub bought
            // the period and its costs at once: the longest lease, 12 weeks of 120,000 and the deposit
            Assert.Contains(lease + "_leasePeriodManager/_leaseTimeLabel  label  \"12 Popup/PopupAircraftPurchaseConfiguration/Week\"", screen);
            // Trace: 12 weeks × 120,000 = 1,440,000; adding the 500,000 deposit gives the
            // 1,940,000 total.
            Assert.Contains(lease + "_leasePeriodManager/_leaseCostLabel  label  \"1,440,000 :dollars:\"", screen);
            Assert.Contains(lease + "_leasePeriodManager/_depositLabel  label  \"500,000 :dollars:\"", screen);
            Assert.Contains(lease + "_leasePeriodManager/_totalCostLabel  label  \"1,940,000 :dollars:\"", screen);
            // The minus button moves the period one week down, from 12 to 11. The weeks sent below
            // follow it.
            game.Click(lease + "_leasePeriodManager/_minusButton/_buttonToggler/_collider");   // a week less than the longest
            game.WaitFor(lease + "_leasePeriodManager/_leaseTimeLabel  label  \"11 Popup/PopupAircraftPurchaseConfiguration/Week\"");
            game.Type(lease + "_detailDisplay/_nameInput", "Sky Three");
            game.Click(lease + "LeaseButton");
            game.Click(lease + "_confirmationPopup/Action1Button");

            game.WaitFor("deliveryOverlay/TitleLabel  label  \"ATR 72-600\"");   // the waiting list opens on the delivery
            var form = game.RequestsTo("/1/aircraft/rent").Single().Form;
            // The lease is sent by the retailer offer id of the chosen row, 55, and not by the
            // model id.
            Assert.Equal("55", form["aircraftRetailerOfferId"]);
            Assert.Equal("Sky Three", form["name"]);
            // weeks carries the 11 chosen with the minus button, and hubId the preselected 12.
            Assert.Equal("11", form["weeks"]);
            Assert.Equal("12", form["hubId"]);
        }

        [Fact]
        public void J39_DeliverAll_PaysTheWaitingDeliveriesInAmCoinsOnceConfirmed()
        {
            using var game = TestGame.AtHome("fleet");
            // HomePage is the path prefix of the home page's objects. Its waiting list button
            // opens the left panel.
            game.Click(TestGame.HomePage + "WaitingListButton");
            string screen = game.WaitFor("WaitingList/G_GameObject/DeliveryItem/TitleLabel  label  \"Sky Three\"");
            // The deliver-all button's label appears only once the list has loaded, which is why
            // it is checked after a delivery row is seen.
            Assert.Contains("WaitingList/DeliverAllButtonLabel  label  \"MenuRoot/WaitingList/DeliveryAll\"", screen);   // labelled once the list is in
            game.Click("LeftOverlayPanelManager/WaitingList/DeliverAllButton");
            game.WaitFor("_confirmationFactory/_popupPrefab(Clone)/ContentUILabel  label  \"MenuRoot/WaitingList/PopupValidation/Paying/Label\"");   // 3 AM coins of 150
            // Nothing is sent before the payment is confirmed.
            Assert.Empty(game.RequestsTo("/1/event/validateall"));
            game.Click(game.PathOf("_confirmationFactory/_popupPrefab(Clone)/Action1Button"));
            game.WaitFor("bigRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/Delivery/Description\"");
            // One confirmation sends exactly one validateall request, and the big reward popup is
            // shown once it has been answered.
            Assert.Single(game.RequestsTo("/1/event/validateall"));
        }
    }
}
