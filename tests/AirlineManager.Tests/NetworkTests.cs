// J14 (and the helpers the finance tests share): a line's details from the logged-in game.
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

        // The game's own call behind the menu button that opens the screen (the Transition Popup's categories are prefab
        // data the host does not give yet). The popup layer's UICamera carries its Camera, as in Unity's scene.
        internal static void OpenPopupAsItsButtonDoes(TestGame game, System.Action open)
        {
            var cam = AMPopupManager.instance.GetComponentInChildren<UICamera>().gameObject;
            if (cam.GetComponent<UnityEngine.Camera>() == null) cam.AddComponent<UnityEngine.Camera>();
            open();
            game.Wait(1f);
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
