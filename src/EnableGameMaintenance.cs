/*
 * Drives the maintenance mini-game menu. Opening fades the screen to black and requests the game
 * rules. The rules callback fills the menu labels and buttons, then a coroutine swaps the world UI
 * for this object's children and fades back in. Closing reverses the swap behind the same
 * one-second black fade and can open the shop on a category. The reset variant also resets the
 * game master and both animation handlers. The static entry point goes through the instance stored
 * in Awake, and the static music handle is also used by FollowStartingPoint when a run launches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.MAINTENANCE;
using I2.Loc;
using DG.Tweening;
using UnityEngine;

[Obsolete]
public class EnableGameMaintenance : MonoBehaviour
{
    /// <summary>
    /// Last rules response received, kept static; it is stored even when the status reports an
    /// error.
    /// </summary>
    public static BobRulesResult BobRules;
    /// <summary>
    /// Handle of the maintenance music started by the open routine; FollowStartingPoint sets its
    /// launch parameter when play begins.
    /// </summary>
    public static KeepLoadedAudioClip maintenanceTheme;
    /// <summary>
    /// First instance to wake; later instances leave it unchanged, and the static opener always
    /// targets it.
    /// </summary>
    private static EnableGameMaintenance instance;

    /// <summary>
    /// World UI objects hidden once the menu is open and shown again by both close routines.
    /// </summary>
    [SerializeField] private GameObject bugUI;
    [SerializeField] private GameObject menuRoot;
    [SerializeField] private GameObject planisphereRoot;
    [SerializeField] private GameObject nuageUI;
    [SerializeField] private GameObject closeButton;

    /// <summary>
    /// Bonus bubble, its text and the workshop button, configured from the travel card bonus or
    /// workshop data in the rules response.
    /// </summary>
    [SerializeField] private GameObject bulleTrousse;
    [SerializeField] private UILabel labelTrousse;
    [SerializeField] private UIEventTrigger atelierBouton;
    
    /// <summary>
    /// Fetched from this same GameObject in Awake and only used on the reset close path.
    /// </summary>
    private MaintenanceGameMaster gameMaster;
    private GainMaintenanceAnimationHandler gainAnimationHandler;

    [SerializeField] private HandleSubMenu handleSubMenu;

    /// <summary>
    /// Reset on the reset close path together with gameMaster and gainAnimationHandler.
    /// </summary>
    [SerializeField] private GameMaintanceAnimationHandler animationHandler;

    /// <summary>
    /// Both labels are filled from localized terms whose placeholders such as #NBPLANE# and #PRICE#
    /// are replaced with rule values.
    /// </summary>
    [SerializeField] private UILabel MainMenuLabel;
    [SerializeField] private UILabel ConfirmationLabel;
    /// <summary>
    /// Paid and free play buttons. At most one is active after the rules arrive, and both are
    /// hidden on error, refusal or no aircraft.
    /// </summary>
    [SerializeField] private GameObject PlayButton;
    [SerializeField] private GameObject PlayButtonFree;
    [SerializeField] private UITexture BobMainMenuBackground;

    /// <summary>
    /// Countdown widget for the travel card bonus, shown with alpha 1 and hidden with alpha 0
    /// rather than by deactivation.
    /// </summary>
    [SerializeField] private UIWidget ToolsBox;
    [SerializeField] private UILabel MultiplierCount;
    [SerializeField] private UILabel ToolsBoxDate;

    private void Awake()
    {
        if (instance == null)
            instance = this;

        // Both components must sit on this GameObject, because the reset close path calls into
        // them.
        gameMaster = GetComponent<MaintenanceGameMaster>();
        gainAnimationHandler = GetComponent<GainMaintenanceAnimationHandler>();
    }

    /// <summary>
    /// Forwards to the stored instance, so an Awake must have run before this is called.
    /// </summary>
    public static void OpenGameMaintenanceStatic()
    {
        instance.OpenGameMaintenance();
    }
    
    /// <summary>
    /// Starts opening by fading to black and asking for the rules; the rest of the opening
    /// continues in the rules callback.
    /// </summary>
    public void OpenGameMaintenance()
    {
        AdHandler.AskAdPermissions();
        // Narrow screens (aspect 1.6 or less, e.g. 4:3 at 1.33) fit the background by height;
        // wider ones such as 16:9 at 1.78 fit it by width.
        if (UICamera.current.cachedCamera.aspect <= 1.6f)
        {
            BobMainMenuBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        }
        else
        {
            BobMainMenuBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        }

        closeButton.SetActive(true);

        // Resets the overlay to transparent so the one-second fade to black starts from nothing;
        // the open routine waits that same second before swapping the UI.
        if (API_AM_Info.camFade != null)
        {
            API_AM_Info.camFade.SetScreenOverlayColor(new Color(0f,0f,0f,0f));
            API_AM_Info.camFade.StartFade(Color.black, 1f);   
        }

        if (handleSubMenu != null)
        {
            handleSubMenu.CloseAllOpened();   
        }
        
        // Subscribing before the request puts the callback in place whenever the response arrives.
        // The handler removes itself at its end, so each opening handles one response.
        AM.API.Maintenance.OnBobRulesLoaded += Maintenance_OnBobRulesLoaded;
        AM.API.Maintenance.GetBobRules();
    }

    /// <summary>
    /// A status of 0 shows the error text. Otherwise the play state is chosen from authorization,
    /// then aircraft count, then the free-game flag, and the bonus area from the travel card bonus,
    /// then workshop availability. The open routine starts in every case.
    /// </summary>
    private void Maintenance_OnBobRulesLoaded(BobRulesResult bobRulesResult)
    {
        BobRules = bobRulesResult;
        if (bobRulesResult.status == 0)
        {
            // #ERROR# takes the full error message from the response.
            MainMenuLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/Panel/Error").Replace("#ERROR#", bobRulesResult.fullErrorMessage);
            
            PlayButton.SetActive(false);
            PlayButtonFree.SetActive(false);
        }
        else
        {
            if (!bobRulesResult.rulesOfTheGame.isAuthorizeToPlay)
            {
                MainMenuLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/Panel/CantPlay").Replace("#ERROR#", bobRulesResult.fullErrorMessage);
            
                PlayButton.SetActive(false);
                PlayButtonFree.SetActive(false);
            }
            else if (bobRulesResult.rulesOfTheGame.nbOfAircraftsConcerned == 0)
            {
                MainMenuLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/Panel/NoAircraft");

                PlayButton.SetActive(false);
                PlayButtonFree.SetActive(false);
            }
            else
            {
                if (bobRulesResult.rulesOfTheGame.isFreeGame)
                {
                    MainMenuLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/Panel/Free")
                        .Replace("#NBPLANE#", bobRulesResult.rulesOfTheGame.nbOfAircraftsConcerned.ToString());

                    PlayButton.SetActive(false);
                    PlayButtonFree.SetActive(true);
                }
                else
                {
                    // For a paid game, the countdown to the next free game is measured against the
                    // time carried in the response, not the device clock.
                    DateTime nextTime = bobRulesResult.rulesOfTheGame.nextFreeGame.GetDateTime();
                    DateTime currentTime = bobRulesResult.GetIrlDateTime();

                    string date = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/Panel/Paying");

                    string dateText = string.Empty;

                    TimeSpan timeSpan = nextTime - currentTime;

                    // Builds a compact countdown. For example, 2 days 5 hours 30 minutes has
                    // TotalDays 2.23, giving 2D, then Hours 5 gives 5H and Minutes 30 gives 30M,
                    // for 2D5H30M. The day part appears only above one full day, and hours and
                    // minutes use the components left over.
                    if (timeSpan.TotalDays > 1)
                    {
                        // English and Spanish use D, German uses T, and every other language uses
                        // J.
                        switch (LocalizationManager.CurrentLanguage)
                        {
                            case "English":
                            case "Spanish":
                                dateText += Mathf.FloorToInt((float)timeSpan.TotalDays)+"D";
                                break;
                            case "German":
                                dateText += Mathf.FloorToInt((float)timeSpan.TotalDays) + "T";
                                break;
                            default:
                                dateText += Mathf.FloorToInt((float)timeSpan.TotalDays) + "J";
                                break;
                        }
                    }
                    
                    if (timeSpan.TotalHours > 0)
                    {
                        // German writes S for hours; every other language writes H.
                        if (LocalizationManager.CurrentLanguage == "German")
                        {
                            dateText += Mathf.FloorToInt((float)timeSpan.Hours) + "S";
                        }
                        else
                        {
                            dateText += Mathf.FloorToInt((float)timeSpan.Hours) + "H";   
                        }
                    }

                    if (timeSpan.TotalMinutes > 0)
                    {
                        dateText += Mathf.FloorToInt((float)timeSpan.Minutes) + "M";
                    }

                    date = date.Replace("#TIME#", dateText);

                    // The paid-game text carries time, aircraft count and price, and the
                    // confirmation label repeats the count and price.
                    MainMenuLabel.text = date.Replace("#NBPLANE#", bobRulesResult.rulesOfTheGame.nbOfAircraftsConcerned.ToString()).Replace("#PRICE#", bobRulesResult.rulesOfTheGame.costToPlay.ToString());
                    ConfirmationLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/Confirmation/Label").Replace("#NBPLANE#", bobRulesResult.rulesOfTheGame.nbOfAircraftsConcerned.ToString()).Replace("#PRICE#", bobRulesResult.rulesOfTheGame.costToPlay.ToString());
                    // The price label is reached by the child path Object/Value under the play
                    // button, so that hierarchy must keep this path.
                    PlayButton.transform.Find("Object/Value").GetComponent<UILabel>().text = AMTools.FormatNumberWithSeparator(bobRulesResult.rulesOfTheGame.costToPlay);

                    PlayButton.SetActive(true);
                    PlayButtonFree.SetActive(false);
                }
            }

            // A travel card bonus with an end date takes precedence over the workshop offer; it
            // hides the workshop button and shows the ToolsBox countdown.
            if (bobRulesResult.rulesOfTheGame.travelCardBonus != null && bobRulesResult.rulesOfTheGame.travelCardBonus.endDate != null)
            {
                bulleTrousse.SetActive(true);
                // Remaining bonus time is measured against the device clock. For example, 1 day 12
                // hours left formats as 1D 12H 00M in English.
                TimeSpan timeBestMulti = AMTools.GetDateTime(bobRulesResult.rulesOfTheGame.travelCardBonus.endDate.date) - DateTime.Now;

                atelierBouton.gameObject.SetActive(false);
                if (LocalizationManager.CurrentLanguage == "English" || LocalizationManager.CurrentLanguage == "Spanish")
                {
                    labelTrousse.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/TrousseDispo/Label").Replace("#VALUE#", bobRulesResult.rulesOfTheGame.travelCardBonus.multiplier.ToString()).Replace("#DATE#", string.Format("{0:0}D {1:00}H {2:00}M", Math.Floor(timeBestMulti.TotalDays), timeBestMulti.Hours, timeBestMulti.Minutes));
                    ToolsBoxDate.text = string.Format("{0:0}D {1:00}H {2:00}M", Math.Floor(timeBestMulti.TotalDays), timeBestMulti.Hours, timeBestMulti.Minutes);
                }
                else if (LocalizationManager.CurrentLanguage == "German")
                {
                    labelTrousse.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/TrousseDispo/Label").Replace("#VALUE#", bobRulesResult.rulesOfTheGame.travelCardBonus.multiplier.ToString()).Replace("#DATE#", string.Format("{0:0}T {1:00}S {2:00}M", Math.Floor(timeBestMulti.TotalDays), timeBestMulti.Hours, timeBestMulti.Minutes));
                    ToolsBoxDate.text = string.Format("{0:0}T {1:00}S {2:00}M", Math.Floor(timeBestMulti.TotalDays), timeBestMulti.Hours, timeBestMulti.Minutes);
                }
                else
                {
                    labelTrousse.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/TrousseDispo/Label").Replace("#VALUE#", bobRulesResult.rulesOfTheGame.travelCardBonus.multiplier.ToString()).Replace("#DATE#", string.Format("{0:0}J {1:00}H {2:00}M", Math.Floor(timeBestMulti.TotalDays), timeBestMulti.Hours, timeBestMulti.Minutes));
                    ToolsBoxDate.text = string.Format("{0:0}J {1:00}H {2:00}M", Math.Floor(timeBestMulti.TotalDays), timeBestMulti.Hours, timeBestMulti.Minutes);   
                }

                ToolsBox.alpha = 1f;
                // Shown as X followed by the multiplier, e.g. X2.
                MultiplierCount.text = "X" + bobRulesResult.rulesOfTheGame.travelCardBonus.multiplier;
            }
            else if (bobRulesResult.rulesOfTheGame.workshop.hasSuperBobAvailable)
            {
                bulleTrousse.SetActive(true);
                labelTrousse.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/TrousseAtelier/Label");
                atelierBouton.gameObject.SetActive(true);
                // Clearing first keeps repeated openings from stacking several close handlers on
                // the button.
                atelierBouton.onClick.Clear();
                EventDelegate.Add(atelierBouton.onClick,() =>
                {
                    CloseGameMaintenance(false, true);
                });
                
                ToolsBox.alpha = 0f;
            }
            else
            {
                bulleTrousse.SetActive(false);
                ToolsBox.alpha = 0f;
            }
        }
        
        // Runs in every branch, including the error ones, so the menu opens even with play
        // disabled.
        StartCoroutine(OpenGameMaintenanceRoutine());
        
        AM.API.Maintenance.OnBobRulesLoaded -= Maintenance_OnBobRulesLoaded;
    }

    /// <summary>
    /// Waits out the one-second fade to black, shows every child of this object, switches to the
    /// maintenance music, hides the world UI and fades back in.
    /// </summary>
    public IEnumerator OpenGameMaintenanceRoutine()
    {
        yield return new WaitForSeconds(1f);
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.SetLobbyMusicMode(true);
            maintenanceTheme = AudioManager.Instance.PlaySound("event:/Musiques/mainTenance_game");
        }

        if (bugUI != null)
            bugUI.SetActive(false);
        
        if(planisphereRoot != null)
            planisphereRoot.SetActive(false);
        
        if(menuRoot != null)
            menuRoot.SetActive(false);
        
        if(nuageUI != null)
            nuageUI.SetActive(false);
        
        if (API_AM_Info.camFade != null)
        {
            API_AM_Info.camFade.StartFade(new Color(0f,0f,0f,0f), 1f);    
        }
        
    }


    /// <summary>
    /// Closes behind the same one-second fade to black; the routine swaps the UI back once the
    /// screen is covered.
    /// </summary>
    public void CloseGameMaintenance(bool openTCStore = false, bool openWorkshop = false)
    {
        API_AM_Info.camFade.SetScreenOverlayColor(new Color(0f,0f,0f,0f));
        API_AM_Info.camFade.StartFade(Color.black, 1f);   
        StartCoroutine(CloseGameMaintenanceRoutine(openTCStore, openWorkshop));
    }
    
    /// <summary>
    /// Hides this object's children and records MaintenanceGame as the origin for the scene loader.
    /// It then restores lobby music and the world UI and can open the shop before fading in.
    /// </summary>
    public IEnumerator CloseGameMaintenanceRoutine(bool openTCStore, bool openWorkshop)
    {
        yield return new WaitForSeconds(1f);
        
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        SceneLoader.LoadingParameters["from"] = "MaintenanceGame";

        AudioManager.Instance.SetLobbyMusicMode(false);
        AudioManager.Instance.StopSound("event:/Musiques/mainTenance_game");
        
        bugUI.SetActive(true);
        
        planisphereRoot.SetActive(true);
        menuRoot.SetActive(true);
        nuageUI.SetActive(true);
        
        // openTCStore is checked first, so a call with both flags opens only the tc category.
        if (openTCStore || openWorkshop)
        {
            var hash = new Hashtable();
            if (openTCStore)
            {
                hash.Add("catName", "tc");   
            }
            else if(openWorkshop)
            {
                hash.Add("catName", "Atelier");   
            }
            PopupOpener.HashOpenShop(hash,false,false,true, true);
        }
        API_AM_Info.camFade.StartFade(new Color(0f,0f,0f,0f), 1f);
       
    }

    /// <summary>
    /// Follows the same close path as CloseGameMaintenance, but its routine also resets the run so
    /// the next opening starts fresh; it can only open the tc shop category.
    /// </summary>
    public void CloseGameMaintenanceWithReset(bool openTCStore = false)
    {
        API_AM_Info.camFade.SetScreenOverlayColor(new Color(0f,0f,0f,0f));
        API_AM_Info.camFade.StartFade(Color.black, 1f);   
        StartCoroutine(CloseGameMaintenanceWithResetRoutine(openTCStore));
    }
    
    public IEnumerator CloseGameMaintenanceWithResetRoutine(bool openTCStore)
    {
        yield return new WaitForSeconds(1f);
        
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        SceneLoader.LoadingParameters["from"] = "MaintenanceGame";

        AudioManager.Instance.SetLobbyMusicMode(false);
        AudioManager.Instance.StopSound("event:/Musiques/mainTenance_game");
        
        bugUI.SetActive(true);
        
        planisphereRoot.SetActive(true);
        menuRoot.SetActive(true);
        nuageUI.SetActive(true);

        // The resets run while the screen is still black, after the menu children are already
        // hidden.
        gameMaster.ResetGame();
        gainAnimationHandler.Reset();
        
        animationHandler.Reset();
        
        if (openTCStore)
        {
            var hash = new Hashtable();
            hash.Add("catName", "tc");   
            PopupOpener.HashOpenShop(hash,false,false,true, true);
        }
        API_AM_Info.camFade.StartFade(new Color(0f,0f,0f,0f), 1f);
    }
}
