/*
 * Drives the account-management popup. SetParameters reads the stored login and several
 * PlayerPrefs flags to decide whether the player counts as a guest. It then shows either the
 * AccountPage or the GuestPage subtree and wires that page's buttons by child path. Coupon
 * redemption, language choice and the confirmation panel are shared by both pages. Each language
 * list entry passes a display label and an enum to UpdateListLanguage, and the confirm button
 * reads the enum back from the SELECTION object to call ChangeLanguage. LocalizeEvent is
 * subscribed in SetParameters and unsubscribed in Close, so the two calls must stay paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class AccountGestionUpdater : AMPopup 
{

    #region Private Members

    /// <summary>
    /// Starts true but is always overwritten in SetParameters. It selects which page subtree is
    /// shown and wired.
    /// </summary>
    bool isGuest = true;
    LoadingIndicator loader;

    /// <summary>
    /// Confirmation panel shown after a language change. It is scaled in and out by its TweenScale.
    /// </summary>
    [SerializeField]GameObject validationPanel;

    /// <summary>
    /// Points at the coupon input label of whichever page is active, so ValidCoupon reads the right
    /// field.
    /// </summary>
    UILabel couponText;
    [SerializeField] UILabel mailAdress;

    /// <summary>
    /// Cached so UpdateMail can hand the guest mail-change flow to the startup notification object.
    /// </summary>
    StartupNotif notif;

    /// <summary>
    /// Result panel for coupon validation. labelInfoPromo and validateButtonPromo are looked up
    /// inside it each time ValidCoupon runs.
    /// </summary>
    [SerializeField] GameObject promoPanel;
    UILabel labelInfoPromo;
    GameObject validateButtonPromo;

    /// <summary>
    /// Set to false while the close tween of the validation panel plays, so repeated taps start
    /// only one coroutine.
    /// </summary>
    bool canClosePopup = true;

    #endregion

    #region Public Methods

    /// <summary>
    /// Builds the popup state before display. Every button binding here is added by path, so
    /// renaming a child in the prefab breaks the lookup with a null reference.
    /// </summary>
    public override void SetParameters()
	{
		base.SetParameters ();

		// Keeps the title and language labels in step when the language changes elsewhere. Close
		// removes this handler.
		LocalizationManager.OnLocalizeEvent += this.LocalizeEvent;

        _loadingContainer = this.gameObject;

        if (API_AM_Info.fakeMaintenance)
        {
            transform.Find("AccountPage/YourAccount/SiteWebButton").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("AccountPage/YourAccount/SiteWebButton").gameObject.SetActive(true);
        }

		// The title shows the localized text followed by the player id, e.g. "Account (#1234)".
		// LocalizeEvent rebuilds it the same way.
		transform.Find("TitleIco/Title").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupGestionduCompte/TitleIco/Title") + " (#" + API_AM_Info._id_player + ")";

		notif = MainRouter.StartupNotif;

		EventDelegate.Add (transform.Find("ValidationPanel/ValidationButton").GetComponent<UIEventTrigger>().onClick, CloseValidationPopup);
        
        // Reads the first row of the params table whose key is 'login'. With no such row, indexing
        // [0] throws before any page is set up.
        mailAdress.text = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'login'", -1)[0].FindData("value").ToString();

        // For a login without the guest marker substring, clears the Guest push tag and the GUEST
        // pref, so the check below then depends on the login alone.
        if (!mailAdress.text.Contains("zendaraguest"))
        {
            OneSignal.DeleteTag("Guest");
            PlayerPrefs.DeleteKey("GUEST");
        }

        // Inside this branch the later checks override the earlier ones. For example,
        // MailChanged=1 with no PasswordChanged key gives false and then true, so the player stays
        // a guest. Only PasswordChanged=1 ends as non-guest, unless PasswordChanged holds some
        // other value and MailChanged is 1.
        if (PlayerPrefs.HasKey("GUEST") || mailAdress.text.Contains("zendaraguest"))
        {
            if(!PlayerPrefs.HasKey("MailChanged"))
            {
                isGuest = true;
            }
            if (PlayerPrefs.HasKey("MailChanged") && PlayerPrefs.GetInt("MailChanged") == 0)
            {
                isGuest = true;
            }
            if(PlayerPrefs.HasKey("MailChanged") && PlayerPrefs.GetInt("MailChanged") == 1)
            {
                isGuest = false;
            }
            if(!PlayerPrefs.HasKey("PasswordChanged"))
            {
                isGuest = true;
            }
            if (PlayerPrefs.HasKey("PasswordChanged") && PlayerPrefs.GetInt("PasswordChanged") == 0)
            {
                isGuest = true;
            }
            if (PlayerPrefs.HasKey("PasswordChanged") && PlayerPrefs.GetInt("PasswordChanged") == 1)
            {
                isGuest = false;
            }
        }
        else
        {
            isGuest = false;
        }

        // Only the shown page gets its buttons wired. The hidden page's handlers stay unbound
        // until PlayerNoLongerGuest wires AccountPage.
        if(!isGuest)
        {
            couponText = transform.Find("AccountPage/Coupon/CouponCode/Label").GetComponent<UILabel>();

            EventDelegate.Add(transform.Find("AccountPage/YourAccount/SiteWebButton").GetComponent<UIEventTrigger>().onClick, GoToWebsite);

            EventDelegate.Add(transform.Find("AccountPage/Coupon/ValiderButton").GetComponent<UIEventTrigger>().onClick, ValidCoupon);
 
            // Each entry's label text is used as a localization key suffix under "Langue/". The
            // localized name and the entry's enum are stored as the two parameters of a
            // string-named UpdateListLanguage call.
            foreach (Transform child in transform.Find("AccountPage/Langue/LangueSelection/Opened/ScrollView/Grid"))
            {
                string language = ScriptLocalization.Get(("Langue/" + child.GetComponent<UILabel>().text));
                EventDelegate myEvent = new EventDelegate(this, "UpdateListLanguage");
                myEvent.parameters[0].value = language;
                myEvent.parameters[1].value = child.GetComponent<LanguageEnum>().language;
                EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, myEvent);
            }

            // The lambda reads SELECTION's enum when clicked, not now, so it confirms whatever
            // UpdateListLanguage last stored there.
            EventDelegate.Add(transform.Find("AccountPage/Langue/ValiderButton").GetComponent<UIEventTrigger>().onClick, () => ChangeLanguage(transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<LanguageEnum>().language));

            // Any language other than French or English leaves the SELECTION label as authored in
            // the prefab.
            if(LocalizationManager.CurrentLanguage == "French")
            {
                    transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Francais");
            }
            else if (LocalizationManager.CurrentLanguage == "English")
            {
                    transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Anglais");
            }
            transform.Find("AccountPage").gameObject.SetActive(true);
            transform.Find("GuestPage").gameObject.SetActive(false);
        }
        else
        {
            couponText = transform.Find("GuestPage/Coupon/CouponCode/Label").GetComponent<UILabel>();

            EventDelegate.Add(transform.Find("GuestPage/YourAccount/MajButton").GetComponent<UIEventTrigger>().onClick, UpdateMail);

            EventDelegate.Add(transform.Find("GuestPage/Coupon/ValiderButton").GetComponent<UIEventTrigger>().onClick, ValidCoupon);

            foreach (Transform child in transform.Find("GuestPage/Langue/LangueSelection/Opened/ScrollView/Grid"))
            {
                string language = ScriptLocalization.Get(("Langue/"+child.GetComponent<UILabel>().text));
                EventDelegate myEvent = new EventDelegate(this, "UpdateListLanguage");
                myEvent.parameters[0].value = language;
                myEvent.parameters[1].value = child.GetComponent<LanguageEnum>().language;
                EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, myEvent);
            }

            transform.Find("GuestPage/YourAccount/Description").GetComponent<UILabel>().text = "[606470]" + ScriptLocalization.Get("Popup/PopupGestionduCompte/YourAccount/Description1");
            EventDelegate.Add(transform.Find("GuestPage/Langue/ValiderButton").GetComponent<UIEventTrigger>().onClick, () => ChangeLanguage(transform.Find("GuestPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<LanguageEnum>().language));

            if (LocalizationManager.CurrentLanguage == "French")
            {
                transform.Find("GuestPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Francais");
            }
            else if (LocalizationManager.CurrentLanguage == "English")
            {
                transform.Find("GuestPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Anglais");
            }
            transform.Find("AccountPage").gameObject.SetActive(false);
            transform.Find("GuestPage").gameObject.SetActive(true);
        }

		// Closing goes through the popup manager, which is expected to end up calling Close.
		EventDelegate.Add (transform.Find ("Close").GetComponent<UIEventTrigger> ().onClick, delegate {
			AMPopupManager.ClosePopup ();
		});
	}

    public override void Init() {
        base.Init();

        BugHandler.SetCurrentPosition("Gestion du Compte");
    }

    /// <summary>
    /// Only detaches the localization handler. Button delegates stay on the child triggers.
    /// </summary>
    public override void Close()
    {
        LocalizationManager.OnLocalizeEvent -= this.LocalizeEvent;
    }

    #endregion

    void GoToWebsite ()
	{
		Application.OpenURL ("https://www.game-site.example/?s=49&utm_source=AM2_Mobile&utm_medium=cpc&utm_campaign=AppMobile&utm_content=Profile");
	}

    /// <summary>
    /// Shows the result panel with its message and button hidden while the spinner runs. It then
    /// subscribes both outcome handlers before sending the code, so a fast reply is not missed.
    /// </summary>
    void ValidCoupon()
    {
        promoPanel.SetActive(true);
        promoPanel.GetComponent<TweenScale>().PlayForward();
		labelInfoPromo = promoPanel.transform.Find("InfoText").GetComponent<UILabel>();
		labelInfoPromo.gameObject.SetActive(false);
		validateButtonPromo = promoPanel.transform.Find("ValidationButton").gameObject;
		validateButtonPromo.SetActive(false);
		// The spinner is parented under promoPanel. The handlers destroy its parent object, not
		// the spinner itself.
		loader = AMTools.SpawnLoadingPrefab(PrefabLoading, promoPanel, 1, 11000);
		AM.API.Account.OnValidateCodeCoupon += AM_API_Account_OnValidateCodeCoupon;
		AM.API.Account.OnValidateCodeCouponFailed += AM_API_Account_OnValidateCodeCouponFailed;
		AM.API.Account.ValidateCodeCoupon (couponText.text);        
    }

    /// <summary>
    /// Success path: shows the message in the positive color and restores the button. It refreshes
    /// resources so the reward appears, and unsubscribes both handlers so the next ValidCoupon does
    /// not stack them.
    /// </summary>
    void AM_API_Account_OnValidateCodeCoupon (string message)
	{
		labelInfoPromo.gameObject.SetActive(true);
		labelInfoPromo.color = API_AM_Info._positiveFigureColor;
		labelInfoPromo.text = message;
		if (loader != null)
		{
			AMTools.DestroyIndicator(loader.transform.parent.gameObject);       
		}
		validateButtonPromo.SetActive(true);

		AM.API.Finance.RequestResources ();
		AM.API.Account.OnValidateCodeCoupon -= AM_API_Account_OnValidateCodeCoupon;
		AM.API.Account.OnValidateCodeCouponFailed -= AM_API_Account_OnValidateCodeCouponFailed;
	}

	/// <summary>
	/// Failure path mirrors success but uses the negative color and skips the resource refresh. It
	/// also removes both subscriptions.
	/// </summary>
	void AM_API_Account_OnValidateCodeCouponFailed (string message)
	{
		labelInfoPromo.gameObject.SetActive(true);
        labelInfoPromo.color = API_AM_Info._negativeFigureColor;
		labelInfoPromo.text = message;
		if (loader != null)
		{
			AMTools.DestroyIndicator(loader.transform.parent.gameObject);       
		}
		validateButtonPromo.SetActive(true);
		AM.API.Account.OnValidateCodeCoupon -= AM_API_Account_OnValidateCodeCoupon;
		AM.API.Account.OnValidateCodeCouponFailed -= AM_API_Account_OnValidateCodeCouponFailed;
	}

    /// <summary>
    /// Guest page only: the mail and password change is handled by the startup notification object.
    /// </summary>
    void UpdateMail()
    {
        notif.HandleChangeMail();
    }

    /// <summary>
    /// Switches to the account page and rebinds its controls from the current login row. Each call
    /// adds the same delegates again.
    /// </summary>
    public void PlayerNoLongerGuest()
    {
        Debug.Log("PlayerNoLongerGuest");
        isGuest = false;
        transform.Find("AccountPage").gameObject.SetActive(true);
        transform.Find("GuestPage").gameObject.SetActive(false);
        mailAdress.text = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'login'", -1)[0].FindData("value").ToString();

        couponText = transform.Find("AccountPage/Coupon/CouponCode/Label").GetComponent<UILabel>();

        EventDelegate.Add(transform.Find("AccountPage/YourAccount/SiteWebButton").GetComponent<UIEventTrigger>().onClick, GoToWebsite);

        EventDelegate.Add(transform.Find("AccountPage/Coupon/ValiderButton").GetComponent<UIEventTrigger>().onClick, ValidCoupon);

        // Unlike SetParameters, the raw label text is stored here without the "Langue/"
        // localization lookup.
        foreach (Transform child in transform.Find("AccountPage/Langue/LangueSelection/Opened/ScrollView/Grid"))
        {
            string language = child.GetComponent<UILabel>().text;
            EventDelegate myEvent = new EventDelegate(this, "UpdateListLanguage");
            myEvent.parameters[0].value = language;
            myEvent.parameters[1].value = child.GetComponent<LanguageEnum>().language;
            EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, myEvent);
        }

        EventDelegate.Add(transform.Find("AccountPage/Langue/ValiderButton").GetComponent<UIEventTrigger>().onClick, () => ChangeLanguage(transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<LanguageEnum>().language));

        if (LocalizationManager.CurrentLanguage == "French")
        {
            transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Francais");
        }
        else if (LocalizationManager.CurrentLanguage == "English")
        {
            transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Anglais");
        }
    }

    /// <summary>
    /// Writes the choice into both pages' SELECTION label and enum, so either page's confirm button
    /// sees it. It then toggles both dropdowns.
    /// </summary>
    void UpdateListLanguage(string label, LanguageEnum.Language language)
    {
        transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = label;
        transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<LanguageEnum>().language = language;
        // BtnClick is a toggle, so this collapses the open list.
        transform.Find("AccountPage/Langue/LangueSelection/Closed").GetComponent<BtnHamburgerMenu>().BtnClick();

        transform.Find("GuestPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = label;
        transform.Find("GuestPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<LanguageEnum>().language = language;
        transform.Find("GuestPage/Langue/LangueSelection/Closed").GetComponent<BtnHamburgerMenu>().BtnClick();


    }

    /// <summary>
    /// Every value other than French maps to English. Setting CurrentLanguage raises
    /// OnLocalizeEvent, which runs LocalizeEvent before the server is told of the change.
    /// </summary>
    void ChangeLanguage(LanguageEnum.Language newLanguage)
    {
        if(newLanguage == LanguageEnum.Language.French)
        {
            LocalizationManager.CurrentLanguage = "French";
            OpenValidationPopup();
			AM.API.Account.ChangeLanguage();
        }
        else
        {
            LocalizationManager.CurrentLanguage = "English";
            OpenValidationPopup();
			AM.API.Account.ChangeLanguage();
        }
    }

    /// <summary>
    /// Plays the scale-in tween before activating the panel.
    /// </summary>
    void OpenValidationPopup()
    {
        validationPanel.GetComponent<TweenScale>().PlayForward();
        validationPanel.SetActive(true);
    }

    void CloseValidationPopup()
    {
        if (!canClosePopup)
            return;

        canClosePopup = false;
        StartCoroutine(CloseValidationPopupCoroutine());
    }

    /// <summary>
    /// Deactivates the panel only after the reverse tween's duration has passed. Then it allows
    /// another close.
    /// </summary>
    IEnumerator CloseValidationPopupCoroutine()
    {
        validationPanel.GetComponent<TweenScale>().PlayReverse();
        yield return new WaitForSeconds(validationPanel.GetComponent<TweenScale>().duration);
        validationPanel.SetActive(false);

        canClosePopup = true;
    }

    /// <summary>
    /// Reapplies every text that SetParameters built by concatenation or by explicit lookup, on
    /// both pages. These labels are not refreshed by localization components alone.
    /// </summary>
    void LocalizeEvent()
	{
		transform.Find("TitleIco/Title").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupGestionduCompte/TitleIco/Title") + " (#" + API_AM_Info._id_player + ")";
        transform.Find("GuestPage/YourAccount/Description").GetComponent<UILabel>().text = "[606470]" + ScriptLocalization.Get("Popup/PopupGestionduCompte/YourAccount/Description1");
        if (LocalizationManager.CurrentLanguage == "French")
        {
            transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Francais");
            transform.Find("GuestPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Francais");
        }
        else if (LocalizationManager.CurrentLanguage == "English")
        {
            transform.Find("AccountPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Anglais");
            transform.Find("GuestPage/Langue/LangueSelection/Closed/SELECTION").GetComponent<UILabel>().text = ScriptLocalization.Get("Langue/Anglais");
        }
    }
}
