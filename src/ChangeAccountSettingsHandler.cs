/*
 * Drives an account popup where the player sets a new email (typed, or taken from a Facebook
 * login) or a new password, each paired with a confirmation field. Start wires NGUI onChange
 * delegates so typing moves the inputs into a typing layout, shows the confirmation field and
 * toggles the submit button depending on whether the values match. ChangeMail and ChangePassword
 * subscribe to the account API's success and failure events just before sending the request, and
 * each result handler removes both subscriptions. Success and dismiss paths fade the bars and
 * remove the popup through DestroyThis, with PlayerPrefs flags recording which change was made.
 */
using DG.Tweening;
using Facebook.Unity;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeAccountSettingsHandler : MonoBehaviour
{
    // The account settings are reached from the tutorial's end (the company name step sets it).
    public static bool fromTutorial;
    public GameObject submitButton;
    public GameObject laterButton;
    public GameObject loaderObject;
    public UILabel labelError;
    public GameObject NextPopup;
    /// <summary>
    /// Local position used while typing; on HD screens it is doubled, e.g. (0, 50, 0) becomes (0,
    /// 100, 0).
    /// </summary>
    public Vector3 positionInputTyping;
    public Vector3 positionLaterTyping;
    public GameObject _labelSucces;
    public GameObject WebFeature;

    /// <summary>
    /// Lets the confirmation field's fade-in play only on the first input change; DestroyThis sets
    /// it back to true.
    /// </summary>
    bool canTween = true;

    [Header("Mail")]
	public UIInput mailInput;
    public UIInput confirmMailInput;
    public GameObject FacebookLoginButton;

    [Header("Password")]
	public UIInput passwordInput;
    public UIInput confirmPasswordInput;
    public UILabel labelPassword;
    
    void Start()
    {
        // The object is hidden on iPhone builds only; other platforms keep its scene state.
        if (WebFeature != null)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                WebFeature.SetActive(false);
            }
        }
        
        if (labelPassword != null)
        {
            // Shows the value column of the first params row whose key is 'password'; indexing [0]
            // requires at least one such row.
            labelPassword.text = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'password'", -1)[0].FindData("value").ToString();
        }

		if (mailInput && confirmMailInput)
        {
            // Both fields start with different localized placeholder texts, so they don't match
            // and submit stays hidden until the player edits them.
            mailInput.value = ScriptLocalization.Get("Popup/PopupNewMail/Form/Label");
            confirmMailInput.value = ScriptLocalization.Get("Popup/PopupNewMail/Confirmation/Label");
            
			EventDelegate.Add(mailInput.onChange, delegate{
				ListenInputChange(mailInput.gameObject, laterButton, confirmMailInput.gameObject);
			});
            EventDelegate.Add(confirmMailInput.onChange, delegate{
				ListenConfirmInputChange();
			});

            // When the SDK is already initialized, the later button moves to its typing position
            // and the Facebook button is shown; otherwise that button stays hidden.
            if (FB.IsInitialized)
            {
                laterButton.transform.localPosition = AMTools.isHD ? positionLaterTyping * 2f : positionLaterTyping;
                FacebookLoginButton.SetActive(true);
            }
            else
            {
                FacebookLoginButton.SetActive(false);
            }


        }

		if (passwordInput && confirmPasswordInput)
        {
			// Unlike the mail layout, the password input starts in its typing position with its
			// confirmation field already visible.
			passwordInput.transform.localPosition = AMTools.isHD ? positionInputTyping * 2f : positionInputTyping;
            confirmPasswordInput.gameObject.SetActive(true);
            EventDelegate.Add(passwordInput.onChange, delegate{
				ListenInputChange(passwordInput.gameObject, laterButton, confirmPasswordInput.gameObject);
			});
            EventDelegate.Add(confirmPasswordInput.onChange, delegate{
				ListenConfirmPasswordInputChange();
			});
        }
    }

    public  void FacebookLogin()
    {
        // When the SDK is not initialized, DoLogin runs as the Init callback; it checks
        // IsInitialized again and does nothing if it is still false.
        if (!FB.IsInitialized)
        {
            FB.Init(DoLogin);                
        }
        else
        {
            DoLogin();
        }
    }

    private void DoLogin()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            List<string> perms = new List<string>(){"email"};
            // Requests only the email read permission; AuthCallBack ignores its result argument
            // and checks FB.IsLoggedIn instead.
            FB.LogInWithReadPermissions(perms, AuthCallBack);
        }
    }

    private void AuthCallBack(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            // The token is read before the Graph call so that the user id passed to ChangeMail
            // belongs to this login.
            AccessToken aToken = AccessToken.CurrentAccessToken;
            // Fills both mail fields with the returned email so they match, then submits at once
            // with the Facebook user id; if the response has no email key, no request is sent.
            FB.API("/me?fields=email", HttpMethod.GET, (IGraphResult apiResult) => {
                foreach (KeyValuePair<string, object> k in apiResult.ResultDictionary)
                {
                    if (k.Key == "email")
                    {
                        mailInput.value = k.Value.ToString();
                        confirmMailInput.value = k.Value.ToString();

                        ChangeMail(mailInput, confirmMailInput, aToken.UserId);
                    }
                }
            });
        }
    }

    public void ListenInputChange(GameObject mainInput, GameObject laterButton, GameObject confirmInput)
    {
        try
        {
            // Any edit switches the main input and the later button to the typing layout (doubled
            // on HD).
            mainInput.transform.localPosition = AMTools.isHD ? positionInputTyping * 2f : positionInputTyping;
            laterButton.transform.localPosition = AMTools.isHD ? positionLaterTyping * 2f : positionLaterTyping;
            confirmInput.SetActive(true);
            if (FacebookLoginButton != null)
            {
                FacebookLoginButton.SetActive(false);
            }

            
            if (canTween == true)
            {
                confirmInput.GetComponent<TweenAlpha>().ResetToBeginning();
                confirmInput.GetComponent<TweenAlpha>().PlayForward();    
                canTween = false;                            
            }            
            
            // In the mail layout, submit is shown only while both mail values are equal.
            if (mailInput != null)
            {
                if (mailInput.value == confirmMailInput.value)
                {
                    submitButton.SetActive(true);
                }
                else
                {
                    submitButton.SetActive(false);
                }                            
            }

            // In the password layout, any change to the main field shows submit; the confirmation
            // match only recolors that field.
            if (mainInput == passwordInput.gameObject)
            {                
                submitButton.SetActive(true);                
            }           
        }
        catch (Exception e)
        {
            // Any exception, such as a missing component or field, is logged and the rest of the
            // update is skipped.
            Debug.Log("Listen Main Input change on password or mail change:" + e);
        }
    }

    public void ListenConfirmInputChange()
    {
        try
        {
            if (mailInput.value == confirmMailInput.value)
            {
                submitButton.SetActive(true);
                // The confirmation sprite turns the positive colour on a match and the negative
                // colour otherwise.
                confirmMailInput.GetComponent<UISprite>().color = API_AM_Info._positiveFigureColor;
            }                              
            else
            {
                confirmMailInput.GetComponent<UISprite>().color = API_AM_Info._negativeFigureColor;
                submitButton.SetActive(false);
            }
        }
        catch (Exception e)
        {
            Debug.Log("Listen Confirm Input change on password or mail change:" + e);
        }
    }
    

    public void ListenConfirmPasswordInputChange()
    {
        try
        {
            if (passwordInput.value == confirmPasswordInput.value)
            {
                confirmPasswordInput.GetComponent<UISprite>().color = API_AM_Info._positiveFigureColor;
            }            
            else
            {
                confirmPasswordInput.GetComponent<UISprite>().color = API_AM_Info._negativeFigureColor;
            }            
        }
        catch (Exception e)
        {
            Debug.Log("Listen Confirm Input change on password or mail change:" + e);
        }
    }
    
    public void ListenSubmitInputChange()
    {
    }
	
    /// <summary>
    /// facebookId stays empty for typed addresses; AuthCallBack passes the logged-in user id.
    /// </summary>
    public void ChangeMail(UIInput input, UIInput confirmation, string facebookId = "")
    {
        // A mismatch only shows the error label and sends nothing.
        if (input.value == confirmation.value)
        {
            // Subscriptions are added for each attempt and removed by whichever result handler
            // fires, so the next submit after a failure subscribes again.
            AM.API.Account.OnEmailChanged += AM_API_Account_OnEmailChanged;
            AM.API.Account.OnEmailChangedFailed += AM_API_Account_OnEmailChangedFailed;
            
            // While the request is in flight, submit and later are hidden and the loader is shown;
            // the failure handler restores them.
            labelError.gameObject.SetActive (false);
            submitButton.SetActive(false);
            laterButton.SetActive(false);
            loaderObject.SetActive(true);
            AM.API.Account.ChangeMail(input.value, facebookId);
        }
        else
        {
            labelError.gameObject.SetActive (true);
        }
    }    
  

    void AM_API_Account_OnEmailChangedFailed (APIJSON.ACCOUNT.NEW_EMAIL.New_Email newEmail)
    {
        AM.API.Account.OnEmailChanged -= AM_API_Account_OnEmailChanged;
        AM.API.Account.OnEmailChangedFailed -= AM_API_Account_OnEmailChangedFailed;
        // A null payload falls back to a localized generic error text.
        if (newEmail != null)
        {
            labelError.GetComponent<UILabel>().text = newEmail.fullErrorMessage;
        }
        else
        {
            labelError.GetComponent<UILabel>().text = ScriptLocalization.Get("Start/MissingPasswordPanel/Error");
        }

                
        
        labelError.gameObject.SetActive (true);
        submitButton.SetActive(true);
        laterButton.SetActive(true);
        loaderObject.SetActive(false);
    }

    void AM_API_Account_OnEmailChanged (APIJSON.ACCOUNT.NEW_EMAIL.New_Email newEmail)
    {
        loaderObject.SetActive(false);
        _labelSucces.SetActive(true);
        AM.API.Account.OnEmailChanged -= AM_API_Account_OnEmailChanged;
        AM.API.Account.OnEmailChangedFailed -= AM_API_Account_OnEmailChangedFailed;
        // Records the mail change; DismissMail writes 0 for the same key.
        PlayerPrefs.SetInt("MailChanged", 1);
        DismissAfterValidation();
        // The follow-up popup opens only if no password change is recorded; GetInt returns 0 for a
        // key that was never set.
        if (NextPopup != null && PlayerPrefs.GetInt("PasswordChanged") == 0)
        {
            StartCoroutine(NextPopupAppear());
        }
        // Tells the scene's AccountGestionUpdater, if there is one, that the player now has an
        // account mail.
        if (FindObjectOfType<AccountGestionUpdater>() != null)
        {
            FindObjectOfType<AccountGestionUpdater>().PlayerNoLongerGuest();
        }
    }

    public void ChangePassword(UIInput input, UIInput confirmation)
    {
        if (input.value == confirmation.value)
        {
            AM.API.Account.OnPasswordChanged += AM_API_Account_OnPasswordChanged;
            AM.API.Account.OnPasswordChangedFailed += AM_API_Account_OnPasswordChangedFailed;

            submitButton.SetActive(false);
            laterButton.SetActive(false);
            loaderObject.SetActive(true);
            labelError.gameObject.SetActive (false);
            AM.API.Account.ChangePassword(input.value);
        }
        else
        {
            labelError.gameObject.SetActive (true);
        }
    }

    /// <summary>
    /// This failure event carries no payload, so the error label keeps whatever text it already
    /// has.
    /// </summary>
    void AM_API_Account_OnPasswordChangedFailed ()
    {
        AM.API.Account.OnPasswordChanged -= AM_API_Account_OnPasswordChanged;
        AM.API.Account.OnPasswordChangedFailed -= AM_API_Account_OnPasswordChangedFailed;
        labelError.gameObject.SetActive (true);
        submitButton.SetActive(true);
        laterButton.SetActive(true);
        loaderObject.SetActive(false);
    }

    void AM_API_Account_OnPasswordChanged (APIJSON.ACCOUNT.NEW_PASSWORD.New_Password newPassword)
    {
        loaderObject.SetActive(false);
        _labelSucces.SetActive(true);
        AM.API.Account.OnPasswordChanged -= AM_API_Account_OnPasswordChanged;
        AM.API.Account.OnPasswordChangedFailed -= AM_API_Account_OnPasswordChangedFailed;
        // Records the password change, which stops the follow-up popup from opening after a later
        // mail change.
        PlayerPrefs.SetInt("PasswordChanged", 1);
        DismissAfterValidation();
    }


    void DismissAfterValidation()
    {
        // The success label stays visible for 1.2 s before the popup scales out.
        FindObjectOfType<FadeBars>().PlayTweenReverse(false);
        StartCoroutine(DestroyThis(1.2f));
    }

    
    IEnumerator NextPopupAppear()
    {
        // This coroutine runs on this object, which is destroyed at 1.2 + 0.6 = 1.8 s after
        // success, so the 1.5 s wait finishes before then; NextPopup is then added under the Menu
        // layer's camera and scaled in.
        yield return new WaitForSeconds(1.5f);
        var go = NGUITools.AddChild((NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu"))).gameObject, NextPopup);
        go.GetComponent<TweenScale>().PlayForward();        
    }

    public void DismissMail()
    {
        PlayerPrefs.SetInt("MailChanged", 0);

        StartCoroutine(DestroyThis(0f));
        
        // The bars fade and readyToOpenPopup is set only when no AccountGestionUpdater is in the
        // scene.
        if (FindObjectOfType<AccountGestionUpdater>() == null)
        {
            FindObjectOfType<FadeBars>().PlayTweenReverse(false);
            API_AM_Info.readyToOpenPopup = true;
        }         
    }

    public void DismissPassword()
    {
        PlayerPrefs.SetInt("PasswordChanged", 0);
        FindObjectOfType<FadeBars>().PlayTweenReverse(false);
        StartCoroutine(DestroyThis(0f));
        API_AM_Info.readyToOpenPopup = true;        
    }

    /// <summary>
    /// The scale-out starts after the given delay and the object is destroyed 0.6 s later, e.g. 1.2
    /// s + 0.6 s = 1.8 s after validation.
    /// </summary>
    IEnumerator DestroyThis(float time)
    {
        yield return new WaitForSeconds(time);
        GetComponent<TweenScale>().PlayReverse();
        canTween = true;

        yield return new WaitForSeconds(0.6f);
        Destroy(gameObject);
    }
}
