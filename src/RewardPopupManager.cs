/*
 * Shows the game's reward popups after events such as aircraft deliveries, purchases, shop items,
 * objectives, sponsorship news and star levels. Each public entry point builds texts and
 * callbacks, then calls ShowReward, which fills blanks from a per-type table of localization keys
 * and chooses one of three popups: a small one, a big one, or a big one with two buttons. All the
 * static methods reach the scene components through the single instance stored in Awake, so that
 * object must be awake before any of them run. The delayed path closes other popups, then waits
 * for them and any loader before showing, and IsAvailable reports false during that wait.
 */
using System;
using System.Collections;
using System.Linq;
using Helper;
using UnityEngine;

public class RewardPopupManager : MonoBehaviour
{
    /// <summary>
    /// Default content for one reward type: localization keys for title, description, main button
    /// and footer button, plus the sprite name. ShowReward uses a key only when the caller passes
    /// an empty or null string for that text.
    /// </summary>
    private class RewardData
    {
        public readonly RewardType _type;
        public readonly string _defaultTitle;
        public readonly string _defaultDescription;
        public readonly string _spritePath;
        public readonly string _buttonText;
        public readonly string _footerButtonText;

        public RewardData(RewardType type, string defaultTitle, string defaultDescription, string spritePath, string buttonText, string footerButtonText)
        {
            _type = type;
            _defaultTitle = defaultTitle;
            _defaultDescription = defaultDescription;
            _spritePath = spritePath;
            _buttonText = buttonText;
            _footerButtonText = footerButtonText;
        }
    }

    /// <summary>
    /// Default content for the types shown in the two-button popup; ShowReward chooses that popup
    /// by checking for this subclass, not by the type value.
    /// </summary>
    private class TwoButtonsRewardData : RewardData
    {
        public readonly string ButtonText2;

        public TwoButtonsRewardData(RewardType type, string defaultTitle, string defaultDescription, string spritePath, string buttonText, string footerButtonText, string buttonText2) : base(type, defaultTitle, defaultDescription, spritePath, buttonText, footerButtonText)
        {
            ButtonText2 = buttonText2;
        }
    }


    const string RentAircraftTitleMultipleKey = "MenuRoot/HomePage/DeliveryOverlay/Multiple/AircraftRent";
    const string BuyAircraftTitleMultipleKey = "MenuRoot/HomePage/DeliveryOverlay/Multiple/AircraftPurchase";
    const string RentAircraftTitleKey = "MenuRoot/HomePage/DeliveryOverlay/AircraftRent";
    const string BuyAircraftTitleKey = "MenuRoot/HomePage/DeliveryOverlay/AircraftPurchase";
    const string RentAircraftDescriptionKey = "MenuRoot/HomePage/DeliveryOverlay/AircraftRentDescription";
    const string BuyAircraftDescriptionKey = "MenuRoot/HomePage/DeliveryOverlay/AircraftPurchaseDescription";

    /// <summary>
    /// Scene references read by the static methods through instance; the small popup serves every
    /// type that IsBigReward rejects.
    /// </summary>
    public RewardPopup smallRewardPopup, bigRewardPopup;
    public TwoButtonsRewardPopup TwoButtonsBigRewardPopup;
    public UITexture bigRewardTexture, smallRewardTexture;
    public UIButton lowerButton, applyLiveryButton;
    public UILabel lowerButtonLabel;

    /// <summary>
    /// Sizes applied to smallRewardTexture: the wide one for a livery image, the square one for
    /// everything else.
    /// </summary>
    readonly Vector2 AircraftDimensions = new Vector2(450, 130);
    readonly Vector2 DefaultDimensions = new Vector2(400, 400);

