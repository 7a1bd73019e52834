/*
 * Login form popup: the button validates the trimmed email and password fields, shows a localized
 * error for whatever is missing, and otherwise shows a full-screen loader and hands the
 * credentials to Connection.Connect. SetError is public so callers can show or clear errors.
 */
using DG.Tweening;
using UnityEngine;
using System;
using I2.Loc;

public class LoginPopup : MicroPopup
{

    [Header("Login Popup")]
    [SerializeField] UIButton loginButton;
    [SerializeField] UIInput mailInput;
    [SerializeField] UIInput passwordInput;
    [SerializeField] UILabel errorLabel;
    [SerializeField] UIButton forgotPasswordButton;
    [SerializeField] ForgotPasswordPopup forgotPasswordPopup;

    void Start()
    {
        EventDelegate.Add(loginButton.onClick, Login);
        EventDelegate.Add(forgotPasswordButton.onClick, OpenForgotPasswordPopup);
    }

    void Login()
    {
        var isLoginNullEmpty = AMTools.IsNullEmpty(mailInput.value.Trim());
        var isPasswordNullEmpty = AMTools.IsNullEmpty(passwordInput.value.Trim());

        // Both-empty is checked first so one combined message appears instead of only the email
        // one.
        if (isLoginNullEmpty && isPasswordNullEmpty)
        {
            SetError("LaunchScreen/LoginPopup/MissingEmailAndPassword", true);
            return;
        }

        if (isLoginNullEmpty)
        {
            SetError("LaunchScreen/LoginPopup/MissingEmail", true);
            return;
        }

        if (isPasswordNullEmpty)
        {
            SetError("LaunchScreen/LoginPopup/MissingPassword", true);
            return;
        }

        // Only trimmed, not lowercased; the password goes on as typed, untrimmed, although its
        // emptiness check used the trimmed value.
        string lowerEmail = mailInput.value.Trim();

        StartLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Start/LoaderPrefabFullScreen/Bot/Error1"));
        // Hides any earlier error before the connection attempt.
        SetError(null);
        Connection.Connect(lowerEmail, passwordInput.value);
    }

    public void UpdateLoginAndPassword(string login, string password)
    {
        mailInput.value = login;
        passwordInput.value = password;
    }

    public void SetError(string error, bool isTranslationKey = false)
    {
        // Null or empty hides the label, which is how callers clear an error.
        if (AMTools.IsNullEmpty(error))
        {
            errorLabel.gameObject.SetActive(false);
            return;
        }

        if (isTranslationKey)
        {
            error = LocalizationManager.GetTermTranslation(error);
        }

        errorLabel.text = error;
        errorLabel.gameObject.SetActive(true);
    }

    void OpenForgotPasswordPopup()
    {
        forgotPasswordPopup.Open("");
    }
}
