// The shop (offers, AM+ and ads, workshop, cards wallet, gifts) from the logged-in game. The store stand-in answers
// unpaid (no product, no ad): what shows is the game's own handling of that; what the server grants works from its answers.
using System.Collections;
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class ShopTests
    {
        const string Shop = "AMPopupManager/Shop Popup/";

        // The home page's shop button (ShopPopupButton: the packs), then the shop's left menu button of the category
        static TestGame OpenShop(string data, string category)
        {
            var game = TestGame.AtHome(data);
            game.Click(TestGame.HomePage + "ShopPopupButton");
            game.Wait(1f);
            if (category != "Packs")
                game.Click(Shop + (category == "CardsWallet" ? "_cardsWalletButtonObject" : "_leftMenuGrid/" + category));
            game.Wait(1f);
            return game;
        }

        [Fact]
        public void J32_Gifts_CollectsTheWorkshopsFreeGiftFromTheServer()
        {
            using var game = OpenShop("shop", "Workshop");
            const string gift = Shop + "Workshop/container/UIGrid#1/_workshopGiftPrefab";
            game.WaitFor(gift + "/_title  label  \"Daily gift\"");
            Assert.Contains(gift + "/_buyPrice  label  \"BaseTranslation/Free\"", game.Show());

            game.Click(gift + "/_buyButton");                                               // a gift: collected at once, no price to confirm
            game.Wait(1f);
            var collect = game.RequestsTo("/1/shop/workshop/enable").Single();
            Assert.Equal("73", collect.Form["bonusId"]);
            Assert.Equal("true", collect.Form["isGiftBonus"]);
        }

        [Fact]
        public void J31_CardsWallet_ShowsThePacksAndBuysOneWithTravelCards()
        {
            using var game = OpenShop("shop", "CardsWallet");                               // the wallet is on (loading/1 cardHolderStatus)
            const string packs = Shop + "CardsWallet/ShopPurchasableCardPack";
            game.WaitFor(packs + "#1/_buyPrice  label  \"12 :tc:\"");
            string screen = game.Show();
            Assert.Contains(packs + "/_buyPrice  label  \"BaseTranslation/Free\"", screen);  // the free pack of the day
            Assert.Contains(packs + "#2/_buyPrice  label  \"60 :tc:\"", screen);
            Assert.Contains(packs + "#3/_buyPrice  label  \"Popup/PopupBoutique/CardHolder/ComeBack\"", screen);   // not available yet
            Assert.Single(game.RequestsTo("/1/shop/cardHolder"));

            game.Click(packs + "#1/_buyButton");                                            // the pack's details
            game.WaitFor("_cardPackDetails/_titleLabel  label  \"FINANCIAL PACK\"");
            Assert.Contains("_cardPackDetails/_buyButtonLabel  label  \"12 :tc:\"", game.Show());
            game.Click(Shop + "_cardPackDetails/_buyButton");                               // 12 of the player's 20 travel cards
            game.WaitFor(Shop + "_cardPackOpeningPopup/_cardRewardsGridContainer/_cardRewardPrefab/_cardEffectLabel  label  \"+5% income\"");   // the pack's cards
            Assert.Equal("6", game.RequestsTo("/1/shop/cardHolder/buy").Single().Form["cardHolderId"]);
            Assert.True(game.Host.Until(() => !game.Show().Contains("_cardPackDetails/_titleLabel"), 3f), "the pack's details stay open");   // closed behind the opened pack
            const string opening = Shop + "_cardPackOpeningPopup/";
            game.Click(opening + "_cardPackTexture");                                       // the pack opens
            game.Wait(2f);
            game.Click(opening + "_cardRewardsGridContainer/_cardRewardPrefab");             // its only card turned: no more to open, the close button
            game.WaitFor(opening + "_closeButton  button");
            Assert.DoesNotContain(opening + "_openAllCardsButtonObject", game.Show());
            int agenda = game.RequestsTo("/1/agenda/objectives").Length;
            game.Click(opening + "_closeButton");                                           // the opening screen fades out, back to the wallet
            Assert.True(game.Host.Until(() => game.Host.Find(Shop + "_cardPackOpeningPopup")!.GetComponent<UIPanel>().alpha == 0f, 3f), "the opened pack stays shown");
            Assert.Equal(agenda + 1, game.RequestsTo("/1/agenda/objectives").Length);
            Assert.Contains(packs + "#1/_buyButton  button", game.Show());

            game.Click(Shop + "CardsWallet/CardsCollectionButton");                          // every card of the collection
            game.WaitFor("AMPopupManager/Shop Cards Collection Popup/_gridContainer/_greenCardPrefab/_firstLabel  label  \"+5% income\"");
        }

        [Fact]
        public void J29_AmPlus_NotSubscribedShowsTheOfferAndSubscribesWithAmCoins()
        {
            using var game = OpenShop("shop", "Packs");
            game.Click(Shop + "_leftMenuGrid/AmPlus");                                       // the AM+ category's button
            const string amPlus = Shop + "AmPlus/ShopPurchasableAmPlus";
            game.WaitFor(amPlus + "/_buyPrice  label  \"30 BaseTranslation/Days = 120 :amc:\"");   // the server's 30-day price
            Assert.Single(game.RequestsTo("/1/subscription"));
            Assert.False(API_AM_Info.IsAMPlus);                                               // not subscribed: the classic account's skin

            game.Click(amPlus + "/_buyButton");
            game.WaitFor("_confirmationPopup/ContentLabel  label  \"Popup/PopupShop/AmPlus/SubscribeNowConfirmationText\"");
            game.Click(Shop + "_confirmationPopup/Action1Button");                            // 120 of the player's 150 AM coins
            game.Wait(1f);
            var payment = game.RequestsTo("/1/subscription/validate").Single();
            Assert.Equal("5", payment.Form["id"]);
            Assert.Equal("120", payment.Form["amount"]);
            game.WaitFor("RewardPopupManager/smallRewardPopup/ContentUILabel  label  \"Popup/PopupShop/AmPlus/Subscribed\"");   // the subscription's reward
            game.Click("RewardPopupManager/smallRewardPopup/button");                          // the page again, subscribed: its days counter
            Assert.True(game.Host.Until(() => !game.Show().Contains("RewardPopupManager/smallRewardPopup/"), 5f), "the reward popup stays open");
            game.Wait(2f);                                                                       // the digits roll, then stop on 30 days
            Assert.Contains(amPlus + "/Hundreds  label  \"0\"\n" + amPlus + "/Tens  label  \"3\"\n" + amPlus + "/Ones  label  \"0\"", game.Show());
        }

        // The shop's left menu from the home page's shop button: each page shows alone, the cards wallet its packs,
        // then the AM+ page the server's offer.
        [Fact]
        public void J29_AmPlusPage_AfterTheWorkshopAndCardsPages_ShowsTheOfferAlone()
        {
            using var game = TestGame.AtHome("shop");
            game.Click(TestGame.HomePage + "ShopPopupButton");
            game.WaitFor(Shop + "Packs/container/_purchasablePackItemPrefab#1/_buyPrice  label  \"30 :amc:\"");
            game.Click(Shop + "_leftMenuGrid/Workshop");
            game.WaitFor(Shop + "Workshop/container/UIGrid/_workshopPurchasablePrefab/_title  label  \"Fuel saver\"");
            game.Click(Shop + "_cardsWalletButtonObject");
            string screen = game.WaitFor(Shop + "CardsWallet/ShopPurchasableCardPack#1/_buyPrice  label  \"12 :tc:\"");
            Assert.Contains(Shop + "CardsWallet/ShopPurchasableCardPack#3/_countdownLabel  label  \"23:59:59\"", screen);
            Assert.DoesNotContain(Shop + "Workshop/container", screen);

            game.Click(Shop + "_leftMenuGrid/AmPlus");
            screen = game.WaitFor(Shop + "AmPlus/ShopPurchasableAmPlus/_buyPrice  label  \"30 BaseTranslation/Days = 120 :amc:\"");
            Assert.DoesNotContain(Shop + "Packs/container", screen);
            Assert.DoesNotContain(Shop + "CardsWallet/ShopPurchasableCardPack", screen);
            game.Key("Escape");                                                               // the shop forgets its pages' data on closing
            Assert.True(game.Host.Until(() => !game.Show().Contains(Shop + "AmPlus/"), 10f), "the shop stays open");
        }

        [Fact]
        public void J28_Offers_SwapsAmCoinsForTravelCards()
        {
            using var game = OpenShop("shop", "Packs");
            const string tiles = Shop + "Packs/container/_purchasablePackItemPrefab";
            game.WaitFor(tiles + "#1/_title  label  \"Card swap\"");
            string screen = game.Show();
            Assert.Contains(tiles + "#1/_buyPrice  label  \"30 :amc:\"", screen);
            Assert.Contains(tiles + "#2/_title  label  \"Big card swap\"", screen);   // (the offers of /1/shop/offers/all, kept by the shop for the game's run)

            game.Click(tiles + "#2/_buyButton");                                            // 500 AM coins, the player has 150
            game.WaitFor("_confirmationPopup/TitleLabel  label  \"Popup/PopupShop/SwapTitle\"");
            game.Click(Shop + "_confirmationPopup/Action1Button");
            game.Wait(1f);
            Assert.Empty(game.RequestsTo("/1/shop/offer/purchase"));                         // refused on the device: not enough AM coins

            game.Click(tiles + "#1/_buyButton");                                            // 30 AM coins for 25 travel cards
            game.WaitFor("_confirmationPopup/TitleLabel  label  \"Popup/PopupShop/SwapTitle\"");
            game.Click(Shop + "_confirmationPopup/Action1Button");
            game.Wait(1f);
            var purchase = game.RequestsTo("/1/shop/offer/purchase").Single();
            Assert.Equal("12", purchase.Form["offerId"]);
            game.WaitFor("Popup/PopupShop/TransactionSuccess");                             // the server's answer: paid, the reward shows
            game.Click("RewardPopupManager/smallRewardPopup/button");                         // and closes on its button
            Assert.True(game.Host.Until(() => !game.Show().Contains("Popup/PopupShop/TransactionSuccess"), 5f), "the reward popup stays open");
        }

        [Fact]
        public void J30_Workshop_ListsTheServersOffersAndBuysOneWithTravelCards()
        {
            using var game = OpenShop("shop", "Workshop");
            const string offers = Shop + "Workshop/container/UIGrid/_workshopPurchasablePrefab";
            game.WaitFor(offers + "/_title  label  \"Fuel saver\"");
            string screen = game.Show();
            Assert.Contains(offers + "/_buyPrice  label  \"15 :tc:\"", screen);
            Assert.Contains(offers + "#1/_title  label  \"Extra aircraft\"", screen);
            Assert.Contains(offers + "/_countdownLabel  label  \"02:00:00\"", screen);        // until the offer's end (server time 12:00)
            Assert.Contains(Shop + "Workshop/container/UIGrid#1/_workshopGiftPrefab/_title  label  \"Daily gift\"", screen);   // the free one among the gifts
            int loads = game.RequestsTo("/1/shop/workshop/offers").Length;                     // (the shop keeps them for the game's run)

            game.Click(offers + "/_buyButton");                                              // 15 of the player's 20 travel cards
            game.WaitFor("_confirmationPopupWithTexture/_titleLabel  label  \"Fuel saver\"");
            Assert.Contains("_confirmationPopupWithTexture/Button1Label  label  \"15 :tc:\"", game.Show());
            game.Click(Shop + "_confirmationPopupWithTexture/Action1Button");
            game.Wait(1f);
            var purchase = game.RequestsTo("/1/shop/workshop/enable").Single();
            Assert.Equal("71", purchase.Form["bonusId"]);
            Assert.Equal("false", purchase.Form["isGiftBonus"]);
            Assert.Equal(loads + 1, game.RequestsTo("/1/shop/workshop/offers").Length);       // the workshop reloaded from the server

            game.Click(Shop + "_workshopFooterSorter");                                      // the footer's sorter: aircraft only
            game.Click(Shop + "_workshopFooterSorter/items/1");
            screen = game.Show();
            Assert.Contains(Shop + "_workshopFooterSorter  label  \"Popup/PopupShop/Workshop/Sorting/AircraftOnly\"", screen);
            Assert.Contains(offers + "#1/_title  label  \"Extra aircraft\"", screen);
            Assert.DoesNotContain("\"Fuel saver\"", screen);
            Assert.DoesNotContain("\"Daily gift\"", screen);

            game.Click(Shop + "Workshop/BonusEffectsButton");                                 // the bonuses running now: the workshop's and the cards'
            const string effects = "AMPopupManager/Shop Bonus Effects Popup/_uiGrid/_bonusEffectPrefab";
            game.WaitFor(effects + "#1/_titleLabel  label  \"+10% ticket sales\"");
            Assert.Contains(effects + "/_titleLabel  label  \"+5% cargo (card)\"", game.Show());
            game.Click("Footer/buttonsParent/WorkshopOnly");                                  // the footer: the workshop's only
            screen = game.Show();
            Assert.Contains("\"+10% ticket sales\"", screen);
            Assert.DoesNotContain("\"+5% cargo (card)\"", screen);
            game.Click("Footer/buttonsParent/CardsWalletOnly");                               // the cards' only
            screen = game.Show();
            Assert.Contains("\"+5% cargo (card)\"", screen);
            Assert.DoesNotContain("\"+10% ticket sales\"", screen);
        }

        [Fact]
        public void J28_RealMoneyOffer_TheStoreAnswersUnpaidSoTheGameShowsItsFailureAndSendsNothing()
        {
            using var game = TestGame.AtHome("shop");
            game.Click(TestGame.HomePage + "ShopPopupButton");                              // the home page's shop button: the packs
            const string tile = Shop + "Packs/container/_purchasablePackItemPrefab";
            game.WaitFor(tile + "/_title  label  \"Starter pack\"");                      // the store has the game's products: the real-money offer shows

            game.Click(tile + "/_buyButton");
            game.WaitFor("Popup/PopupShop/TransactionFailure\\nPaymentDeclined");           // the game's own failure message
            Assert.Empty(game.RequestsTo("/1/shop/offer/purchase"));
        }

        [Fact]
        public void J28_RealMoneyOffer_PaidByTheTestsOwnStoreIsSentToTheServerWithItsReceipt()
        {
            UnityEngine.Purchasing.UnityPurchasing.TestApprovePurchases(true, 5m, "EUR");   // only a test's own call makes a purchase paid
            try
            {
                using var game = TestGame.AtHome("shop");
                game.Click(TestGame.HomePage + "ShopPopupButton");                              // the home page's shop button: the packs
                const string tile = Shop + "Packs/container/_purchasablePackItemPrefab";
                game.WaitFor(tile + "/_title  label  \"Starter pack\"");
                Assert.Contains(tile + "/_buyPrice  label  \"5.00 EUR\"", game.Show());      // the store's price, as the game writes it

                game.Click(tile + "/_buyButton");
                game.WaitFor("Popup/PopupShop/TransactionSuccess");
                var purchase = game.RequestsTo("/1/shop/offer/purchase").Single();
                Assert.Equal("11", purchase.Form["offerId"]);
                Assert.Equal("5", purchase.Form["price"]);
                Assert.Equal("EUR", purchase.Form["currency"]);
                Assert.StartsWith("TEST.com.zendara.airlinesmanager2.pack0.", purchase.Form["transactionId"]);
            }
            finally { UnityEngine.Purchasing.UnityPurchasing.TestApprovePurchases(false); }
        }
    }
}