    /// <summary>
    /// Looked up by _type with FirstOrDefault, so the order here need not follow the enum. Each
    /// enum value has one entry; a new value without an entry makes the lookup return null and
    /// ShowReward then throws when it reads the default title.
    /// </summary>
    readonly RewardData[] _rewardData = new RewardData[]
    {
        new RewardData(RewardType.Sponsor, "MenuRoot/Overlay/SidePanel/AccountManagement/Sponsorship/Title", "", "Picto_Parrainage", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Delivery, "MicroPopup/RewardPopup/Delivery/Title", "MicroPopup/RewardPopup/Delivery/Description", "Picto_Livraisons", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Aircraft, "MicroPopup/RewardPopup/Task/Title", "MicroPopup/RewardPopup/Aircraft/Description", "", "BaseTranslation/Schedule", ""),
        new RewardData(RewardType.Loan, "MicroPopup/RewardPopup/Loan/Title", "MicroPopup/RewardPopup/Loan/Description", "Picto_Emprunt", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Research, "MicroPopup/RewardPopup/Research/Title", "MicroPopup/RewardPopup/Task/Description", "Picto_R&D", "MicroPopup/RewardPopup/Research/Button", ""),
        new RewardData(RewardType.IATA, "MicroPopup/RewardPopup/IATA/Title", "MicroPopup/RewardPopup/Task/Description", "Picto_Personnel", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Hiring, "Popup/StaffHiringPopup/Reward/Title", "", "Picto_Personnel", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Firing, "BaseTranslation/Retire", "", "Picto_Embauche", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.CheckA, "BaseTranslation/CheckA", "MicroPopup/RewardPopup/CheckA/Description", "Picto_CheckA", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.CheckD, "BaseTranslation/CheckD", "MicroPopup/RewardPopup/CheckD/Description", "Picto_CheckD", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.RepaidLoan, "MicroPopup/RewardPopup/Task/Title", "MicroPopup/RewardPopup/Task/Description", "Picto_Emprunt", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.SellAircraft, "MicroPopup/RewardPopup/SellAircraft/Title", "MicroPopup/RewardPopup/SellAircraft/Description", "Picto_Vendre", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.GiveAircraft, "MicroPopup/RewardPopup/GiveAircraft/Title", "MicroPopup/RewardPopup/GiveAircraft/Description", "Picto_Rendre", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.TutoHub,"MenuRoot/HomePage/Transition/Network/HubPurchase", "MicroPopup/RewardPopup/TutoHub/Description", "Picto_AchatHub", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.TutoLine,"MicroPopup/LinePurchaseRecap/PurchaseConfirmation/Title", "MicroPopup/RewardPopup/TutoLine/Description", "Picto_CreationLigne", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.TutoMoney,"BaseTranslation/Congrats", "", "Picto_Emprunt", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.BronzeStar,"BaseTranslation/Congrats", "MicroPopup/RewardPopup/StarMessage", "Picto_StarBronze", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.SilverStar,"BaseTranslation/Congrats", "MicroPopup/RewardPopup/StarMessage", "Picto_StarSilver", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.GoldStar,"BaseTranslation/Congrats", "MicroPopup/RewardPopup/StarMessage", "Picto_StarGold", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.ObjectiveCompleted, "MicroPopup/RewardPopup/ObjectiveCompleted/Title", "", "Picto_Agenda", "", ""),
        new RewardData(RewardType.Shop,"MicroPopup/RewardPopup/Task/Title", "", "", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Jackpot,"Popup/SlotCockpitPopup/Jackpot", "", "gros_sac", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.MaintenanceAuto, "MicroPopup/RewardPopup/MaintenanceAuto/Title", "MicroPopup/RewardPopup/MaintenanceAuto/Description", "Picto_AMPLUS_MaintenanceAuto", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Livery, "MicroPopup/RewardPopup/LiveryBuy/Title", "MicroPopup/RewardPopup/LiveryBuy/Description", "", "BaseTranslation/Ok", ""),
        new RewardData(RewardType.Laboratory, "Popup/ResearchCenterPopup/Home/Laboratory", "", "Picto_R&D", "MicroPopup/RewardPopup/Research/Button", ""),
        new RewardData(RewardType.Subsidiary, "MicroPopup/RewardPopup/SubsidiaryCreation/Title", "MicroPopup/RewardPopup/SubsidiaryCreation/Description", "Icon_Filiale", "MicroPopup/RewardPopup/SubsidiaryCreation/Button", ""),
        new RewardData(RewardType.HubRecovery, "MicroPopup/RewardPopup/HubRecovery/Title", "MicroPopup/RewardPopup/HubRecovery/Description", "Icon_Filiale", "MicroPopup/RewardPopup/HubRecovery/Button", ""),
        new TwoButtonsRewardData(RewardType.LinePurchase, "MicroPopup/LinePurchaseRecap/PurchaseConfirmation/Title", "MicroPopup/RewardPopup/Confirmed", "Picto_CreationLigne", "MicroPopup/RewardPopup/BuyAircraft", "BaseTranslation/Schedule", "MicroPopup/RewardPopup/RentAircraft"),
        new TwoButtonsRewardData(RewardType.HubPurchase, "MenuRoot/HomePage/Transition/Network/HubPurchase", "MicroPopup/RewardPopup/Confirmed", "Picto_AchatHub", "MicroPopup/RewardPopup/CreateRoute", "", "MicroPopup/RewardPopup/BuyAircraft"),
    };

