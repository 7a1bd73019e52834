/*
 * Sends a password-reset request from a popup. The send button checks the trimmed email, shows a
 * loader, subscribes three API response handlers and asks the user API to regenerate the password.
 * Whichever handler fires ends the loader, unsubscribes all three, then reports through
 * SetFeedback, which colours the label as an error or a success. A failure carrying extra info can
 * also open an in-app browser page.
 */
using static AM; // AM is the API root class
using APIJSON.GLOBAL;
using I2.Loc;
using UnityEngine;

public class ForgotPasswordPopup : MicroPopup
{
    private static API_AM_USER API_AM_USER { get { return AM.API.User; } } // the newer static form, joined to AM.API.User
    private const string LowNetworkTranslationKey = "Start/LowNetwork";
    private const string GenericErrorTranslationKey = "Start/MissingPasswordPanel/Error";

    [Header("Forgot Password Popup")] 
    [SerializeField] private UIButton sendRequestButton;
    [SerializeField] private UIInput mailInput;
    [SerializeField] private UILabel feedbackLabel;
    
    private void Start()
    {
        EventDelegate.Add(sendRequestButton.onClick, SendRequest);
    }

    private void SendRequest()
    {
        // An empty or whitespace-only email shows the missing-email term and sends no request.
        if(AMTools.IsNullEmpty(mailInput.value.Trim()))
        {
            SetFeedback("LaunchScreen/LoginPopup/MissingEmail", true, true);
            return;
        }
        
        StartLoader.StaticBeginLoading("");

        API_AM_USER.OnPasswordRegen += OnPasswordRegenSuccess;
        API_AM_USER.OnPasswordRegenFailed += OnPasswordRegenFailed;
        API_AM_USER.OnPasswordRegenFailedWithInfos += OnPasswordRegenFailedWithInfo;

        API_AM_USER.RegenPassword(mailInput.value.Trim());
    }

    private void OnPasswordRegenSuccess(BaseMessage message)
    {
        UnregisterRequestDelegatesAndEndLoading();
        
        // Even the success event can carry status 0, and then fullErrorMessage is shown as an
        // error.
        if (message.status == 0)
        {
            SetFeedback(message.fullErrorMessage, true);
            return;
        }

        SetFeedback(message.message, false);
    }

    private void OnPasswordRegenFailed(API_Response response)
    {
        UnregisterRequestDelegatesAndEndLoading();

        // Code 408 shows the low-network text. Other codes append the code after a newline, so 500
        // gives the generic error, then "500" on the next line.
        var message = response.responseCode == 408 
            ? LocalizationManager.GetTermTranslation(LowNetworkTranslationKey)
            : LocalizationManager.GetTermTranslation(GenericErrorTranslationKey)
              + "\n" + response.responseCode;

        SetFeedback(message, true);
    }

    private void OnPasswordRegenFailedWithInfo(BaseMessage message)
    {
        UnregisterRequestDelegatesAndEndLoading();
        SetFeedback(message.message, true);
        if (AMTools.IsNotNullEmpty(message.fullErrorMessage))
        {
            InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions
            {
                displayURLAsPageTitle = false,
                backButtonText = "Back",
                pageTitle = "Maintenance",
                barBackgroundColor = "#ff9e4e",
                textColor = "#000000"
            };
            InAppBrowser.OpenURL("https://"+message.fullErrorMessage, options);
        }
    }

    /// <summary>
    /// Unsubscribing all three handlers after any response means only one response is handled per
    /// request.
    /// </summary>
    private void UnregisterRequestDelegatesAndEndLoading()
    {
        StartLoader.StaticEndLoading(0);

        API_AM_USER.OnPasswordRegen -= OnPasswordRegenSuccess;
        API_AM_USER.OnPasswordRegenFailed -= OnPasswordRegenFailed;
        API_AM_USER.OnPasswordRegenFailedWithInfos -= OnPasswordRegenFailedWithInfo;
    }

    public void SetFeedback(string feedback, bool isError, bool isTranslationKey = false)
    {
        // An empty feedback hides the label instead of showing blank text.
        if (AMTools.IsNullEmpty(feedback))
        {
            feedbackLabel.gameObject.SetActive(false);
            return;
        }

        if (isTranslationKey)
        {
            feedback = LocalizationManager.GetTermTranslation(feedback);
        }
        
        feedbackLabel.text = feedback;
        feedbackLabel.color = isError
            ? AMColors.NegativeNumberColor
            : AMColors.PositiveNumberColor;
        feedbackLabel.gameObject.SetActive(true);
    }
}
