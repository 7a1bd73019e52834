/*
 * Collects an email address and then a password for the player's account in one popup, using the
 * same two input fields for both steps. The email comes either from typing it twice or from a
 * Facebook login that fills both fields. ChangeMail and ChangePassword subscribe to the account
 * API's result events just before sending a request, and each result handler unsubscribes both
 * events of its pair. The _isMail flag and the OK button's single click delegate mark the active
 * step, and ChangeToPassword switches both. PlayerPrefs keys "MailChanged" and "PasswordChanged"
 * record which steps have finished.
 */
using APIJSON.ACCOUNT.NEW_EMAIL;
using APIJSON.ACCOUNT.NEW_PASSWORD;
using Facebook.Unity;
using FullScreenLoader;
using I2.Loc;
// using Stores; (a store plug-in's namespace; nothing of it is used here)
using System.Collections.Generic;
using UnityEngine;

public class SubscriptionPopup : MicroPopup
{
    /// <summary>
    /// True during the email step. ChangeToPassword sets it to false, which stops ListenInputChange
    /// from putting back the email confirmation text and hiding the Facebook button.
    /// </summary>
    private bool _isMail = true;

    [SerializeField] private UILabel _descriptionLabel;
    [SerializeField] private UILabel _confirmDescription;
    [SerializeField] private UISprite inputFeedback;
    [SerializeField] private UILabel _labelResponse;
    [SerializeField] private GameObject _facebookLoginButton;

    [Header("Inputs")]
    [SerializeField] private UILabel _defaultTopInput;
    [SerializeField] private UILabel _topDescription;
    [SerializeField] private BetterUIInput _topInput;
    [SerializeField] private BetterUIInput _confirmInput;

    [Header("Buttons")]
    [SerializeField] private GameObject _laterButton;
    [SerializeField] private UIButton _okButton;

    private bool _didSelectFacebook;

    /// <summary>
    /// This field is separate from _didSelectFacebook. ChangeMail sets it when it gets a Facebook
    /// id, and the tutorial analytics event reads it. Init does not reset it.
    /// </summary>
    bool didSelectFacebook;

    /// <summary>
    /// The _isOpen guard keeps a second Open from re-running Init, which would wipe what the player
    /// has typed. Init runs before base.Open, so the fields are reset before the popup shows.
    /// </summary>
    public override void Open(string title = "")
    {
        if (!_isOpen)
        {
            Init();
            base.Open(title);
            _isOpen = true;
        }
    }

    /// <summary>
    /// Clearing _isOpen lets the next Open run Init again.
    /// </summary>
    public override void Close()
    {
        base.Close();

        _isOpen = false;

        if (TutoManager.IsFromTutoEnd)
        {
            GuidedTourManager.Instance.StartGuidedTour("tuto_end", true);
        }
    }

    /// <summary>
    /// Puts the popup back into the email step: both fields empty and in standard mode, only Later
    /// visible, and the confirmation field hidden.
    /// </summary>
    void Init()
    {
        _didSelectFacebook = false;
        _isMail = true;

        // Example: a gift of 5000 might be formatted with separators as "5,000" and inserted where
        // "#AMOUNT" appears.
        _descriptionLabel.text = LocalizationManager.GetTranslation(DescriptionKey).Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(AirlineInfo.RegisterMailGift));

        _laterButton.gameObject.SetActive(true);
        _okButton.gameObject.SetActive(false);

        _topInput.inputType = UIInput.InputType.Standard;
        _confirmInput.inputType = UIInput.InputType.Standard;

        _topInput.value = "";
        _confirmInput.value = "";

        _topInput.defaultText = LocalizationManager.GetTermTranslation("BaseTranslation/Email");

        EventDelegate.Add(_topInput.onChange, () => ListenInputChange(_topInput, _laterButton, _confirmInput));
        EventDelegate.Add(_confirmInput.onChange, ListenConfirmInputChange);

