// The home page and its menus (issue 23): each area's screen opens by clicks on the home page's buttons; the home page's
// objects start when the game shows the home page.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class HomePageTests
    {
        [Fact]
        public void HomePage_EachAreasButton_OpensItsMenuWhoseButtonsOpenTheAreasScreensAndTheShopButtonTheShop()
        {
            using var game = TestGame.AtHome("start");
            foreach (var (area, button, screen) in new[] { ("Avions", "MesAvionsButton", "Aircrafts List"), ("Reseau", "GestionReseauButton", "Network Hub List"),
                ("Planning", "PlanningJourButton", "Daily Flights"), ("Administration", "PersonnelButton", "Staff General Informations"), ("Jeux", "RoueTravelcardsButton", "TC Wheel") })
            {
                game.ClickArea(area);
                game.WaitFor("Transition Popup/" + area + "Cat/" + button + "  button");
                game.Click("AMPopupManager/Transition Popup/" + area + "Cat/" + button);
                game.WaitFor("AMPopupManager/" + screen + "/");
            }
            Assert.Single(game.RequestsTo("/1/wheelTCGame/rules"));

            game.Click(TestGame.HomePage + "ShopPopupButton");
            game.WaitFor("AMPopupManager/Shop Popup/Packs/");
        }

        [Fact]
        public void J41_News_IsAskedForTheSignedInAirlineOnceTheHomePageShows()
        {
            using var game = TestGame.Start("start");
            game.Wait(1f);
            Assert.DoesNotContain(game.Requests, r => r.Path.Contains("/news/"));   // the launch screen: no one signed in
            game.LogIn();
            game.WaitFor("420,000 :dollars:");
            Assert.True(game.Host.Until(() => game.Requests.Any(r => r.Path.Contains("/news/")), 10f));
            Assert.StartsWith("/1/news/", game.Requests.Single(r => r.Path.Contains("/news/")).Path);
        }
    }
}