    /// <summary>
    /// Numbers are explicit and do not match positions in _rewardData, which is searched by type
    /// rather than indexed.
    /// </summary>
    public enum RewardType
    {
        Delivery = 0,
        Aircraft = 1,
        Hiring = 2,
        Firing = 3,
        Loan = 4,
        Research = 5,
        IATA = 6,
        LinePurchase = 7,
        HubPurchase = 8,
        CheckA = 9,
        CheckD = 10,
        RepaidLoan = 11,
        GiveAircraft = 12,
        SellAircraft = 13,
        TutoHub = 14,
        TutoLine = 15,
        TutoMoney = 16,
        BronzeStar = 17,
        SilverStar = 18,
        GoldStar = 19,
        ObjectiveCompleted = 20,
        Shop = 21,
        Jackpot = 22,
        MaintenanceAuto = 23,
        Livery = 24,
        Sponsor = 25,
        Laboratory = 26,
        Subsidiary = 27,
        HubRecovery = 28,
    }

    /// <summary>
    /// Currency amount per particle: ShowObjectiveCompletedRewardPopup divides a dollar reward by
    /// the first and a research-dollar reward by the second.
    /// </summary>
    const int _particleRatioDollars = 35000;
    const int _particleRatioRDollars = 25000;
    const int _particleRatioTC = 50;
    /// <summary>
    /// Set in Awake and read by every static method; a later Awake on another object replaces it.
    /// </summary>
    static RewardPopupManager instance;
    /// <summary>
    /// True while ShowRewardPopupWithDelayCoroutine is waiting to show its popup.
    /// </summary>
    static bool isWaiting;

