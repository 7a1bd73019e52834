/*
 * Runs the end-of-game screen of the maintenance mini-game: it sends the score to the server,
 * shows the result, and offers a paid or ad-funded replay. SendScoreToServer subscribes to the
 * end-game result and timeout events. A result fills the repair rate and requests the rules, whose
 * handler sets the replay price and shows the buttons two seconds later. A timeout counts tries in
 * nbTry, offering a retry first and then a contact button that mails a screenshot. Both replay
 * paths, ConfirmPayment then ConsumeTCToReplay or DisplayAd then a completed rewarded video, end
 * in Maintenance_OnBobPlayLoaded, which resets the game and places coins on the multipliers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using APIJSON;
using DG.Tweening;
using System.Linq;
using I2.Loc;
using SimpleJSON;

/// <summary>
/// Game end maintenance handler.
/// </summary>
[Obsolete]
public class MaintenanceGameEndHandler : MonoBehaviour {

    #region VARIABLES
	/// <summary>
    /// The time out scale tween popup.
    /// </summary>
    public TweenScale TimeOutScaleTweenPopup;

    /// <summary>
    /// The error label.
    /// </summary>
    public UILabel ErrorLabel;

    /// <summary>
    /// The retry button.
    /// </summary>
    public GameObject RetryButton;

    /// <summary>
    /// The contact button.
    /// </summary>
    public GameObject ContactButton;

	/// <summary>
    /// The loader prefab.
    /// </summary>
    public GameObject LoaderPrefab;

    /// <summary>
    /// The nb try.
    /// </summary>
    public int nbTry = 0;

    /// <summary>
    /// The send successful.
    /// </summary>
    public bool sendSuccessful = false;

    /// <summary>
    /// The normal loader.
    /// </summary>
    public LoadingIndicator normalLoader;

    /// <summary>
    /// The timeout loader.
    /// </summary>
    LoadingIndicator timeoutLoader;
		
    /// <summary>
    /// The last mult.
    /// </summary>
    public int lastMult;

    /// <summary>
    /// The tex.
    /// </summary>
    Texture2D tex;

    /// <summary>
    /// The game maintenance animation handler.
    /// </summary>
    public GainMaintenanceAnimationHandler gameMaintenanceAnimHandler;

    /// <summary>
    /// The has seen ads at last retry.
    /// </summary>
    bool hasSeenAdsAtLastRetry = false;

    /// <summary>
    /// The display confirmation tween scale.
    /// </summary>
    public TweenScale ConfirmationPopupTweenScale;

    /// <summary>
    /// The confirmation text.
    /// </summary>
    public UILabel confirmationLabel;

    /// <summary>
    /// The error text.
    /// </summary>
    public UILabel errorLabel;

    /// <summary>
    /// The confirmation buttons.
    /// </summary>
    public GameObject[] confirmationButtons;

    /// <summary>
    /// The NotEnoughTC tween scale.
    /// </summary>
    public TweenScale NotEnoughTCTweenScale;

    /// <summary>
    /// The NotEnoughAircraft tween scale.
    /// </summary>
    public TweenScale NotEnoughAircraftTweenScale;



    /// <summary>
    /// The prefab aircraft checked.
    /// </summary>
    public GameObject PrefabAircraftChecked;

    /// <summary>
    /// The aircraft list tween scale.
    /// </summary>
    public TweenScale AircraftListTweenScale;

    /// <summary>
    /// The scroll view aircrafts.
    /// </summary>
    public UIScrollView ScrollViewAircrafts;

    /// <summary>
    /// The grid aircrafts.
    /// </summary>
    public UIGrid GridAircrafts;

    /// <summary>
    /// Filled with the localized repair-rate text once the end-game result arrives.
    /// </summary>
    public UILabel RepairRateLabel;
		
    /// <summary>
    /// The result panel.
    /// </summary>
    public UIPanel ResultPanel;

    /// <summary>
    /// The bob end game result.
    /// </summary>
    public static APIJSON.MAINTENANCE.BobEndGameResult endGameResult;

    /// <summary>
    /// The multipliers.
    /// </summary>
    public EcrouValue[] multipliers;

    /// <summary>
    /// Restarted from its beginning after a successful paid or ad replay.
    /// </summary>
    public TweenAlpha GlobalPlayButtonAlphaTween;

	/// <summary>
	/// The BobRulesPopup
	/// </summary>
	public BobRulesPopup bobRulesPopup;

    /// <summary>
    /// Are ads available, the return value for the replayWithAds button
    /// </summary>
    bool areAdsAvailable = false;
    #endregion

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start () {

	}

    #region CALLBACK
    /// <summary>
    /// Successed the send end game.
    /// </summary>
    /// <param name="bobEndGameResult">Bob end game result.</param>
    void Maintenance_OnBobEndGameLoaded (APIJSON.MAINTENANCE.BobEndGameResult bobEndGameResult) {
        // Kept in the static field so CreateAircraftsList can read the checked aircraft later,
        // after the list popup has animated in.
        endGameResult = bobEndGameResult;
        // The #VALUE# placeholder in the translated term takes the rate with at least two integer
        // and two decimal digits, so a rate of 7.5 shows as 07.50.
        RepairRateLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/GamePanel/EndPanel/AircraftList/RepairRate").Replace("#VALUE#", bobEndGameResult.resume.repairRate.ToString("00.00"));

        normalLoader.gameObject.SetActive(false);
        // The retry loader exists only if RetrySendEndGame has run, and it is removed by
        // destroying its parent object.
        if (timeoutLoader != null) AMTools.DestroyIndicator(timeoutLoader.transform.parent.gameObject);

        gameMaintenanceAnimHandler.exitGame.SetActive(true);
        gameMaintenanceAnimHandler.details.SetActive(true);

        // Resetting the counter means a later timeout starts again from the first-try message.
        nbTry = 0;
        sendSuccessful = true;
        // Both warning popups are collapsed to zero scale so they are hidden before the replay
        // options appear.
        NotEnoughTCTweenScale.transform.localScale = Vector3.zero;
        NotEnoughAircraftTweenScale.transform.localScale = Vector3.zero;

        // The rules supply the replay cost, balance and aircraft count that ConfirmPayment and
        // DisplayAd check.
        AM.API.Maintenance.OnBobRulesLoaded += Maintenance_OnBobRulesLoaded;
        AM.API.Maintenance.GetBobRules();

        // Detaching both end-game handlers keeps a later send from running this result handling a
        // second time.
        AM.API.Maintenance.OnBobEndGameLoaded -= Maintenance_OnBobEndGameLoaded;
        AM.API.Maintenance.OnBobEndGameTimeOut -= Maintenance_OnBobEndGameTimeOut;
        // Ads count as available until a fetch error clears this flag.
        areAdsAvailable = true;
    }

    /// <summary>
    /// Runs when a rewarded ad cannot be fetched: it hides the loader, marks ads unavailable so
    /// EnableButtons shows the no-more-ads button instead, and detaches both fetch handlers.
    /// </summary>
    void AdHandler_OnFetchRewardedError(string errorCode) {
        normalLoader.gameObject.SetActive(false);

        areAdsAvailable = false;
        AdHandler.OnRewardedAdFetched -= AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError -= AdHandler_OnFetchRewardedError;
        EnableButtons();
    }
    #endregion

    /// <summary>
    /// Opens the aircraft list.
    /// </summary>
    public void OpenAircraftList() {
        // Every end-screen button is hidden while the aircraft list is open.
        gameMaintenanceAnimHandler.replayWithAds.SetActive(false);
        gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(false);
        gameMaintenanceAnimHandler.replay.SetActive(false);
        gameMaintenanceAnimHandler.exitGame.SetActive(false);
        gameMaintenanceAnimHandler.details.SetActive(false);

        AircraftListTweenScale.PlayForward();
        // The list is built only once the open tween has had time to finish, and Invoke finds the
        // method by its name string.
        Invoke("CreateAircraftsList", AircraftListTweenScale.duration);
    }

    /// <summary>
    /// Creates the aircrafts list.
    /// </summary>
    void CreateAircraftsList() {
        // Clearing old rows first keeps repeated openings from stacking duplicate entries.
        NGUITools.DestroyChildren(ScrollViewAircrafts.transform);

        for (int i = 0; i < endGameResult.resume.aircraftsChecked.Length; i++) {
            GameObject go = NGUITools.AddChild(ScrollViewAircrafts.gameObject, PrefabAircraftChecked);
            // Each row gets a zero-padded index name, 3 becoming "03" and 12 staying "12".
            go.name = i.ToString ("00");

            // The row prefab must have children named Model, Name, Before, After and Age; Find
            // returns null for a missing child and the GetComponent call then throws.
            go.transform.Find("Model").GetComponent<UILabel>().text = endGameResult.resume.aircraftsChecked[i].model.name;
            go.transform.Find("Name").GetComponent<UILabel>().text = endGameResult.resume.aircraftsChecked[i].name;
            // Before shows initialDurability and After shows wear, each with two decimals and a
            // percent sign, e.g. 85.5 becomes "85.50%".
            go.transform.Find("Before").GetComponent<UILabel>().text = endGameResult.resume.aircraftsChecked[i].initialDurability.ToString("00.00") + "%";
            go.transform.Find("After").GetComponent<UILabel>().text = endGameResult.resume.aircraftsChecked[i].wear.ToString("00.00") + "%";
            UILabel markLabel = go.transform.Find("Age").GetComponent<UILabel>();
            markLabel.text = endGameResult.resume.aircraftsChecked[i].mark;
            // The mark turns the positive-figure colour when the score manager's piston flag is
            // set, otherwise white.
            if (MaintenanceScoreManager.GetPiston ()) markLabel.color = API_AM_Info._positiveFigureColor;
            else markLabel.color = Color.white;
        }

        // Resetting the scroll view and repositioning the grid after all rows are added lays the
        // new rows out from the start.
        ScrollViewAircrafts.ResetPosition();
        GridAircrafts.Reposition();
    }

    /// <summary>
    /// Shows replay, exit and details, and exactly one of the two ad buttons depending on
    /// areAdsAvailable.
    /// </summary>
    public void EnableButtons () {
        gameMaintenanceAnimHandler.replay.SetActive(true);
        if (areAdsAvailable) {
            gameMaintenanceAnimHandler.replayWithAds.SetActive(true);
            gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(false);
        } else {
            gameMaintenanceAnimHandler.replayWithAds.SetActive(false);
            gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(true);
        }
        gameMaintenanceAnimHandler.exitGame.SetActive(true);
        gameMaintenanceAnimHandler.details.SetActive(true);
    }

    /// <summary>
    /// The timeout popup is hidden first so it does not appear in the captured screenshot.
    /// </summary>
    public void SubmitBugWithScreenShot() {
        TimeOutScaleTweenPopup.gameObject.SetActive(false);
        StartCoroutine(TakeScreenShot());
    }

    IEnumerator TakeScreenShot() {
        // The native large activity indicator runs while the screen is captured and is stopped
        // once the popup is back.
        Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator ();

        // The texture matches the screen size, in RGB24 without mipmaps, so ReadPixels can copy
        // the whole frame into it.
        tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        // ReadPixels needs the frame to be fully rendered, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();

        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();

        normalLoader.gameObject.SetActive (true);

        // One more frame passes with the loader shown before the popup is restored.
        yield return new WaitForEndOfFrame();

        TimeOutScaleTweenPopup.gameObject.SetActive(true);
        TimeOutScaleTweenPopup.PlayReverse();

        Handheld.StopActivityIndicator ();
        Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.DontShow);

        // Scaling to a height of 600 keeps the aspect ratio: a 1920x1080 screen gives a ratio of
        // about 1.778 and a 1066x600 image.
        float ratio = (float)Screen.width / Screen.height;
        TextureScale.Bilinear(tex, (int)(ratio * 600), 600);

        string url = API_AM_Info.ROOT_URL + "/amapi/uploadImageForSupport";
        WWWForm form = new WWWForm();
        form.AddField("action", "upload image for support");
        // The hash field is built from a fixed key and the action text.
        form.AddField("hash", AMTools.HashStringArray(new string[] { "SUPPORT_UPLOAD_SECRET_PLACEHOLDER", "upload image for support" }));
        form.AddBinaryData("file", tex.EncodeToJPG(), "support.jpg", "image/jpg");
        WWW www = new WWW(url, form);
        yield return www;

        // A network error or a status other than 1 still opens the mail, only without a screenshot
        // link.
        if (string.IsNullOrEmpty(www.error)) {
            var json = SimpleJSON.JSON.Parse(www.text);
            if (json["status"].AsInt == 1) {
                OpenMail(json["link"].Value);
            } else {
                OpenMail(null);
            }
        } else {
            OpenMail(null);
        }

        // The loader shown during upload is hidden once the mail has been handed off.
        normalLoader.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds a mailto link from an escaped subject and body, opens it, then restores the
    /// end-screen buttons.
    /// </summary>
    void OpenMail(string screenshotURL) {
#region LINKS
        string email = "support@studio.example";
        string subject = BugReporting.CustomEscapeURL ("Bug Airlines Manager");
        // The stored login is read from the Parametres table under a key that depends on speed
        // mode; with no matching row the login line stays empty.
        var rowsList = DatabaseHandler.Database.SelectAllFromTable ("Parametres", "key = '" + (API_AM_Info.IsSpeed ? "loginSpeed" : "login") + "'");
        // The mode line reads Tycoon or Pro depending on speed mode when a user is signed in,
        // otherwise N/A.
        string body = BugReporting.CustomEscapeURL (
            "App Version : " + API_AM_Info.APP_VERSION + "\nMode:" + (APIJSON.USER.AuthenticatedUser.Instance != null ? (API_AM_Info.IsSpeed) ? " Tycoon" : " Pro" : " N/A") + "\n" +
            LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message1") + SystemInfo.deviceModel + "\n" +
            LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message2") + SystemInfo.operatingSystem + "\n" +
            LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message3") + (rowsList.Count > 0 ? rowsList[0].FindData("value").ToString() : "") + "\n" +
            LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message4") + "Bob \n\n" +
            LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message5") + " \n\n" +
            LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message6")
        );

        // The uploaded image link is unescaped before being escaped again with the rest of the
        // appended text.
        if (screenshotURL != null)
            body += BugReporting.CustomEscapeURL ("\n\n" + WWW.UnEscapeURL(screenshotURL));

        Application.OpenURL ("mailto:" + email + "?subject=" + subject + "&body=" + body);
#endregion

        gameMaintenanceAnimHandler.exitGame.SetActive(true);
        gameMaintenanceAnimHandler.details.SetActive(true);
        gameMaintenanceAnimHandler.replay.SetActive(true);
        EnableButtons();
    }

    /// <summary>
    /// Retries to send end game.
    /// </summary>
    public void RetrySendEndGame() {
        // Counting before sending lets the timeout handler tell the first retry (1) from the
        // second (2).
        nbTry++;

		// The retry loader is spawned in the timeout popup and kept so the result or timeout
		// handler can destroy it.
		timeoutLoader = AMTools.SpawnLoadingPrefab (LoaderPrefab, TimeOutScaleTweenPopup.gameObject);
        // Resends with the multiplier stored in lastMult.
        SendScoreToServer(lastMult);

        // Both buttons stay hidden until the timeout handler decides which one to show again.
        RetryButton.SetActive(false);
        ContactButton.SetActive(false);
    }

    /// <summary>
    /// Maintenance_s the on end game time out.
    /// </summary>
    void Maintenance_OnBobEndGameTimeOut () {
        // On the first retry the popup opens with a retry button; on the second it shows the
        // contact message and resets the counter, so a later retry counts from 1 again. Any other
        // count only hides the loaders and detaches the handlers.
        if (nbTry == 1) {
            TimeOutScaleTweenPopup.PlayForward();
            ErrorLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/GamePanel/EndPanel/Timeout/FirstTry");
            RetryButton.SetActive(true);
        } else if (nbTry == 2) {
            ErrorLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/GamePanel/EndPanel/Timeout/SecondTry");
            ContactButton.SetActive(true);
            nbTry = 0;
        }

        normalLoader.gameObject.SetActive (false);
        if (timeoutLoader != null) AMTools.DestroyIndicator (timeoutLoader.transform.parent.gameObject);

        AM.API.Maintenance.OnBobEndGameLoaded -= Maintenance_OnBobEndGameLoaded;
        AM.API.Maintenance.OnBobEndGameTimeOut -= Maintenance_OnBobEndGameTimeOut;
    }

    /// <summary>
    /// Sends the score to server.
    /// </summary>
    /// <param name="mult">Multiplier.</param>
    public void SendScoreToServer (int mult) {
        // Subscribing before the request makes sure the result or timeout is caught; both handlers
        // remove these two subscriptions.
        AM.API.Maintenance.OnBobEndGameLoaded += Maintenance_OnBobEndGameLoaded;
        AM.API.Maintenance.OnBobEndGameTimeOut += Maintenance_OnBobEndGameTimeOut;

        AM.API.Maintenance.BobEndGame(
            MaintenanceScoreManager.GetCurrentScore(), 
            MaintenanceScoreManager.GetCurrentScoreObject(),
            mult,
            MaintenanceScoreManager.GetAmCoins(),
            MaintenanceScoreManager.GetPiston()
        );
    }

    /// <summary>
    /// Maintenances the on bob rules loaded.
    /// </summary>
    /// <param name="bobRulesResult">Bob rules result.</param>
    void Maintenance_OnBobRulesLoaded (APIJSON.MAINTENANCE.BobRulesResult bobRulesResult) {
        // The rules go into a shared static so ConfirmPayment, DisplayAd and OpenRules can read
        // them later.
        EnableGameMaintenance.BobRules = bobRulesResult;
        // With a status other than 1 the rules are still stored, but no replay buttons are
        // scheduled here.
        if (bobRulesResult.status == 1) {
            // DisplayReplay is called by name two seconds later.
            Invoke ("DisplayReplay", 2);
            hasSeenAdsAtLastRetry = false;
            confirmationLabel.gameObject.SetActive(true);
            errorLabel.gameObject.SetActive(false);
            // #PRICE# and #NBPLANE# in the confirmation text take the cost to play and the number
            // of aircraft concerned.
            confirmationLabel.text = LocalizationManager.GetTermTranslation("GameMaintenanceRoot/MenuPanel/Bob/Confirmation/Label").Replace("#PRICE#", bobRulesResult.rulesOfTheGame.costToPlay.ToString()).Replace("#NBPLANE#", bobRulesResult.rulesOfTheGame.nbOfAircraftsConcerned.ToString());

            // The replay button must hold a child at Object/Value carrying the label for the
            // formatted cost.
            gameMaintenanceAnimHandler.replay.transform.Find("Object/Value").GetComponent<UILabel>().text = AMTools.FormatNumberWithSeparator(bobRulesResult.rulesOfTheGame.costToPlay);
        }
        AM.API.Maintenance.OnBobRulesLoaded -= Maintenance_OnBobRulesLoaded;
    }

    /// <summary>
    /// Clears any callback left on the confirmation tween, such as the one that fades the result
    /// panel, before showing the buttons again.
    /// </summary>
    void DisplayReplay() {
        ConfirmationPopupTweenScale.onFinished.Clear();
        EnableButtons();
        gameMaintenanceAnimHandler.replay.SetActive(true);
    }

    public void DisplayAd () {
        // With no aircraft concerned, the warning popup opens, all buttons hide and no ad is
        // fetched.
        if (EnableGameMaintenance.BobRules.rulesOfTheGame.nbOfAircraftsConcerned == 0) {
            NotEnoughAircraftTweenScale.PlayForward();
            
            gameMaintenanceAnimHandler.replayWithAds.SetActive(false);
            gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(false);
            gameMaintenanceAnimHandler.replay.SetActive(false);
            gameMaintenanceAnimHandler.exitGame.SetActive(false);
            gameMaintenanceAnimHandler.details.SetActive(false);

            return;
        }
        gameMaintenanceAnimHandler.replay.SetActive(false);
        gameMaintenanceAnimHandler.replayWithAds.SetActive(false);
        gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(false);
        gameMaintenanceAnimHandler.exitGame.SetActive(false);
        gameMaintenanceAnimHandler.details.SetActive(false);
        // The routine reference lets OnVideoEvent stop it when the video completes; otherwise the
        // buttons return after three seconds.
        DisplayButtonsAgainRoutine = DisplayButtonsAgain();
        StartCoroutine(DisplayButtonsAgainRoutine);
        AdHandler.FetchRewardedAd();
        // Each handler is removed before being added, so repeated taps never subscribe it twice.
        AdHandler.OnRewardedAdFetched -= AdHandler_OnRewardedAdFetched;
        AdHandler.OnRewardedAdFetched += AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError -= AdHandler_OnFetchRewardedError;
        AdHandler.OnFetchRewardedError += AdHandler_OnFetchRewardedError;
        normalLoader.gameObject.SetActive(true);
        // Once loading stops, the loader hides and the buttons return, whether or not the ad
        // loaded.
        StartCoroutine(WaitWhileLoadingAdButtons());
    }

    /// <summary>
    /// After a fetch it listens for completion and display, detaches the fetch handlers, and shows
    /// the ad tagged "bob_game", the tag OnVideoEvent checks.
    /// </summary>
    void AdHandler_OnRewardedAdFetched() {
        AdHandler.OnRewardedVideoCompleted -= OnVideoEvent;
        AdHandler.OnRewardedVideoCompleted += OnVideoEvent;
        AdHandler.OnShowedRewardedAd -= ShowedRewardedAd;
        AdHandler.OnShowedRewardedAd += ShowedRewardedAd;
        AdHandler.OnRewardedAdFetched -= AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError -= AdHandler_OnFetchRewardedError;
        AdHandler.instance.ShowRewardedAd("bob_game");
    }

    IEnumerator WaitWhileLoadingAdButtons () {
        while (AdHandler.IsRewardedAdLoading)
            yield return null;

        normalLoader.gameObject.SetActive(false); 
        EnableButtons ();
    }

    /// <summary>
    /// Hides the loader once the ad is on screen and detaches itself.
    /// </summary>
    void ShowedRewardedAd (string tag) {
        normalLoader.gameObject.SetActive(false);
        AdHandler.OnShowedRewardedAd -= ShowedRewardedAd;
    }

    /// <summary>
    /// Holds the pending DisplayButtonsAgain routine so it can be stopped; set back to null once
    /// stopped.
    /// </summary>
    IEnumerator DisplayButtonsAgainRoutine;

    /// <summary>
    /// Restores replay, exit and details after three seconds, so the screen recovers if no
    /// completion event arrives.
    /// </summary>
    IEnumerator DisplayButtonsAgain () {
        yield return new WaitForSeconds (3f);
        gameMaintenanceAnimHandler.replay.SetActive(true);
        gameMaintenanceAnimHandler.exitGame.SetActive(true);
        gameMaintenanceAnimHandler.details.SetActive(true);
    }

    /// <summary>
    /// Only completions tagged "bob_game" start a replay; other tags leave the subscription in
    /// place.
    /// </summary>
    void OnVideoEvent(string tag) {
        if (tag == "bob_game")
        {
            if (DisplayButtonsAgainRoutine != null) {
                StopCoroutine(DisplayButtonsAgainRoutine);
                DisplayButtonsAgainRoutine = null;
            }

            normalLoader.gameObject.SetActive(true);
            // Set here and cleared when the next successful rules arrive.
            hasSeenAdsAtLastRetry = true;

            AM.API.Maintenance.OnBobPlayLoaded += Maintenance_OnBobPlayLoaded;
            // The ad path calls PlayBob with true and the paid path in ConsumeTCToReplay with
            // false; both results reach Maintenance_OnBobPlayLoaded.
            AM.API.Maintenance.PlayBob(true);

            AdHandler.OnRewardedVideoCompleted -= OnVideoEvent;
        }
    }

    /// <summary>
    /// Closes the funds warning and brings the end-screen buttons back.
    /// </summary>
    public void CloseNotEnoughTC () {
        NotEnoughTCTweenScale.PlayReverse();
        EnableButtons();
        gameMaintenanceAnimHandler.replay.SetActive(true);
        gameMaintenanceAnimHandler.exitGame.SetActive(true);
        gameMaintenanceAnimHandler.details.SetActive(true);
    }

    public void ConfirmPayment () {
        // A cost above the balance stores the shortfall for purchase, e.g. cost 50 and balance 30
        // leave 20, and opens the warning; a cost equal to the balance passes.
        if (EnableGameMaintenance.BobRules.rulesOfTheGame.costToPlay > EnableGameMaintenance.BobRules.rulesOfTheGame.travelCardBalance) {
            ResourcesUpdater.MissingTCToBuy = EnableGameMaintenance.BobRules.rulesOfTheGame.costToPlay - EnableGameMaintenance.BobRules.rulesOfTheGame.travelCardBalance;
            NotEnoughTCTweenScale.PlayForward ();

            gameMaintenanceAnimHandler.replayWithAds.SetActive(false);
            gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(false);
            gameMaintenanceAnimHandler.replay.SetActive(false);
            gameMaintenanceAnimHandler.exitGame.SetActive(false);
            gameMaintenanceAnimHandler.details.SetActive(false);

            return;
        }
        else if (EnableGameMaintenance.BobRules.rulesOfTheGame.nbOfAircraftsConcerned == 0) {
            NotEnoughAircraftTweenScale.PlayForward();
            
            gameMaintenanceAnimHandler.replayWithAds.SetActive(false);
            gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(false);
            gameMaintenanceAnimHandler.replay.SetActive(false);
            gameMaintenanceAnimHandler.exitGame.SetActive(false);
            gameMaintenanceAnimHandler.details.SetActive(false);
            
            return;
        }

        // Passing both checks opens the confirmation popup with its buttons shown and the
        // end-screen buttons hidden.
        ConfirmationPopupTweenScale.PlayForward ();

        gameMaintenanceAnimHandler.replayWithAds.SetActive(false);
        gameMaintenanceAnimHandler.replayNoMoreAds.SetActive(false);
        gameMaintenanceAnimHandler.replay.SetActive(false);
        gameMaintenanceAnimHandler.exitGame.SetActive(false);
        gameMaintenanceAnimHandler.details.SetActive(false);

        for (int i = 0; i < confirmationButtons.Length; i++)
            confirmationButtons[i].SetActive(true);
    }

    /// <summary>
    /// Opens the rules.
    /// </summary>
    public void OpenRules () {

		// The popup is filled from the conversion rules last stored by the rules handler.
		bobRulesPopup.Set(EnableGameMaintenance.BobRules.rulesOfTheGame.explainConversion);

	}

    /// <summary>
    /// Starts the paid replay request and hides the confirmation buttons meanwhile; on an error
    /// result the first one is shown again.
    /// </summary>
    public void ConsumeTCToReplay () {
        normalLoader.gameObject.SetActive (true);
        AM.API.Maintenance.OnBobPlayLoaded += Maintenance_OnBobPlayLoaded;
        AM.API.Maintenance.PlayBob(false);

        for (int i = 0; i < confirmationButtons.Length; i++)
            confirmationButtons[i].SetActive(false);
    }

    void Maintenance_OnBobPlayLoaded (APIJSON.MAINTENANCE.BobPlayResult bobPlayResult) {
        // The loader may already be gone, so a NullReferenceException here is ignored and the
        // result is still handled.
        try {
            normalLoader.gameObject.SetActive(false);
        } catch (NullReferenceException) {}
        // Status 0 reopens the confirmation popup as an error box, with the server message and
        // only the first button.
        if (bobPlayResult.status == 0) {
            ConfirmationPopupTweenScale.PlayForward ();
            confirmationLabel.gameObject.SetActive(false);
            errorLabel.gameObject.SetActive(true);
            errorLabel.text = bobPlayResult.fullErrorMessage;
            confirmationButtons[0].SetActive (true);
        } else {
            // Any other status closes the popup, fades the result panel once the tween ends,
            // replays the play-button fade and resets the game and its animations.
            ConfirmationPopupTweenScale.PlayReverse ();
            ConfirmationPopupTweenScale.AddOnFinished(() => ResultPanel.alpha = 0);
            GlobalPlayButtonAlphaTween.ResetToBeginning ();
            GlobalPlayButtonAlphaTween.PlayForward ();

            FindObjectOfType<MaintenanceGameMaster>().ResetGame ();

            FindObjectOfType<GainMaintenanceAnimationHandler>().Reset ();
            for (int i = 0; i < bobPlayResult.resume.gameConfig.amcoins.Length; i++)
            {
                APIJSON.MAINTENANCE.AmCoinConfig ac = bobPlayResult.resume.gameConfig.amcoins[i];

                // Coins for "x2" go to a random multiplier of that name, since Random.Range
                // excludes its upper bound; at least one multiplier must be named x2 for the
                // indexing to work.
                if (ac.positionOn == "x2") {
                    var posGood = multipliers.Where(arg => arg.valueName == ac.positionOn).ToArray();
                    var randomIndex = UnityEngine.Random.Range(0, posGood.Length);
                    posGood[randomIndex].AddAmCoin();
                } else {
                    // Other positions go to the first multiplier with a matching name and are
                    // skipped if none matches.
                    var posGood = multipliers.FirstOrDefault(arg => arg.valueName == ac.positionOn);
                    if (posGood != null)
                        posGood.AddAmCoin();
                }
            }
        }

        // Detached after either outcome so the next play request is handled once.
        AM.API.Maintenance.OnBobPlayLoaded -= Maintenance_OnBobPlayLoaded;
    }
}
#region BOB RULES POPUP STRUCT
/// <summary>
/// Serializable so its labels can be set in the inspector on the handler; Set fills them from the
/// server's conversion rules.
/// </summary>
[Serializable]
public class BobRulesPopup {
    public UILabel TicketFromLabel;
    public UILabel TicketToLabel;
    public UILabel AmpouleFromLabel;
    public UILabel AgeToLabel;
    public void Set (APIJSON.MAINTENANCE.Conversions conversions) {
        // The ticket count is prefixed with x, so 10 shows as "x10", and the related wear gets a
        // percent sign.
        TicketFromLabel.text = "x" + conversions.billetsToWear.billets;
        TicketToLabel.text = conversions.billetsToWear.relatedWearPercent + "%";
        AmpouleFromLabel.text = "x" + conversions.objectsToBillet.objects;
        // Combines wear and mark points in one label, e.g. 5 and 2 show as "5% = 2pt".
        AgeToLabel.text = conversions.pistonEffects.wearPercent + "% = " + conversions.pistonEffects.markPoint + "pt";
    }
}
#endregion
