// J11, J14 (and the helpers the finance tests share): the hub list and a hub's sale, a line's details.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class NetworkTests
    {
        internal static string PathOf(TestGame game, string name)
        {
            string? line = game.Show().Split('\n').FirstOrDefault(l => l.Split("  ")[0].EndsWith("/" + name) || l.Split("  ")[0] == name);
            Assert.True(line != null, name + " not on the screen:\n" + game.Show());
            return line!.Split("  ")[0];
        }

        // Signs in with the start data's account and waits for the home page.
        internal static TestGame LoggedIn(string data)
        {
            var game = TestGame.Start(data);
            game.WaitFor("_loginButton");
            game.Click(PathOf(game, "_loginButton"));
            game.Type(PathOf(game, "mailInput"), "Ada@Example.com");
            game.Type(PathOf(game, "passwordInput"), "secret1");
            game.Click(PathOf(game, "loginButton"));
            game.WaitFor("420,000 :dollars:");
            return game;
        }

        // The game's own call behind the menu button that opens the screen (the menu categories that hold those buttons
        // are scene data the host does not give yet).
        internal static void OpenPopupAsItsButtonDoes(TestGame game, System.Action open)
        {
            open();
            game.Wait(1f);
        }

        [Fact]
        public void J11_HubList_ListsTheHubsAndSellsOneMovingItsAircraftToAnother()
        {
            using var game = LoggedIn("network");
            game.Send("AMPopupManagerLink", "OpenTransitionPopup", "Reseau");   // the home page's network menu button
            game.Wait(1f);
            game.Click(PathOf(game, "GestionReseauButton"));

            string screen = game.WaitFor("LYS - Lyon");
            Assert.Contains("Network Hub List/G_GameObject/0/IataCityLabel  label  \"CDG - Paris\"", screen);
            Assert.Contains("Network Hub List/G_GameObject/1/BenefitsLabel  label  \"-20,000 :dollars:\"", screen);

            game.Click("AMPopupManager/Network Hub List/G_GameObject/1/uiButton#1");   // LYS's sell button
            screen = game.WaitFor("_newHubSelector/label  label  \"CDG\"");         // its aircraft go to the other hub
            Assert.Equal("12", game.RequestsTo("/1/hub/sell/prices").Single().Query["hubId"]);

            game.Send("AMPopupManager/Network Hub List", "OnSellHubButtonPressed");   // the sale popup's confirm button
            game.Wait(1f);
            var sale = game.RequestsTo("/1/hub/sell").Single();
            Assert.Equal("12", sale.Form["hubId"]);
            Assert.Equal("11", sale.Form["assignAircraftToHubId"]);
        }

        [Fact]
        public void J14_LineDetails_ShowsTheRouteAndAsksTheServerForTheLine()
        {
            using var game = LoggedIn("network");
            // What a row of the route list holds (NetworkRouteListEntry.SetLineDetails): the route and its hub.
            var route = UnityEngine.JsonUtility.FromJson<APIJSON.BFA_LINE.Route>(
                "{\"id\":301,\"distance\":465,\"ca\":250000,\"benefits\":80000,\"performance\":1," +
                "\"airportOne\":{\"iata\":\"CDG\",\"category\":10,\"country\":{\"flagPath\":\"\"}}," +
                "\"airportTwo\":{\"iata\":\"LYS\",\"city\":\"Lyon\",\"name\":\"Saint-Exupery\",\"category\":6,\"country\":{\"flagPath\":\"\"}}," +
                "\"incidents\":{\"incidentNb\":2},\"remainingDemand\":{\"eco\":120,\"bus\":-30,\"first\":5,\"cargo\":0}}");
            var hub = LoadingHandler.Hubs.hubList.Single(h => h.id == 11);
            OpenPopupAsItsButtonDoes(game, () => PopupOpener.HashOpenLineDetails(new System.Collections.Hashtable { { "route", route }, { "hub", hub } }));

            string screen = game.WaitFor("CDG / LYS");
            Assert.Contains("Line Details/airportNames  label  \"Lyon Saint-Exupery\"", screen);
            Assert.Contains("Line Details/distance  label  \"465 km\"", screen);
            Assert.Contains("Line Details/category  label  \"6\"", screen);
            Assert.Contains("Line Details/economy  label  \"120\"", screen);
            Assert.Contains("Line Details/business  label  \"-30\"", screen);
            Assert.Single(game.RequestsTo("/1/line/301"));
        }
    }
}