    /// <summary>
    /// False before any Awake, while the manager object is inactive, or while a delayed popup is
    /// still pending, so callers can hold back a second reward.
    /// </summary>
    public static bool IsAvailable
    {
        get
        {
            return instance != null && instance.gameObject.activeInHierarchy && !isWaiting;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The twelve types listed go to a big popup; all others go to smallRewardPopup. LinePurchase
    /// and HubPurchase are also two-button entries, so ShowReward sends them to
    /// TwoButtonsBigRewardPopup.
    /// </summary>
    static bool IsBigReward(RewardType type)
    {
        return type == RewardType.Delivery ||
               type == RewardType.Aircraft ||
               type == RewardType.LinePurchase ||
               type == RewardType.HubPurchase ||
               type == RewardType.TutoHub ||
               type == RewardType.TutoMoney ||
               type == RewardType.TutoLine ||
               type == RewardType.BronzeStar ||
               type == RewardType.SilverStar ||
               type == RewardType.GoldStar ||
               type == RewardType.HubRecovery ||
               type == RewardType.Subsidiary;
    }

    /// <summary>
    /// In the big popup the downloaded texture and the sprite are mutually exclusive: the texture
    /// for an aircraft, the sprite for every other type.
    /// </summary>
    void ShowTexture(bool isAircraft)
    {
        bigRewardTexture.gameObject.SetActive(isAircraft);
        bigRewardPopup.sprite.gameObject.SetActive(!isAircraft);
    }

    /// <summary>
    /// The texture shows for a shop item or a livery and the sprite otherwise. Its size is set even
    /// when it stays hidden: 450x130 for a livery, 400x400 in every other case.
    /// </summary>
    void ShowTextureInSmallReward(bool isShopElement, bool isAircraftSkin)
    {
        smallRewardTexture.width = (int)(isAircraftSkin ? AircraftDimensions.x : DefaultDimensions.x);
        smallRewardTexture.height = (int)(isAircraftSkin ? AircraftDimensions.y : DefaultDimensions.y);
        smallRewardTexture.gameObject.SetActive(isShopElement || isAircraftSkin);
        smallRewardPopup.sprite.gameObject.SetActive(!isShopElement && !isAircraftSkin);
    }

    /// <summary>
    /// Central display routine used by all other entry points. Each empty text argument falls back
    /// to the translated key from the type's table entry; for example, the single-aircraft case of
    /// ShowAircraftReward passes an empty buttonText, so the Aircraft entry gives the translation
    /// of "BaseTranslation/Schedule". The livery apply button is reset here on every call, and it
    /// stays hidden unless the caller asks for it.
    /// </summary>
    public static void ShowReward(RewardType type,
                                  EventDelegate.Callback action = null,
                                  EventDelegate.Callback actionFooter = null,
                                  EventDelegate.Callback action2 = null,
                                  string title = "",
                                  string description = "",
                                  string buttonText = "",
                                  bool buttonArrowVisible = true,
                                  string footerButtonText = "",
                                  string buttonText2 = "",
                                  bool applyLiveryButtonVisible = false,
                                  string soundEffect = "",
                                  CurrenciesParticlesManagement.CurrencyType currencyType = CurrenciesParticlesManagement.CurrencyType.Dollars,
                                  int particleCount = 0)
    {
        var data = instance._rewardData.FirstOrDefault(x => x._type == type);
        var titleText = string.IsNullOrEmpty(title) ? I2.Loc.LocalizationManager.GetTermTranslation(data._defaultTitle) : title;
        var descriptionText = string.IsNullOrEmpty(description) ? I2.Loc.LocalizationManager.GetTermTranslation(data._defaultDescription) : description;
        var buttonTxt = string.IsNullOrEmpty(buttonText) ? I2.Loc.LocalizationManager.GetTermTranslation(data._buttonText) : buttonText;
        var footerButtonTxt = string.IsNullOrEmpty(footerButtonText) ? I2.Loc.LocalizationManager.GetTermTranslation(data._footerButtonText) : footerButtonText;

        instance.applyLiveryButton.gameObject.SetActive(applyLiveryButtonVisible);

        // The sound plays before the popup is set up, for any of the three popups.
        if (!AMTools.IsNullEmpty(soundEffect))
            AudioManager.Instance.PlayOneShot(soundEffect);

        if (IsBigReward(type))
        {
            // The two-button popup receives no currency type or particle count, so particles are
            // only passed to the other two popups.
            if (data is TwoButtonsRewardData trData)
            {
                var button2txt = string.IsNullOrEmpty(buttonText2) ? I2.Loc.LocalizationManager.GetTermTranslation(trData.ButtonText2) : buttonText2;
                instance.TwoButtonsBigRewardPopup.Init(titleText, descriptionText, data._spritePath, buttonTxt, buttonArrowVisible, button2txt, footerButtonTxt, action, actionFooter, action2);
            }
            else
            {
                // Must run before Init so that bigRewardTexture is active; LoadAircraftTexture
                // waits for that state before it loads.
                instance.ShowTexture(type == RewardType.Aircraft);
                instance.bigRewardPopup.Init(titleText, descriptionText, data._spritePath, buttonTxt, buttonArrowVisible, action, currencyType, particleCount, footerButtonTxt, actionFooter);
            }
        }
        else
        {
            // A Livery type turns on the wide texture and a Shop type the square one, both before
            // the small popup opens.
            instance.ShowTextureInSmallReward(type == RewardType.Shop, type == RewardType.Livery);
            instance.smallRewardPopup.Init(titleText, descriptionText, data._spritePath, buttonTxt, buttonArrowVisible, action, currencyType, particleCount, footerButtonTxt, actionFooter);
        }
    }

    /// <summary>
    /// Does nothing outside the tutorial. The skin is registered and the texture load started
    /// before the popup is shown; the load waits until the big texture becomes active. The button
    /// closes the big popup and then moves the tutorial to its next slide.
    /// </summary>
    public static void ShowAircraftTutoReward(APIJSON.EVENT.ValidatedEventInList aircraftEvent)
    {
        if (!API_AM_Info.IsInTuto)
            return;

        AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_aircraft");
        LoadingHandler.Skins.AddSkin(aircraftEvent.skins.id, aircraftEvent.skins.picturePath);
        var titleText = I2.Loc.LocalizationManager.GetTermTranslation(BuyAircraftTitleKey).Replace("#NAME", aircraftEvent.name);

        instance.StartCoroutine(LoadAircraftTexture(aircraftEvent.skins.picturePath));

        ShowReward(type: RewardType.Aircraft,
                   action: () =>
                   {
                       instance.bigRewardPopup.Close();
                       TutoManager.Instance.GoToNextSlide(true);
                   },
                   title: titleText,
                   description: I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/TutoAircraft/Description"),
                   buttonText: I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Ok"), soundEffect: "event:/Specials/achat_avion");
    }

    /// <summary>
    /// The array must hold at least one event, since element 0 is read unconditionally, and every
    /// displayed name, skin and rental flag comes from that first event. The popup is shown through
    /// the delayed path, so other popups close first, and the texture coroutine started here waits
    /// until the popup activates the texture.
    /// </summary>
    public static void ShowAircraftReward(APIJSON.EVENT.ValidatedEventInList[] aircraftEvent)
    {
        var titleText = "";
        var button1Text = "";
        var button2Text = "";
        var descriptionText = "";
        EventDelegate.Callback button1Action;
        EventDelegate.Callback button2Action = null;

        var firstAircraft = aircraftEvent[0];
        LoadingHandler.Skins.AddSkin(firstAircraft.skins.id, firstAircraft.skins.picturePath);

        AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_aircraft");
        instance.StartCoroutine(LoadAircraftTexture(firstAircraft.skins.picturePath));

        // Treated as several aircraft when the first event lists more than one id or there is more
        // than one event. For events holding 2 and 3 ids, nbrPlanes is 5: "#COUNT" becomes the
        // formatted 5 and "#NUMBER" becomes "x5". This branch has only an OK button that closes
        // the popup; its footer action stays null.
        if (firstAircraft.aircraftIds.Length > 1 || aircraftEvent.Length > 1)
        {
            var nbrPlanes = aircraftEvent.Sum(x => x.aircraftIds.Length);
            titleText = I2.Loc.LocalizationManager.GetTermTranslation(firstAircraft.isRental ? RentAircraftTitleMultipleKey : BuyAircraftTitleMultipleKey).Replace("#NAME", firstAircraft.model.name).Replace("#COUNT", nbrPlanes.FormatNumberWithSeparator());
            descriptionText = I2.Loc.LocalizationManager.GetTermTranslation(firstAircraft.isRental ? RentAircraftDescriptionKey : BuyAircraftDescriptionKey).Replace("#MODEL", firstAircraft.model.name).Replace("#NUMBER", "x" + nbrPlanes.FormatNumberWithSeparator());
            button1Text = I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Ok");
            button1Action = (instance.bigRewardPopup.Close);
        }
        else
        {
            // hub is null when no loaded hub has the event's hubId; the profile below then holds a
            // WeakReference to null.
            var hub = LoadingHandler.Hubs.hubList.FirstOrDefault(x => x.id == firstAircraft.hubId);
            var hubAdr = new WeakReference(hub);
            // Only the first aircraft id is used; this branch runs only when the first event has
            // exactly one id.
            var aircraft = new APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile(firstAircraft.aircraftIds[0], firstAircraft.name, firstAircraft.seats.eco, firstAircraft.seats.business, firstAircraft.seats.first, firstAircraft.payload, hubAdr, firstAircraft.model.id);

            titleText = I2.Loc.LocalizationManager.GetTermTranslation(firstAircraft.isRental ? RentAircraftTitleKey : BuyAircraftTitleKey).Replace("#NAME", firstAircraft.model.name);
            // "#NUMBER" is removed, because a single aircraft needs no count.
            descriptionText = I2.Loc.LocalizationManager.GetTermTranslation(firstAircraft.isRental ? RentAircraftDescriptionKey : BuyAircraftDescriptionKey).Replace("#MODEL", firstAircraft.model.name).Replace("#NUMBER", "");
            // Main button: opens planning line selection for this aircraft, then closes the reward
            // popup.
            button1Action = (() =>
            {
                var pairing = new Hashtable();
                pairing.Add("aircraft", aircraft);
                PopupOpener.HashOpenPlanningLineSelection(pairing, false, false, true);
                instance.bigRewardPopup.Close();
            });

            // Footer button: opens line creation from continent selection with the hub and
            // aircraft, then closes the reward popup.
            button2Action = (() =>
            {
                var pairing = new Hashtable();
                pairing.Add("hub", hub);
                pairing.Add("aircraft", aircraft);
                PopupOpener.HashOpenLineCreationContinentSelection(pairing, false, false, true, true);
                instance.bigRewardPopup.Close();
            });

            button2Text = I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/HomePage/DeliveryOverlay/OpenRoute");
        }

        ShowRewardPopupWithDelay(type: RewardType.Aircraft,
                                 action: button1Action,
                                 actionFooter: button2Action,
                                 title: titleText,
                                 description: descriptionText,
                                 buttonText: button1Text,
                                 footerButtonText: button2Text, soundEffect: "event:/Specials/achat_avion");
    }

    /// <summary>
    /// The main button updates resources and then closes the small popup. The image is loaded after
    /// ShowReward has switched the small texture on in its wide livery size.
    /// </summary>
    public static void ShowLiveryReward(string aircraftPicturePath, string title = "", string description = "", EventDelegate.Callback bottomAction = null)
    {
        ShowReward(type: RewardType.Livery,
                   action: () =>
                   {
                       ResourcesUpdater.UpdateResources();
                       instance.smallRewardPopup.Close();
                   },
                   action2: bottomAction,
                   title: title,
                   description: description,
                   applyLiveryButtonVisible: bottomAction != null);

        WebTextureHelper.Instantiate(aircraftPicturePath, instance.smallRewardTexture).Load();

        // Cleared on every call so that listeners from an earlier livery reward do not stack; when
        // bottomAction is given, the apply button runs it and then closes the small popup.
        instance.applyLiveryButton.onClick.Clear();
        if (bottomAction != null)
        {
            instance.applyLiveryButton.onClick.Add(new EventDelegate(bottomAction));
            instance.applyLiveryButton.onClick.Add(new EventDelegate(CloseSmallReward));
        }
    }

    /// <summary>
    /// The texture is assigned before ShowReward, which shows it because the type is Shop. Each
    /// branch registers a close action on the small popup, running the custom callback first and
    /// then refreshing resources, and gives the OK button an action that closes the popup, which
    /// runs those actions. With particles on, 40 particles of currencyType are requested; the
    /// branches differ only in that.
    /// </summary>
    public static void ShowShopReward(Texture shopElementTexture, string title = "", string description = "", EventDelegate.Callback customActionCallback = null, bool showCurrenciesParticles = false, CurrenciesParticlesManagement.CurrencyType currencyType = CurrenciesParticlesManagement.CurrencyType.Dollars)
    {
        instance.smallRewardTexture.mainTexture = shopElementTexture;

        if (customActionCallback != null)
        {
            if (showCurrenciesParticles)
            {
                instance.smallRewardPopup.AddCloseAction(() =>
                {
                    customActionCallback();
                    ResourcesUpdater.UpdateResources();
                });

                ShowReward(RewardType.Shop, () => instance.smallRewardPopup.Close(),
                    title: title, description: description, currencyType: currencyType, particleCount: 40);
            }
            else
            {
                instance.smallRewardPopup.AddCloseAction(() =>
                {
                    customActionCallback();
                    ResourcesUpdater.UpdateResources();
                });

                ShowReward(RewardType.Shop, () => instance.smallRewardPopup.Close(), title: title, description: description);
            }
        }
        else
        {
            if (showCurrenciesParticles)
            {
                instance.smallRewardPopup.AddCloseAction(ResourcesUpdater.UpdateResources);
                ShowReward(RewardType.Shop, () => instance.smallRewardPopup.Close(),
                    title: title, description: description, currencyType: currencyType, particleCount: 40);
            }
            else
            {
                instance.smallRewardPopup.AddCloseAction(ResourcesUpdater.UpdateResources);
                ShowReward(RewardType.Shop, () => instance.smallRewardPopup.Close(), title: title, description: description);
            }
        }
    }

    /// <summary>
    /// The default empty buttonText falls back to the Aircraft entry's schedule key, and the
    /// texture coroutine waits until ShowReward has activated the big texture. The close action is
    /// registered after ShowReward; it runs the optional callback and then refreshes resources.
    /// </summary>
    public static void ShowShopAircraftReward(string aircraftTexturePath, string aircraftName, string hubName, string buttonText = "", EventDelegate.Callback customActionCallback = null)
    {
        instance.StartCoroutine(LoadAircraftTexture(aircraftTexturePath));
        var titleText = I2.Loc.LocalizationManager.GetTermTranslation(BuyAircraftTitleKey).Replace("#NAME", aircraftName);
        var descriptionText = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/AircraftTransactionSuccess").Replace("#AIRCRAFT", aircraftName).Replace("#HUB", hubName);

        ShowReward(type: RewardType.Aircraft,
                   action: () =>
                   {
                       instance.bigRewardPopup.Close();
                   },
                   title: titleText,
                   description: descriptionText, 
                   buttonText: buttonText, soundEffect: "event:/Specials/achat_avion");

        instance.bigRewardPopup.AddCloseAction(() => 
                                                       {
                                                           customActionCallback?.Invoke();
                                                           ResourcesUpdater.UpdateResources();
                                                       });
    }

    /// <summary>
    /// Waits one frame at a time until the big texture is active and enabled, since callers start
    /// this before the popup is shown. If that texture is never activated, the loop keeps yielding
    /// and Load is never called.
    /// </summary>
    static IEnumerator LoadAircraftTexture(string aircraftPicturePath)
    {
        var webTextureHelper = WebTextureHelper.Instantiate(aircraftPicturePath, instance.bigRewardTexture);
        while (!instance.bigRewardTexture.isActiveAndEnabled)
            yield return null;

        webTextureHelper.Load();
    }

    /// <summary>
    /// Listeners are added without clearing, so repeated calls stack them on the button until
    /// CleanPopups clears them.
    /// </summary>
    public void ShowLowerButton(string text, EventDelegate.Callback action)
    {
        instance.lowerButton.gameObject.SetActive(true);
        instance.lowerButton.onClick.Add(new EventDelegate(action));
        instance.lowerButtonLabel.text = text;
    }

    /// <summary>
    /// Closes every open popup, waiting for any that are still opening, then hands over to the
    /// coroutine. The apply-livery flag, currency type and particle count are not forwarded, so
    /// ShowReward uses its defaults for them.
    /// </summary>
    public static void ShowRewardPopupWithDelay(RewardType type,
                                                EventDelegate.Callback action = null,
                                                EventDelegate.Callback actionFooter = null,
                                                EventDelegate.Callback action2 = null,
                                                string title = "",
                                                string description = "",
                                                string buttonText = "",
                                                bool buttonArrowVisible = true,
                                                string footerButtonText = "",
                                                string buttonText2 = "",
                                                string soundEffect = "")
    {
        AMPopupManager.CloseAllPopup(waitForAllOpening: true);
        instance.StartCoroutine(ShowRewardPopupWithDelayCoroutine(type, action, actionFooter, action2, title, description, buttonText, buttonArrowVisible, footerButtonText, buttonText2, soundEffect));
    }

    /// <summary>
    /// isWaiting stays true from the first frame until the popup is shown, which makes IsAvailable
    /// false meanwhile. The loop yields every frame while any popup is open or the basic
    /// full-screen loader reports loading.
    /// </summary>
    static IEnumerator ShowRewardPopupWithDelayCoroutine(RewardType type,
                                                         EventDelegate.Callback action = null,
                                                         EventDelegate.Callback actionFooter = null,
                                                         EventDelegate.Callback action2 = null,
                                                         string title = "",
                                                         string description = "",
                                                         string buttonText = "",
                                                         bool buttonArrowVisible = true,
                                                         string footerButtonText = "",
                                                         string buttonText2 = "",
                                                         string soundEffect = "")
    {
        isWaiting = true;
        while (AMPopupManager.instance.popupOpenList.Count > 0 || FullScreenLoader.BasicLoader.IsLoading || FullScreenLoader.BasicLoader.IsLoading) yield return null;

        ShowReward(type, action, actionFooter, action2, title, description, buttonText, buttonArrowVisible, footerButtonText, buttonText2, soundEffect: soundEffect);

        isWaiting = false;
    }

    /// <summary>
    /// Registers onClose and then a resource refresh as close actions before showing. particleCount
    /// starts as the raw amount and the currency as None, so only the currency cases below produce
    /// particles.
    /// </summary>
    public static void ShowObjectiveCompletedRewardPopup(APIJSON.AGENDA.Achievement objective, EventDelegate.Callback onClose)
    {
        instance.smallRewardPopup.AddCloseAction(onClose);
        instance.smallRewardPopup.AddCloseAction(ResourcesUpdater.UpdateResources);

        var rewardAmount = objective.rewardAmount;
        var rewardType = objective.rewardType;

        var currencyType = CurrenciesParticlesManagement.CurrencyType.None;
        var particleCount = rewardAmount;

        // Integer division drops remainders: a dollar reward of 70000 gives 2 particles, and one
        // of 34999 gives none. "amplusMonthly" divides the displayed amount, so 2592000 becomes
        // 30, and "collectionAircraft" always shows 30. Both leave the currency at None. An
        // unlisted type keeps both the raw amount and None.
        switch (rewardType)
        {
            case "amplusMonthly":
                rewardAmount /= 86400;
                break;
            case "collectionAircraft":
                rewardAmount = 30;
                break;
            case "dollar":
                particleCount = rewardAmount / _particleRatioDollars;
                currencyType = CurrenciesParticlesManagement.CurrencyType.Dollars;
                break;
            case "researchDollar":
                particleCount = rewardAmount / _particleRatioRDollars;
                currencyType = CurrenciesParticlesManagement.CurrencyType.RDollars;
                break;
            case "amcoin":
                particleCount = rewardAmount;
                currencyType = CurrenciesParticlesManagement.CurrencyType.AMCoins;
                break;
        }

        // The empty title falls back to the ObjectiveCompleted entry's key. The button shows the
        // reward value in place of "#REWARD#", and the button action clears the small popup's
        // listeners before closing it.
        ShowReward(RewardType.ObjectiveCompleted,
                   () =>
                   {
                       CloseSmallReward();
                   },
                   title: "",
                   description: objective.objectiveName,
                   buttonText: I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/ObjectiveCompleted/Button").Replace("#REWARD#", GetObjectiveRewardValue(rewardAmount, rewardType)),
                   buttonArrowVisible: false,
                   currencyType: currencyType,
                   particleCount: particleCount);
    }

    /// <summary>
    /// When the company bonus lookup returns a term, the text is "+1 " and its translation,
    /// whatever the amount; otherwise the amount is formatted with the currency that matches the
    /// reward type.
    /// </summary>
    static string GetObjectiveRewardValue(int rewardAmount, string rewardType)
    {
        var s = ObjectiveManager.GetRewardCompanyBonus(rewardType).Item1;
        return s == null
            ? AMTools.AddCurrencyAndFormat(rewardAmount, ObjectiveManager.GetAMCurrencyFromApiCurrency(rewardType))
            : "+1 " + I2.Loc.LocalizationManager.GetTermTranslation(s);
    }

    /// <summary>
    /// The singular text is used only for exactly one new sponsee; zero or several use the plural
    /// text, which also fills in "#NFRIENDS". The empty title and button text fall back to the
    /// Sponsor entry's keys.
    /// </summary>
    public static void ShowSponsorshipNewsRewardPopup(APIJSON.ACCOUNT.SPONSORSHIP.News news)
    {
        var description = news.countNewSponsees == 1
            ? I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/SponsorshipNewsDescription/Singular").Replace("#VALUE", news.totalNewGains.FormatNumberWithSeparator())
            : I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/SponsorshipNewsDescription/Plural").Replace("#VALUE", news.totalNewGains.FormatNumberWithSeparator()).Replace("#NFRIENDS", news.countNewSponsees.ToString());

        ShowReward(RewardType.Sponsor, title: "", description: description, buttonText: "");
    }

    /// <summary>
    /// Level 1 gives silver, level 2 gold, and any other value, such as 0, 3 or a negative number,
    /// gives bronze.
    /// </summary>
    public static void ShowStarRewardPopup(int level, string description = "", EventDelegate.Callback action = null)
    {
        var type = level == 1 ? RewardType.SilverStar : level == 2 ? RewardType.GoldStar : RewardType.BronzeStar;
        ShowReward(type, action, title: "", description: description);
    }

    /// <summary>
    /// Hides the apply-livery and lower buttons and removes the lower button's accumulated
    /// listeners; it does not touch the popups themselves.
    /// </summary>
    public void CleanPopups()
    {
        instance.applyLiveryButton.gameObject.SetActive(false);
        instance.lowerButton.gameObject.SetActive(false);
        instance.lowerButton.onClick.Clear();
    }

    /// <summary>
    /// Both buttons' listeners are cleared before closing, so none from this reward carry over to
    /// the next one.
    /// </summary>
    public static void CloseTwoButtonsReward()
    {
        instance.TwoButtonsBigRewardPopup.button.onClick.Clear();
        instance.TwoButtonsBigRewardPopup.Button2.onClick.Clear();
        instance.TwoButtonsBigRewardPopup.Close();
    }

    /// <summary>
    /// Clears only the main button's listeners, then closes the big popup.
    /// </summary>
    public static void CloseBigReward()
    {
        instance.bigRewardPopup.button.onClick.Clear();
        instance.bigRewardPopup.Close();
    }

    /// <summary>
    /// Used as a button action by the objective and livery rewards; its main button's listeners are
    /// cleared before the popup closes.
    /// </summary>
    public static void CloseSmallReward()
    {
        instance.smallRewardPopup.button.onClick.Clear();
        instance.smallRewardPopup.Close();
    }
}