        // Clearing first keeps a single action on the button. ChangeToPassword later swaps it for
        // ChangePassword.
        _okButton.onClick.Clear();
        _okButton.onClick.Add(new EventDelegate(() =>
        {
            ChangeMail(_topInput, _confirmInput);
        }));

        // The Facebook button is offered only if the SDK is already initialised.
        _facebookLoginButton.SetActive(FB.IsInitialized);

        // The confirmation field stays hidden until the top input first changes. ListenInputChange
        // reveals it.
        _confirmInput.gameObject.SetActive(false);
    }

    /// <summary>
    /// OK appears, and Later hides, only when both fields hold the same non-empty text. Any
    /// exception is swallowed, so the buttons stay as they were.
    /// </summary>
    void ListenConfirmInputChange()
    {
        try
        {
            if (_topInput.value == _confirmInput.value && _topInput.value != "")
            {
                inputFeedback.gameObject.SetActive(true);
                _okButton.gameObject.SetActive(true);
                AMTools.ApplySprite(inputFeedback, "Picto_Smiley3");
                _laterButton.SetActive(false);
            }
            else
            {
                inputFeedback.gameObject.SetActive(false);
                _okButton.gameObject.SetActive(false);
                _laterButton.SetActive(true);
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Runs on every change of the top input. In the email step it also reveals the confirmation
    /// field and hides the Facebook button. It then applies the same match rule as
    /// ListenConfirmInputChange.
    /// </summary>
    void ListenInputChange(UIInput mainInput, GameObject laterButton, UIInput confirmInput)
    {
        try
        {
            if (_isMail)
            {
                _confirmDescription.text = LocalizationManager.GetTermTranslation("Popup/Tuto/Subscription/ConfirmMail");
                confirmInput.gameObject.SetActive(true);
                _facebookLoginButton.SetActive(false);
            }

            if (mainInput.value == confirmInput.value && !AMTools.IsNullEmpty(mainInput.value))
            {
                _laterButton.SetActive(false);
                _okButton.gameObject.SetActive(true);
                inputFeedback.gameObject.SetActive(true);
                AMTools.ApplySprite(inputFeedback, "Picto_Smiley3");
            }
            else
            {
                inputFeedback.gameObject.SetActive(false);
                _laterButton.SetActive(true);
                _okButton.gameObject.SetActive(false);
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Calling ListenInputChange straight after Open shows the confirmation field and hides
    /// Facebook without waiting for the player to type.
    /// </summary>
    public static void OpenWithEmail()
    {
        SubscriptionPopup popup = (SubscriptionPopup)HomePopupManager.SubscriptionPopup();

        popup.Open();

        popup.ListenInputChange(popup._topInput, popup._laterButton, popup._confirmInput);
    }

    public static void OpenWithFacebook()
    {
        SubscriptionPopup popup = (SubscriptionPopup)HomePopupManager.SubscriptionPopup();

        popup.Open();

        popup.FacebookLogin();
    }

    /// <summary>
    /// If the SDK is not initialised, DoLogin is passed as the FB.Init callback so login starts
    /// once initialisation completes.
    /// </summary>
    public void FacebookLogin()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(DoLogin);
        }
        else
        {
            this.DoLogin();
        }
    }

    /// <summary>
    /// Checks FB.IsInitialized again because the init callback can run even when initialisation did
    /// not succeed.
    /// </summary>
    void DoLogin()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            // Only the "email" read permission is requested. The result is handled in
            // AuthCallBack.
            FB.LogInWithReadPermissions(new List<string> { "email" }, AuthCallBack);
        }
    }

    /// <summary>
    /// Login success is judged by FB.IsLoggedIn rather than by the result object. The token is
    /// captured before the Graph call so its UserId can be passed as the Facebook id.
    /// </summary>
    void AuthCallBack(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;

            FB.API("/me?fields=email", HttpMethod.GET, (IGraphResult apiResult) =>
            {
                // Copies the "email" value into both fields so that ChangeMail's equality check
                // passes.
                foreach (var kvp in apiResult.ResultDictionary)
                {
                    if (kvp.Key == "email")
                    {
                        _topInput.value = kvp.Value.ToString();
                        _confirmInput.value = kvp.Value.ToString();
                        this.ChangeMail(_topInput, _confirmInput, aToken.UserId);
                    }
                }
            });
        }
    }

    private bool _isOpen;

    /// <summary>
    /// Unsubscribing both events stops a later attempt from firing these handlers twice. The
    /// server's message is shown when there is one; otherwise a generic error is shown. OK is shown
    /// again so the player can retry.
    /// </summary>
    void AM_API_Account_OnEmailChangedFailed(New_Email newEmail)
    {
        AM.API.Account.OnEmailChanged -= AM_API_Account_OnEmailChanged;
        AM.API.Account.OnEmailChangedFailed -= AM_API_Account_OnEmailChangedFailed;

        _labelResponse.color = AMColors.NegativeNumberColor;

        if (newEmail != null)
        {
            _labelResponse.text = newEmail.fullErrorMessage;
        }
        else
        {
            _labelResponse.text = LocalizationManager.GetTermTranslation("Start/MissingPasswordPanel/Error");
        }

        inputFeedback.gameObject.SetActive(true);
        AMTools.ApplySprite(inputFeedback, "Picto_Smiley1");
        inputFeedback.gameObject.SetActive(false);

        _labelResponse.gameObject.SetActive(true);
        _okButton.gameObject.SetActive(true);

        InfiniteLoader.StaticEndLoading();
    }

    /// <summary>
    /// On success this records "MailChanged", updates resources and shows the money reward. It then
    /// moves to the password step if "PasswordChanged" is not 1, because GetInt returns 0 when the
    /// key is missing; otherwise it closes the popup.
    /// </summary>
    void AM_API_Account_OnEmailChanged(New_Email newEmail)
    {
        InfiniteLoader.StaticEndLoading();
        _labelResponse.color = AMColors.PositiveNumberColor;
        _labelResponse.text = LocalizationManager.GetTermTranslation("Popup/Tuto/Subscription/ResponseOK");

        inputFeedback.gameObject.SetActive(true);
        AMTools.ApplySprite(inputFeedback, "Picto_Smiley3");

        AM.API.Account.OnEmailChanged -= AM_API_Account_OnEmailChanged;
        AM.API.Account.OnEmailChangedFailed -= AM_API_Account_OnEmailChangedFailed;

        PlayerPrefs.SetInt("MailChanged", 1);

        if (TutoManager.IsFromTutoEnd)
        {
            AMTools.AnalyticsTrackEvent("step23_email_ended", parameters: new Dictionary<string, object>
            {
                { "usedFacebook", didSelectFacebook },
                { "didDismissed", false },
            });
        }

        ResourcesUpdater.UpdateResources();

        if (PlayerPrefs.GetInt("PasswordChanged") == 0)
        {
            ChangeToPassword();
        }
        else
        {
            Close();
        }

        RewardPopupManager.ShowReward(RewardPopupManager.RewardType.TutoMoney, null, null, null, "",
            LocalizationManager.GetTermTranslation("Popup/Tuto/Subscription/MoneyCongrats").Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(AirlineInfo.RegisterMailGift)), "",
            true);
    }

    /// <summary>
    /// Reuses the same inputs as password fields. The OK button's action is replaced so it now
    /// calls ChangePassword.
    /// </summary>
    void ChangeToPassword()
    {
        _isMail = false;

        // The default password shown is read from the "Parametres" table, using the key
        // "passwordSpeed" when API_AM_Info.IsSpeed is true and "password" otherwise. The first
        // row's "value" replaces "#PW".
        _descriptionLabel.text = LocalizationManager.GetTermTranslation("Popup/Tuto/Subscription/DefaultPassword")
            .Replace("#PW", DatabaseHandler.Database.SelectAllFromTable("Parametres", $"key = '{(API_AM_Info.IsSpeed ? "passwordSpeed" : "password")}'")[0].FindData("value").ToString());

        _confirmDescription.text = LocalizationManager.GetTermTranslation("Popup/Tuto/Subscription/ConfirmPassword");
        _topDescription.text = LocalizationManager.GetTermTranslation("Popup/Tuto/Subscription/PasswordTitle");

        _defaultTopInput.text = "-";

        _topInput.defaultText = "";
        _topInput.value = "";
        _topInput.inputType = UIInput.InputType.Password;

        _confirmInput.value = "";
        _confirmInput.inputType = UIInput.InputType.Password;

        _labelResponse.text = "";
        _okButton.onClick.Clear();

        _okButton.onClick.Add(new EventDelegate(() =>
        {
            ChangePassword(_topInput, _confirmInput);
        }));

        _laterButton.gameObject.SetActive(true);

        inputFeedback.gameObject.SetActive(false);
    }

    /// <summary>
    /// If the two values differ, nothing is sent and only the response label is shown. If they
    /// match, OK is hidden and the loader runs until one of the result handlers ends it.
    /// </summary>
    public void ChangePassword(UIInput input, UIInput confirmation)
    {
        if (input.value == confirmation.value)
        {
            AM.API.Account.OnPasswordChanged += AM_API_Account_OnPasswordChanged;
            AM.API.Account.OnPasswordChangedFailed += AM_API_Account_OnPasswordChangedFailed;

            _okButton.gameObject.SetActive(false);

            InfiniteLoader.StaticBeginLoading("");
            _labelResponse.gameObject.SetActive(false);
            AM.API.Account.ChangePassword(input.value);
        }
        else
        {
            _labelResponse.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unsubscribes both events, then shows the response label and OK again so the player can
    /// retry.
    /// </summary>
    void AM_API_Account_OnPasswordChangedFailed()
    {
        AM.API.Account.OnPasswordChanged -= AM_API_Account_OnPasswordChanged;
        AM.API.Account.OnPasswordChangedFailed -= AM_API_Account_OnPasswordChangedFailed;

        _labelResponse.gameObject.SetActive(true);
        _okButton.gameObject.SetActive(true);

        InfiniteLoader.StaticEndLoading();
    }

    /// <summary>
    /// Records "PasswordChanged", so a later email success closes the popup instead of opening the
    /// password step. It then opens the information popup and closes this one.
    /// </summary>
    void AM_API_Account_OnPasswordChanged(New_Password newPassword)
    {
        InfiniteLoader.StaticEndLoading();
        _labelResponse.gameObject.SetActive(true);

        AM.API.Account.OnPasswordChanged -= AM_API_Account_OnPasswordChanged;
        AM.API.Account.OnPasswordChangedFailed -= AM_API_Account_OnPasswordChangedFailed;

        PlayerPrefs.SetInt("PasswordChanged", 1);

        MicroPopup popup = HomePopupManager.InformationPopup();

        popup.ContentUILabel.text = LocalizationManager.GetTermTranslation("Popup/Tuto/Subscription/ChangedPassword");

        popup.Open("Popup/Tuto/Subscription/Title");
        Close();
    }

    /// <summary>
    /// Does nothing if the fields differ. An empty facebookId means the email was typed; a
    /// non-empty one marks the Facebook route for analytics.
    /// </summary>
    public void ChangeMail(UIInput input, UIInput confirmation, string facebookId = "")
    {
        if (input.value == confirmation.value)
        {
            AM.API.Account.OnEmailChanged += AM_API_Account_OnEmailChanged;
            AM.API.Account.OnEmailChangedFailed += AM_API_Account_OnEmailChangedFailed;

            _okButton.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(facebookId))
            {
                didSelectFacebook = true;
            }

            AM.API.Account.ChangeMail(input.value, facebookId);
        }
    }

    #region constants

    private const string DescriptionKey = "Popup/Tuto/Subscription/Description";

    #endregion
}
