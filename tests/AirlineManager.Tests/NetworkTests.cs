// Hubs and lines (and the helpers the finance tests share): buying a hub, the hub list and a hub's sale, a subsidiary
// (frozen hub) and its retrieval, opening a line, a line's details, audits.
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    /// <summary>
    /// Each test starts its own TestGame from a named server fixture ("network" or
    /// "network-subsidiary") and disposes it through using. It drives the UI by object paths, then
    /// checks the screen text and the requests the game sent. Each screen line reads as a path, a
    /// component kind and the shown text. An Assert.Contains on a whole line therefore checks both
    /// the element and its exact text. A "#n" suffix on a path step picks the n-th later sibling of
    /// the same name, as ItemPrefab#1 picks Germany after ItemPrefab's France.
    /// </summary>
    public class NetworkTests
    {

        // The game's own call behind the menu button that opens the screen (the menu categories that hold those buttons
        // are scene data the host does not give yet).
        internal static void OpenPopupAsItsButtonDoes(TestGame game, System.Action open)
        {
            // Runs the game's opener directly, so the popup opens without a menu click.
            open();
            // Advances the game a second so the popup has opened before the caller waits on or
            // clicks anything in it.
            game.Wait(1f);
        }

        /// <summary>
        /// Path prefix of the hub list to buy from, shared by the helper and the tests that read or
        /// click its rows.
        /// </summary>
        const string HubSelection = "AMPopupManager/Hub Purchase Hub Selection";

        // Network menu -> "buy a hub" (two stars: the micro popup's second choice) -> Europe -> France: the hubs to buy.
        static string OpenFranceHubsToBuy(TestGame game)
        {
            // ClickMenu opens the named home menu and clicks the named button inside it.
            game.ClickMenu("Reseau", "AchatHubButton");
            game.Click("HubBuyMicroPopup/Action2Button");
            game.Wait(1f);
            game.Click("AMPopupManager/Hub Purchase Continent Selection/Europe");
            // WaitFor returns the whole screen text once the given text shows. Germany is the mark
            // that the country list has loaded.
            string countries = game.WaitFor("countryName  label  \"Germany\"");
            Assert.Contains("G_Grid/ItemPrefab/countryName  label  \"France\"", countries);             // ordered by name
            // The grid's first item, which is France because the countries are sorted by name.
            game.Click("AMPopupManager/Hub Purchase Country Selection/_countrySelection/G_Grid/ItemPrefab/button");
            // Row 1 (Marseille) showing means row 0 has been filled as well. The returned screen
            // lets callers check Nice's row without waiting again.
            return game.WaitFor(HubSelection + "/G_GameObject/1/_lineName  label  \"MRS - Marseille\"");
        }

        [Fact]
        public void J10_BuyAHub_ChoosesContinentCountryAndAirportAndBuysIt()
        {
            using var game = TestGame.AtHome("network");
            string screen = OpenFranceHubsToBuy(game);
            Assert.Contains(HubSelection + "/G_GameObject/0/_lineName  label  \"NCE - Nice\"", screen);
            Assert.Contains(HubSelection + "/G_GameObject/0/_priceLabel  label  \"1,500,000 :dollars:\"", screen);
            // The hub list is fetched once, with the country code FR as the last path step.
            Assert.Single(game.RequestsTo("/1/hubtobuy/FR"));

            game.Click(HubSelection + "/G_GameObject/0/PurchaseButton");
            screen = game.WaitFor("Hub Purchase Recap/_titleLabel  label  \"NCE - Nice\"");
            // The recap's sums: the raw price of 2,000,000 less 25% subsidies gives 2,000,000 ×
            // 0.75 = 1,500,000. That is the price the list showed for the row.
            Assert.Contains("Hub Purchase Recap/_rawPriceLabel  label  \"2,000,000 :dollars:\"", screen);
            Assert.Contains("Hub Purchase Recap/_subsidiesLabel  label  \"25%\"", screen);
            Assert.Contains("Hub Purchase Recap/_finalPriceLabel  label  \"1,500,000 :dollars:\"", screen);

            game.Click("AMPopupManager/Hub Purchase Recap/_purchaseButton");
            game.Click(game.PathOf("_confirmationFactory/_popupPrefab(Clone)/Action1Button"));   // confirms the purchase
            // Until polls for up to five seconds. The loaded hub list must reach three hubs, one
            // more than the CDG and LYS rows the hub list shows.
            Assert.True(game.Host.Until(() => LoadingHandler.Hubs.hubList.Length == 3, 5f));
            // The purchase request names the airport by its IATA code, not by an id.
            Assert.Equal("NCE", game.RequestsTo("/1/hub/buy").Single().Form["iata"]);
            Assert.Contains(LoadingHandler.Hubs.hubList, h => h.id == 13);
            game.WaitFor("RewardPopupManager/TwoButtonsBigRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/HubPurchase/Description\"");   // the congratulation
        }

        [Fact]
        public void J10_BuyAHub_InACountryWhoseHubsAreAllBought_SaysSoInsteadOfAList()
        {
            using var game = TestGame.AtHome("network");
            OpenFranceHubsToBuy(game);
            // Escape closes the hub selection, leaving the country list open.
            game.Key("Escape");   // back to the countries
            game.Wait(1f);
            game.Click("AMPopupManager/Hub Purchase Country Selection/_countrySelection/G_Grid/ItemPrefab#1/button");   // Germany
            // Waits for Germany's hub list (code DE), which this fixture answers with no hub left
            // to buy.
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/hubtobuy/DE").Length == 1, 5f));
            game.Wait(1f);
            // Find returns null for a missing object, hence the null-forgiving "!". The test needs
            // the object to exist and be active.
            Assert.True(game.Host.Find(HubSelection + "/_allHubsAlreadyPurchasedPopup")!.activeSelf);
            // No hub row was built at all, so the popup is the whole answer.
            Assert.DoesNotContain("_lineName", game.Show());
        }

        [Fact]
        public void J15_ExternalAudit_OfAHubToBuyShowsItsTaxAndDemand()
        {
            using var game = TestGame.AtHome("network");
            string screen = OpenFranceHubsToBuy(game);
            // The doubled backslash keeps a literal "\n" in the expected text, the way the screen
            // text writes the label's line break. The audit's price shows before it is bought.
            Assert.Contains(HubSelection + "/G_GameObject/0/_auditPrice  label  \"BaseTranslation/Audit\\n25,000 :dollars:\"", screen);

            game.Click(HubSelection + "/G_GameObject/0/_auditButton");
            game.Click(HubSelection + "/_auditConfirmationPopup/Action1Button");   // pays for the audit
            // The tax per flight only appears once the audit has been paid.
            screen = game.WaitFor(HubSelection + "/G_GameObject/0/_taxPerFlight  label  \"1,200 :dollars:\"");
            // The airport id 21 appears in the URL and again in the form.
            Assert.Equal("21", game.RequestsTo("/1/audit/external/new/21").Single().Form["airportId"]);
        }

        [Fact]
        public void J11_HubList_ListsTheHubsAndSellsOneMovingItsAircraftToAnother()
        {
            using var game = TestGame.AtHome("network");
            // ClickArea clicks the home page's area for the menu. PathOf then resolves the full
            // path of the button that the menu shows.
            game.ClickArea("Reseau");   // the home page's network menu button
            game.Wait(1f);
            game.Click(game.PathOf("GestionReseauButton"));

            string screen = game.WaitFor("LYS - Lyon");
            Assert.Contains("Network Hub List/G_GameObject/0/IataCityLabel  label  \"CDG - Paris\"", screen);
            // Row 1 is LYS, whose benefits are negative.
            Assert.Contains("Network Hub List/G_GameObject/1/BenefitsLabel  label  \"-20,000 :dollars:\"", screen);

            // The row's second uiButton. The first (no suffix) opens the hub's routes, as the
            // route-list test uses it.
            game.Click("AMPopupManager/Network Hub List/G_GameObject/1/uiButton#1");   // LYS's sell button
            screen = game.WaitFor("_newHubSelector/label  label  \"CDG\"");         // its aircraft go to the other hub
            // The sale prices are asked with LYS's id, 12, in the query string.
            Assert.Equal("12", game.RequestsTo("/1/hub/sell/prices").Single().Query["hubId"]);

            game.Click("AMPopupManager/Network Hub List/SellHubPopup/_sellHubCostLabel");   // the sale popup's confirm button
            game.Wait(1f);
            var sale = game.RequestsTo("/1/hub/sell").Single();
            Assert.Equal("12", sale.Form["hubId"]);
            // The aircraft go to hub 11, CDG, the hub the selector showed.
            Assert.Equal("11", sale.Form["assignAircraftToHubId"]);
            game.WaitFor("InGameNotifHandler/tween/SuccessObject  label  \"InGameNotification/SELLHUB/Success\"");   // the sale's banner
        }

        /// <summary>
        /// Path prefix of the subsidiary details popup.
        /// </summary>
        const string Subsidiary = "AMPopupManager/Subsidiary Details";

        // Network menu -> hub list -> a frozen hub's row (row 1: FRA, row 2: MUC): the subsidiary's details.
        static string OpenSubsidiary(TestGame game, int row)
        {
            game.ClickMenu("Reseau", "GestionReseauButton");
            game.WaitFor("MUC - Munich");
            // Rows counted from 0. In the "network-subsidiary" fixture, rows 1 and 2 are the
            // frozen hubs FRA and MUC.
            game.Click("AMPopupManager/Network Hub List/G_GameObject/" + row + "/uiButton");
            // The distance label is the mark that the details have loaded. The returned screen
            // carries all their fields.
            return game.WaitFor(Subsidiary + "/_lineDistance");
        }

        [Fact]
        public void J12_Subsidiary_ShowsTheFrozenHubAndRetrievesIt()
        {
            using var game = TestGame.AtHome("network-subsidiary");
            string screen = OpenSubsidiary(game, 1);
            Assert.Contains(Subsidiary + "/_iataCode  label  \"FRA - Frankfurt\"", screen);
            Assert.Contains(Subsidiary + "/_aircraftCount  label  \"4\"", screen);
            Assert.Contains(Subsidiary + "/_routeCount  label  \"2\"", screen);
            Assert.Contains(Subsidiary + "/_lineDistance  label  \"3,200\"", screen);
            // FRA is hub 14, whose frozen details are fetched once.
            Assert.Single(game.RequestsTo("/1/hub/14/frozen"));

            game.Click(Subsidiary + "/RetrieveButton");
            // Reads as cash / cost: 12,500,000 of cash against a cost of 3,000,000. The cost is
            // what the recap later shows.
            screen = game.WaitFor("Retrieve Conditions/_retrieveCostDetail/_detailLabel  label  \"12,500,000 :dollars: / 3,000,000 :dollars:\"");
            Assert.Contains("Retrieve Conditions/_hubLabel  label  \"FRA - Frankfurt - Frankfurt am Main\"", screen);
            Assert.Contains("Retrieve Conditions/_kmLessThanLimit/_detailLabel  label  \"8,600 km\"", screen);
            // The continue toggler is on because the cost (3,000,000) does not exceed the cash
            // (12,500,000).
            Assert.True(game.Host.Find("AMPopupManager/Subsidiary Details Retrieve Conditions/_continueRecoveryToggler")!.GetComponent<UIElementToggler>().IsEnabled);

            // Clicking the toggler's collider is how its continue action is pressed.
            game.Click("AMPopupManager/Subsidiary Details Retrieve Conditions/_continueRecoveryToggler/_collider");
            screen = game.WaitFor("Retrieve Recap/_cost  label  \"3,000,000 :dollars:\"");
            Assert.Contains("Retrieve Recap/_hubName  label  \"FRA\"", screen);
            Assert.Equal(2, game.RequestsTo("/1/hub/14/unfreeze").Length);   // the conditions, then the recap

            // These confirmations come from HomePopupManager's factory, not AMPopupManager.
            const string Confirmation = "HomePopupManager/_confirmationFactory/_popupPrefab(Clone)/";
            game.Click("AMPopupManager/Subsidiary Details Retrieve Recap/ContinueButton");
            game.WaitFor("ContentLabel  label  \"MicroPopup/SubsidiaryRetrieveConfirmation/ServicesWarning\"");   // its services changed
            game.Click(Confirmation + "Action1Button");
            game.WaitFor("ContentLabel  label  \"MicroPopup/SubsidiaryRetrieveConfirmation/Desc\"");
            game.Click(Confirmation + "Action1Button");
            // Only after the second confirmation does the retrieval itself go out, to a path
            // without the hub id. The hub id goes in the form instead.
            Assert.True(game.Host.Until(() => game.RequestsTo("/1/hub/unfreeze").Length == 1, 5f));
            Assert.Equal("14", game.RequestsTo("/1/hub/unfreeze").Single().Form["hubId"]);
        }

        [Fact]
        public void J12_Subsidiary_WhoseRetrievalCostsMoreThanTheCashCannotGoOn()
        {
            using var game = TestGame.AtHome("network-subsidiary");
            OpenSubsidiary(game, 2);
            game.Click(Subsidiary + "/RetrieveButton");
            // Here the cost, 20,000,000, exceeds the cash of 12,500,000.
            game.WaitFor("Retrieve Conditions/_retrieveCostDetail/_detailLabel  label  \"12,500,000 :dollars: / 20,000,000 :dollars:\"");
            var toggler = game.Host.Find("AMPopupManager/Subsidiary Details Retrieve Conditions/_continueRecoveryToggler")!.GetComponent<UIElementToggler>();
            Assert.False(toggler.IsEnabled);   // the continue button is off
            // No retrieval request was sent.
            Assert.Empty(game.RequestsTo("/1/hub/unfreeze"));
        }

        [Fact]
        public void J12_SubsidiaryBonus_ShowsTheSameSumsWhenOpenedAgain()
        {
            using var game = TestGame.AtHome("network-subsidiary");
            OpenSubsidiary(game, 1);
            const string Bonus = "AMPopupManager/Subsidiary Details Bonus/";
            game.Click(Subsidiary + "/BonusButton");
            string screen = game.WaitFor(Bonus + "_researchItem/SubsidiaryDetailsCarac/_value  label  \"60\"");   // research 50 + achievement 10
            Assert.Contains(Bonus + "_generalItem/SubsidiaryDetailsCarac/_value  label  \"260\"", screen);       // + services 120 + IATA 80
            game.Key("Escape");
            game.Wait(1f);
            // Reopening must recompute, not add to the last sums. A second pass added onto the
            // first would show 120 and 520.
            game.Click(Subsidiary + "/BonusButton");   // the same hub's bonuses again: the same sums
            screen = game.WaitFor(Bonus + "_researchItem/SubsidiaryDetailsCarac/_value  label  \"60\"");
            Assert.Contains(Bonus + "_generalItem/SubsidiaryDetailsCarac/_value  label  \"260\"", screen);
        }

        [Fact]
        public void J12_SubsidiaryBonus_WithoutAnAchievementBonus_ShowsTheResearchAlone()
        {
            using var game = TestGame.AtHome("network-subsidiary");
            OpenSubsidiary(game, 2);
            game.Click(Subsidiary + "/BonusButton");
            const string Bonus = "AMPopupManager/Subsidiary Details Bonus/";
            string screen = game.WaitFor(Bonus + "_researchItem/SubsidiaryDetailsCarac/_value  label  \"40\"");   // research 40, no achievement
            Assert.Contains(Bonus + "_generalItem/SubsidiaryDetailsCarac/_value  label  \"90\"", screen);       // + services 30 + IATA 20
        }

        [Fact]
        public void J13_OpenALine_FromAHubToAnAirportOfACountry()
        {
            using var game = TestGame.AtHome("network");
            game.ClickMenu("Reseau", "CreationLigneButton");
            // hubPrefab#1 is LYS, so the unsuffixed hubPrefab is CDG, whose tax the next line
            // checks.
            string screen = game.WaitFor("grid/hubPrefab#1/hubName  label  \"LYS - Lyon\"");
            Assert.Contains("Line Creation Hub Selection/grid/hubPrefab/taxesPerFlight  label  \"1,250 :dollars:\"", screen);
            game.Click("AMPopupManager/Line Creation Hub Selection/grid/hubPrefab/SelectButton");   // CDG's row
            game.Wait(1f);
            game.Click("AMPopupManager/Line Creation Continent Selection/Europe");
            game.WaitFor("countryName  label  \"Germany\"");
            // The grid's first item, France, as in the hub purchase.
            game.Click("AMPopupManager/Line Creation Country Selection/_countrySelection/G_Grid/ItemPrefab/button");   // France

            const string Lines = "AMPopupManager/Line Creation Line Selection/G_GameObject/";
            screen = game.WaitFor(Lines + "1/_lineName  label  \"BOD - Bordeaux\"");
            Assert.Contains(Lines + "0/_priceLabel  label  \"360,000 :dollars:\"", screen);
            // The country's lines are fetched once, with CDG's hub id 11 in the path.
            Assert.Single(game.RequestsTo("/1/line/open/11/33"));

            // Bordeaux (category 6) is below the hub's category (10): the game warns first; cancelled
            game.Click(Lines + "1/PurchaseButton");
            game.WaitFor("_warningPopup/ContentLabel  label  \"Popup/PopupLineCreationLineSelection/WarningPanel/Description\"");
            // Action2 cancels the warning, so no line is bought for Bordeaux.
            game.Click("AMPopupManager/Line Creation Line Selection/_warningPopup/Action2Button");

            // Row 0 is Nice, which passes without the warning.
            game.Click(Lines + "0/PurchaseButton");
            screen = game.WaitFor("Line Creation Buy Recap/_titleLabel  label  \"NCE - Nice\"");
            Assert.Contains("Line Creation Buy Recap/_finalPriceLabel  label  \"360,000 :dollars:\"", screen);
            game.Click("AMPopupManager/Line Creation Buy Recap/_purchaseButton");
            game.Click(game.PathOf("_confirmationFactory/_popupPrefab(Clone)/Action1Button"));
            game.Wait(1f);
            var open = game.RequestsTo("/1/line/open").Single();
            Assert.Equal("POST", open.Method);
            Assert.Equal("11", open.Form["hubId"]);
            Assert.Equal("NCE", open.Form["iata"]);
            // The stored value starts with the hub id, 11, that the form sent, followed by the new
            // line after the slash.
            Assert.Equal("11/302", API_AM_Info._lastLineBuy);   // the new line, kept for the aircraft rental that follows
            game.WaitFor("RewardPopupManager/TwoButtonsBigRewardPopup/ContentUILabel  label  \"MicroPopup/RewardPopup/LinePurchase/Description\"");   // the congratulation
        }

        [Fact]
        public void J14_RouteList_LineDetailsInternalAuditTypicalWeekAndDayThenClosingTheLine()
        {
            using var game = TestGame.AtHome("network");
            game.ClickMenu("Reseau", "GestionReseauButton");
            game.WaitFor("LYS - Lyon");
            // Row 0 is CDG, hub 11, whose lines the next request asks for.
            game.Click("AMPopupManager/Network Hub List/G_GameObject/0/uiButton");   // CDG's row: its routes
            const string row = "AMPopupManager/Network Route List/Horizontal/G_GameObject/0/";
            string screen = game.WaitFor(row + "IataCityLabel  label  \"LYS - Lyon\"");
            Assert.Contains(row + "BusDemandLabel  label  \"-30\"", screen);
            Assert.Equal("11", game.RequestsTo("/1/bfa/lines").Single().Query["hubId"]);
            game.Key("Escape");
            game.Key("Escape");                                                      // back to the hub list, then home
            // The hub list opened after a route list must show hubs again: LYS in row 1, not a
            // route row.
            game.ClickMenu("Reseau", "GestionReseauButton");                          // the hub list again, after a route list was seen: its hubs
            game.WaitFor("Network Hub List/G_GameObject/1/IataCityLabel  label  \"LYS - Lyon\"");
            game.Click("AMPopupManager/Network Hub List/G_GameObject/0/uiButton");
            game.WaitFor(row + "IataCityLabel  label  \"LYS - Lyon\"");

            game.Click(row + "uiButton");
            const string details = "AMPopupManager/Line Details/";
            // The line's details, opened from the route row's button.
            screen = game.WaitFor(details + "airportNames  label  \"Lyon Saint-Exupery\"");
            Assert.Contains(details + "distance  label  \"465 km\"", screen);
            Assert.Contains(details + "category  label  \"6\"", screen);

            // the prices: the internal audit, paid, gives the recommended prices
            game.Click(details + "PricesButton");
            const string prices = "AMPopupManager/Prices Management/";
            game.WaitFor(prices + "_ecoPriceLabel  label  \"120 :dollars:\"");
            // The audit's toggler is pressed through its collider and asks for confirmation before
            // paying.
            game.Click(prices + "_auditButtonToggler/_collider");
            game.Click(prices + "confirmationPopup/Action1Button");
            screen = game.WaitFor(prices + "_ecoRecommendedPriceLabel  label  \"150 :dollars:\"");
            Assert.DoesNotContain(prices + "confirmationPopup/", screen);   // the confirmation closed
            Assert.Single(game.RequestsTo("/1/audit/internal/new/301"));
            game.Key("Escape");

            // the typical week: each aircraft with its days (Blue One Monday, Red Two Monday and Sunday); Monday's day lists them
            game.Click(details + "TypicalWeekButton");
            const string week = "AMPopupManager/Line Typical Week/";
            screen = game.WaitFor(week + "_grid/_aircraftPrefab#1/_aircraftNameLabel  label  \"Dash 8-400\\nRed Two\"");
            Assert.Contains(week + "_grid/_aircraftPrefab/_aircraftNameLabel  label  \"ATR 72-600\\nBlue One\"", screen);
            // The tuple checks three day sprites at once for Red Two. Monday and Sunday are on,
            // Tuesday off.
            Assert.Equal((true, false, true), (game.Host.Find(week + "_grid/_aircraftPrefab#1/Monday")!.GetComponent<UISprite>().enabled,
                game.Host.Find(week + "_grid/_aircraftPrefab#1/Tuesday")!.GetComponent<UISprite>().enabled, game.Host.Find(week + "_grid/_aircraftPrefab#1/Sunday")!.GetComponent<UISprite>().enabled));
            // No aircraft flies on Tuesday (Blue One Monday, Red Two Monday and Sunday), so that
            // day's button is disabled.
            Assert.Contains(week + "Tuesday/_collider  button  (disabled)", screen);
            game.Click(week + "Monday/_collider");
            // The day's flight rows are named by their take-off time.
            screen = game.WaitFor("Line Typical Day/G_GameObject/2026-12-14 08:15:00.000000/_ecoRemaining  label  \"260\"");   // 400 asked, 2 x 70 carried
            Assert.Contains("Line Typical Day/ecoPaxLabel  label  \"260\"", screen);   // the day's totals: what remains of the demand at its end
            // The day's business total, read off the same screen.
            Assert.Contains("Line Typical Day/busPaxLabel  label  \"52\"", screen);
            game.Key("Escape");
            game.Key("Escape");

            // Selling closes the line once the confirmation's first button is pressed.
            game.Click(details + "SellButton");
            game.Click(game.PathOf("_confirmationFactory/_popupPrefab(Clone)/Action1Button"));
            game.WaitFor("InGameNotifHandler/tween/SuccessObject  label  \"InGameNotification/SELLROUTE/Success\"");
            Assert.Equal("301", game.RequestsTo("/1/line/close").Single().Form["lineId"]);
        }

        // "Line Efficiency" (its opener hands the line and its hub, as a line row holds them) asks the server for the
        // line's efficiency and shows each aircraft flying it, with the days of the week it flies.
        [Fact]
        public void J14_LineEfficiency_ShowsTheAircraftOfTheLineAndTheirDays()
        {
            using var game = TestGame.AtHome("network");
            // JsonUtility fills only the two given fields. Every other field of the profile keeps
            // its default.
            var line = UnityEngine.JsonUtility.FromJson<APIJSON.LINE.LineProfile>("{\"id\":301,\"name\":\"CDG / LYS\"}");
            var hub = new APIJSON.HUBS.Hubs { id = 11, name = "CDG Paris" };
            // The opener reads the line and the hub from the Hashtable under these two keys.
            OpenPopupAsItsButtonDoes(game, () => PopupOpener.HashOpenLineEfficiency(new System.Collections.Hashtable { { "lineProfile", line }, { "lastHub", hub } }));

            const string Plane = "AMPopupManager/Line Efficiency/planeGrid/planePrefab/";
            string screen = game.WaitFor(Plane + "planeName  label  \"Blue One\"");
            Assert.Contains(Plane + "planeType  label  \"ATR 72-600\"", screen);
            Assert.Contains(Plane + "Day1/dayLabel  label  \"monday\"", screen);
            // The plane's Monday toggle is on and its Tuesday toggle off, as the typical week
            // showed for Blue One.
            Assert.Contains(Plane + "Day1/toggle  toggle  on", screen);
            Assert.Contains(Plane + "Day2/toggle  toggle  off", screen);
            Assert.Contains("Line Efficiency/lineTitle  label  \"CDG / LYS\"", screen);
            // The efficiency is fetched once, with the line id in the path.
            Assert.Single(game.RequestsTo("/1/line/301/efficiency"));
        }
    
        // The older screens: "Line Efficiency"'s buy button opens "Aircraft Buying"; its short-haul button opens
        // "Aircraft Buying List", which shows the models of that category that the server lists.
        [Fact]
        public void J06_LineEfficiency_BuyButton_OpensTheAircraftBuyingListOfACategory()
        {
            using var game = TestGame.AtHome("network");
            var line = UnityEngine.JsonUtility.FromJson<APIJSON.LINE.LineProfile>("{\"id\":301,\"name\":\"CDG / LYS\"}");
            // Only the hub's id is set here.
            OpenPopupAsItsButtonDoes(game, () => PopupOpener.HashOpenLineEfficiency(new System.Collections.Hashtable { { "lineProfile", line }, { "lastHub", new APIJSON.HUBS.Hubs { id = 11 } } }));
            game.WaitFor("planeName  label  \"Blue One\"");
            game.Click("AMPopupManager/Line Efficiency/buyAircraft");
            // Waits until the category buttons exist before clicking the first.
            game.WaitFor("Aircraft Buying/BUTTONS/UIButton  button");
            game.Click("AMPopupManager/Aircraft Buying/BUTTONS/UIButton");   // short haul

            const string Model = "AMPopupManager/Aircraft Buying List/_aircraftGrid/_aicraftPrefab/Parent/";
            string screen = game.WaitFor(Model + "Title  label  \"AIRBUS\\nA320\"");
            // These older screens write prices in their own format, not with the ":dollars:" token
            // of the newer ones.
            Assert.Contains(Model + "Price  label  \"48 000 000 $\"", screen);
            Assert.Contains(Model + "Carac/Rayon/0  label  \"6100 KM\"", screen);
            // The model list is fetched once, with the category as the last path step.
            Assert.Single(game.RequestsTo("/1/aircraft/buy/list/short"));
        }
    }
}
