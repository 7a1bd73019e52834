// Planning: from the home page's Planning transition button to the hub, its aircraft, the line and the week's
// flights, planned automatically (the footer's auto planning button), sent to the server, then copied to another aircraft.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class PlanningTests
    {
        const string Week = "AMPopupManager/Planning Weekly Flights/_planningWeeklyFlights/";

        // The Planning transition button, the first hub, the aircraft of that row, the latest line (CDG - NCE): its week
        static void OpenTheWeekOfNice(TestGame game, int aircraftRow)
        {
            OpenTheLinesOf(game, aircraftRow);
            game.Click("AMPopupManager/Planning Line Selection/ListData#1/G_GameObject/0/PlanningButton");
            game.WaitFor(Week + "_lineAndHubLabel  label  \"CDG - NCE\"");
        }

        // The Planning transition button, the first hub, the aircraft of that row: its line list
        static void OpenTheLinesOf(TestGame game, int aircraftRow)
        {
            game.ClickArea("Planning");
            game.Wait(1f);
            game.Click(game.PathOf("PlanningCat/PlannifierVolsButton"));
            game.WaitFor("ItemPrefab/hubName  label  \"CDG - Paris\"");
            game.Click(game.PathOf("ItemPrefab/button"));
            game.WaitFor("AMPopupManager/Planning Aircraft Selection/G_GameObject/1/_nameLabel");
            game.Click("AMPopupManager/Planning Aircraft Selection/G_GameObject/" + aircraftRow);
            game.WaitFor("AMPopupManager/Planning Line Selection/ListData#1/G_GameObject/0/_airportNameLabel  label  \"Nice Cote d'Azur\"");
        }

        [Fact]
        public void J16_PlanAWeek_HubAircraftLineThenAutoPlanningAsTheDemandAllowsThenCopyToAnotherAircraftThenDelete()
        {
            using var game = TestGame.AtHome("planning");
            game.ClickArea("Planning");
            game.Wait(1f);
            game.Click(game.PathOf("PlanningCat/PlannifierVolsButton"));
            string screen = game.WaitFor("ItemPrefab/hubName  label  \"CDG - Paris\"");
            Assert.Contains("ItemPrefab/tax  label  \"1,250 :dollars: BaseTranslation/PerFlight\"", screen);
            game.Click(game.PathOf("ItemPrefab/button"));

            const string aircraft = "AMPopupManager/Planning Aircraft Selection/G_GameObject/";
            screen = game.WaitFor(aircraft + "1/_nameLabel  label  \"Green Three\"");
            Assert.Contains(aircraft + "0/_seatsLabel  label  \"70 / 4 / 0\"", screen);
            Assert.Equal("11", game.RequestsTo("/1/bfa/aircraft").Last().Query["hubId"]);   // the hub's aircraft only
            game.Click(aircraft + "0");

            const string lines = "AMPopupManager/Planning Line Selection/ListData#1/G_GameObject/";
            screen = game.WaitFor(lines + "0/_airportNameLabel  label  \"Nice Cote d'Azur\"");   // the latest line first
            Assert.Contains(lines + "1/_seatsInfoLabel  label  \"[00F616]900[-]/[00F616]60[-]/[00F616]10[-]\"", screen);   // today's (Thursday) remaining demand
            Assert.DoesNotContain(lines + "0/Cargo/", screen);   // an airline without cargo: the lines' cargo demand hidden, not the lines
            Assert.Single(game.RequestsTo("/1/planning/lines/101"));
            game.Click(lines + "0/PlanningButton");

            const string week = "AMPopupManager/Planning Weekly Flights/_planningWeeklyFlights/";
            screen = game.WaitFor(week + "_lineAndHubLabel  label  \"CDG - NCE\"");
            Assert.Contains(week + "_aircraftSeatsLabel  label  \"74 (70, 4, 0)\"", screen);
            Assert.Contains(week + "PlanningFlight#1/_nameLabel  label  \"CDG - LYS\"", screen);   // the flight already planned
            game.Click("Footer/buttonsParent/button");   // the footer's auto planning button
            game.Click("AMPopupManager/Planning Weekly Flights/_autoPlanningPopup/_validateButton");

            // 300 economy seats a day are two round trips of 70 seats; Saturday's 100 are not enough: the popup says so
            screen = game.WaitFor("AMPopupManager/Planning Weekly Flights/_postAutoPlanningInfoPopup/ContentUILabel  label  \"Popup/PlanningWeeklyFlightsPopup/PostAutoPlanningInfoPopup/Content1\\n\\n\"");
            Assert.Equal(12, screen.Split('\n').Count(l => l.Contains("/_nameLabel  label  \"CDG - NCE\"")));
            var form = game.RequestsTo("/1/planning/add/101").Single().Form;
            Assert.Equal("22", form["lineId"]);
            Assert.Equal("0,5400,86400,91800,172800,178200,259200,264600,345600,351000,518400,523800", form["takeOffTime[]"]);   // every one, answered as many (not as a flight added by hand)

            // then the week is copied to the hub's other aircraft: it is ticked, the warning names it, confirming sends it
            game.Click("Footer/buttonsParent/button#1");   // the footer's copy button
            const string copy = "AMPopupManager/Planning Copy/";
            screen = game.WaitFor(copy + "G_GameObject/0/_nameLabel  label  \"Green Three\"");   // not the aircraft copied from
            Assert.Contains(copy + "_hubLabel  label  \"CDG\"", screen);
            game.Click(copy + "G_GameObject/0/_selectToggle");
            game.Click(copy + "_confirmButton");
            game.WaitFor(copy + "_planningChangeWarningPopup/ContentLabel  label  \"Popup/PlanningCopy/ChangeWarning\\nGreen Three\"");
            game.Click(copy + "_planningChangeWarningPopup/Action1Button");
            for (int i = 0; i < 20 && game.RequestsTo("/1/planning/setMany").Length == 0; i++) game.Wait(0.1f);
            Assert.Equal("{\"aircrafts\":[{\"id\":103,\"routes\":[{\"id\":21,\"tots\":[28800]},{\"id\":22,\"tots\":[0,5400,86400,91800,172800,178200,259200,264600,345600,351000,518400,523800]}]}]}",
                game.RequestsTo("/1/planning/setMany").Single().Form["planning"]);

            // the copy's success popup leads back to the week, whose footer deletes it
            game.Click(copy + "_copySuccessfulPopup/CloseWidget");
            game.WaitFor("Footer/buttonsParent/button#2  button");
            Assert.DoesNotContain(copy, game.Show());
            game.Click("Footer/buttonsParent/button#2");
            game.Click("AMPopupManager/Planning Weekly Flights/_deletePlanningPopup/Action1Button");
            game.WaitFor("InGameNotifHandler/tween/SuccessObject  label  \"InGameNotification/PLANNING_DELETE_PLANNING/Success\"");
            Assert.Single(game.RequestsTo("/1/planning/delete/101"));
        }

        [Fact]
        public void J16_LineList_ClosedAndOpenedAgain_OnlyTheOpenListFollowsTheCountryChosen()
        {
            using var game = TestGame.AtHome("planning");
            const string aircraft = "AMPopupManager/Planning Aircraft Selection/G_GameObject/";
            const string lines = "AMPopupManager/Planning Line Selection/ListData#1/G_GameObject/";
            OpenTheLinesOf(game, 0);

            // the first list's filter, then the list closed (back to the aircraft) and opened again
            var closedList = game.Host.Find("AMPopupManager/Planning Line Selection")!.GetComponent<PlanningLineSelection>();
            var closedFilter = (LinePlanningFilterHandler)typeof(PlanningLineSelection)
                .GetField("_filter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(closedList)!;
            int closedFilterRuns = 0;
            closedFilter.OnFilterChanged += _ => closedFilterRuns++;
            game.Key("Escape");
            game.Wait(1f);
            game.Click(aircraft + "0");
            game.WaitFor(lines + "0/_airportNameLabel  label  \"Nice Cote d'Azur\"");

            game.Click("Footer/buttonsParent/button/list");   // the footer's country list: France
            game.Click("Footer/buttonsParent/button/list/items/0");
            string screen = game.WaitFor("Footer/buttonsParent/button/label  label  \"France\"");
            Assert.Contains(lines + "1/_airportNameLabel  label  \"Lyon Saint-Exupery\"", screen);   // the open list: France's lines
            Assert.Equal(0, closedFilterRuns);   // the closed list's filter no longer follows the footer
        }

        [Fact]
        public void J16_AFlightDraggedOntoTheWeek_IsAddedAtTheHourAndDayWhereItIsDropped()
        {
            using var game = TestGame.AtHome("planning");
            OpenTheWeekOfNice(game, 2);   // Red Five, its week empty
            Assert.DoesNotContain(Week + "PlanningFlight#1/", game.Show());

            game.Drag(Week + "_lineLabelBackground", Week + "_deleteFlightPanel/_deletionArea");   // dropped on the deletion area: no flight
            Assert.Empty(game.RequestsTo("/1/planning/add/105"));
            Assert.DoesNotContain(Week + "PlanningFlight#1/", game.Show());
            game.Drag(Week + "_lineLabelBackground", Week + "PlanningTuesday/10h");   // the line's label dropped on Tuesday 10:00
            game.WaitFor("InGameNotifHandler/tween/SuccessObject  label  \"InGameNotification/PLANNING_ADD_FLIGHT/Success\"");
            var form = game.RequestsTo("/1/planning/add/105").Single().Form;
            Assert.Equal("22", form["lineId"]);
            Assert.Equal("122400", form["takeOffTime"]);   // 1 day and 10 hours after Monday 00:00
            Assert.Contains(Week + "PlanningFlight#1/_nameLabel  label  \"CDG - NCE\"", game.Show());
        }

        [Fact]
        public void J16_RefusedAutoPlanning_TakesItsFlightsOffTheWeekAndDeletingAllEmptiesIt()
        {
            using var game = TestGame.AtHome("planning");
            OpenTheWeekOfNice(game, 1);   // Green Three, whose new flights the server refuses
            game.Click("Footer/buttonsParent/button");   // auto planning
            game.Click("AMPopupManager/Planning Weekly Flights/_autoPlanningPopup/_validateButton");

            game.WaitFor("InGameNotifHandler/tween/FailObject  label  \"InGameNotification/PLANNING_AUTOPLANNING/Failed\"");
            game.Wait(0.5f);   // the flights go a few a frame
            string[] screen = game.Show().Split('\n');
            Assert.DoesNotContain(screen, l => l.StartsWith(Week) && l.Contains("_nameLabel  label  \"CDG - NCE\""));
            Assert.Contains(Week + "PlanningFlight#1/_nameLabel  label  \"CDG - LYS\"", screen);   // the week's own flight stays
            Assert.Equal("22", game.RequestsTo("/1/planning/add/103").Single().Form["lineId"]);

            game.Click("Footer/buttonsParent/button#2");   // delete the week, once confirmed
            game.Click("AMPopupManager/Planning Weekly Flights/_deletePlanningPopup/Action1Button");
            game.WaitFor("InGameNotifHandler/tween/SuccessObject  label  \"InGameNotification/PLANNING_DELETE_PLANNING/Success\"");
            Assert.Single(game.RequestsTo("/1/planning/delete/103"));
            game.Wait(0.2f);
            Assert.DoesNotContain(Week + "PlanningFlight#1/", game.Show());

            game.Click("Footer/buttonsParent/button#3");   // the footer's finish button: back home, the next flight told
            string home = game.WaitFor("_nextFlightFactory/_popupPrefab(Clone)/ContentUILabel  label  \"Popup/NextFlight/NoFlight\"");
            Assert.DoesNotContain("AMPopupManager/Planning Weekly Flights/", home);
        }
    }
}
