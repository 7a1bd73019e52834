/*
 * Runs the tutorial step where the player names their airline. It shows the director's avatar,
 * reads the typed name and sends it to the server. Submitting from the input only checks the name
 * and switches the smiley indicator. Advance, or accepting the server's suggested name, also
 * finishes the welcome flow. The field _goToNextStepAfterRequest carries that choice from
 * StartSendNameRequest to the response handler, and a success then chains into a welcome-end
 * request that ends the tutorial.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;

public class TutoCompanyName : ATutoElement
{
    //Delare the avatars' id corresponding to the CircledAvatarSpriteName (SpriteName in Profile Picture Atlas)
    public static readonly Avatar[] Avatars = {
        new Avatar {IdAvatar = 3, CircledAvatarSpriteName = "CHARACTER_01"},
        new Avatar {IdAvatar = 4, CircledAvatarSpriteName = "CHARACTER_02"},
        new Avatar {IdAvatar = 1, CircledAvatarSpriteName = "CHARACTER_03"},
        new Avatar {IdAvatar = 11, CircledAvatarSpriteName = "CHARACTER_04"},
        new Avatar {IdAvatar = 10, CircledAvatarSpriteName = "CHARACTER_05"},
        new Avatar {IdAvatar = 9, CircledAvatarSpriteName = "CHARACTER_06"},
        new Avatar {IdAvatar = 7, CircledAvatarSpriteName = "CHARACTER_08"},
        new Avatar {IdAvatar = 6, CircledAvatarSpriteName = "CHARACTER_09"},
        new Avatar {IdAvatar = 2, CircledAvatarSpriteName = "CHARACTER_10"},
        new Avatar {IdAvatar = 5, CircledAvatarSpriteName = "CHARACTER_11"}
    };

    private const string CongratulationKey = "Popup/Tuto/CompanyName/Sophia";
    private const string NameIncorrectDescriptionKey = "Popup/Tuto/CompanyName/CompanyNameInvalid/Description";

    /// <summary>
    /// These are the sprite names given to _nameIndicatorSprite: GoodSmiley after the server
    /// accepts a name, BadSmiley after it rejects one.
    /// </summary>
    private const string GoodSmiley = "Picto_Smiley3";
    private const string BadSmiley = "Picto_Smiley1";

    [SerializeField]
    private UITexture _directorTexture;

    [Header("Input")]
    [SerializeField]
    private UISprite _nameIndicatorSprite;
    [SerializeField]
    private BetterUIInput _nameInput;

    [Header("Name Incorrect Popup")]
    [SerializeField]
    private ConfirmationPopup _nameIncorrectPopup;

    /// <summary>
    /// Holds the name last read from the input or adopted from the suggestion; GoToNextStep copies
    /// it to the manager once the server accepts it.
    /// </summary>
    private string _companyName;
    /// <summary>
    /// Holds the alternative name the server returns when the requested one is taken; the popup
    /// shows it and ValidationNameGiven sends it if the player confirms.
    /// </summary>
    private string _nameGiven;
    /// <summary>
    /// Set on every request, so the response handler knows whether a success should only update the
    /// indicator or also start the welcome-end request.
    /// </summary>
    private bool _goToNextStepAfterRequest;

    public override void Init()
    {
        base.Init();
        // The avatar lookup runs once per Init, so the director picture reflects the profile
        // picture as it was at that moment.
        UpdateDirectorTexture();
    }

    public override void Advance()
    {
        // Reads the field at press time, then sends with the flag true so an accepted name ends
        // this step.
        UpdateCompanyName();
        StartSendNameRequest(_companyName, true);
    }

    public override void SetSophia ()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top, LocalizationManager.GetTermTranslation(CongratulationKey), null, 80f);
    }


    private void UpdateNameIndicatorSprite(bool isGood)
    {
        _nameIndicatorSprite.spriteName = isGood ? GoodSmiley : BadSmiley;
        // Alpha is set to 1 so the indicator is fully opaque, whatever its earlier alpha was.
        _nameIndicatorSprite.alpha = 1f;
    }

    /// <summary>
    /// Update the photo of the plyane
    /// </summary>
    private void UpdateDirectorTexture()
    {
        // load director picto
        foreach (Avatar item in Avatars)
        {
            // The part of AirlineInfo.ProfilePicture from index 6 onward must parse as an integer,
            // or Substring or int.Parse throws. For example, a remainder of "11" matches IdAvatar
            // 11 and loads CHARACTER_04. If no entry matches, nothing is loaded and the texture
            // stays as it was.
            if (item.IdAvatar == int.Parse(AirlineInfo.ProfilePicture.Substring(6)))
            {
                StartCoroutine(LoadTexture(item.CircledAvatarSpriteName));
                // Stops at the first match, so only one load coroutine starts.
                break;
            }
        }
    }

    private IEnumerator LoadTexture(string circledAvatarSpriteName)
    {
        const string bundleName = "texturehd";
        // Asks for the named asset of type "Texture" from the "texturehd" bundle; yielding the
        // operation waits for it to finish before the texture is assigned.
        var operation = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName,
            new AssetBundles.AssetData(circledAvatarSpriteName, "Texture"));
        yield return operation;
        // If the asset is not a Texture2D, the cast gives null and the texture is cleared.
        _directorTexture.mainTexture = operation.GetAsset<Texture>() as Texture2D;
    }

    #region Getters Ui
    private void UpdateCompanyName()
    {
        _companyName = _nameInput.value;
    }
    #endregion

    #region events click

    /// <summary>
    /// Bound to the input's submit; this only validates the name and does not leave the step,
    /// because goToNextStepAfterRequest defaults to false.
    /// </summary>
    public void OnNameCompanyUIInputSubmit()
    {
        UpdateCompanyName();
        StartSendNameRequest(_companyName);
    }

    #endregion

    private void StartSendNameRequest(string companyName, bool goToNextStepAfterRequest = false)
    {
        // The loader stays up until OnSendCompanyNameFinished ends it, which it does in both
        // branches.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();

        // Trim end white spaces
        companyName = companyName.TrimEnd(' ');

        _goToNextStepAfterRequest = goToNextStepAfterRequest;
        // Removing before adding keeps a single subscription when requests repeat, so one response
        // is not handled twice.
        AM.API.Welcome.OnWelcomeStep1CompanySendFinished -= OnSendCompanyNameFinished;
        AM.API.Welcome.OnWelcomeStep1CompanySendFinished += OnSendCompanyNameFinished;

        AM.API.Welcome.SendWelcomeStep1Company(companyName);

        // The retry repeats the request with the trimmed name and the same flag.
        SetRetryAction(() => StartSendNameRequest(companyName, goToNextStepAfterRequest));
        // The loading screen's profile name is set to the sent name at once, before the server
        // answers.
        LoadingHandler.Instance.loading1.profile.name = companyName;
    }

    private void OnSendCompanyNameFinished(APIJSON.WELCOME.Company company)
    {
        AM.API.Welcome.OnWelcomeStep1CompanySendFinished -= OnSendCompanyNameFinished;
        // A status of 0 means the server rejected the name.
        if (company.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();

            // Only this error code opens the suggestion popup with company.nameExample; every
            // other error goes to the generic server-error popup.
            if (company.errorCode == 11103)
            {
                // Name taken
                _nameGiven = company.nameExample;
                OpenNameTakenPopup();
            }
            else
            {
                ErrorPopup.DisplayErrorFromServer(company);
            }

            // Both failure paths show the bad smiley.
            UpdateNameIndicatorSprite(false);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();

            UpdateNameIndicatorSprite(true);

            // Update name if the user selected one of the proposition
            if (_goToNextStepAfterRequest)
            {
                // When the flag is false (input submit), a success only shows the good smiley and
                // the player stays on this step.
                GoToNextStep();
            }
        }
    }

    private void OpenNameTakenPopup()
    {
        // The popup text is the translated description, then a blank line, then the suggested
        // name.
        string content = LocalizationManager.GetTranslation(NameIncorrectDescriptionKey) + Environment.NewLine + Environment.NewLine + _nameGiven;
        _nameIncorrectPopup.SetAction1(ValidationNameGiven);
        // Action1 accepts the suggestion; Action2 only closes the popup and leaves the typed name
        // as it is.
        _nameIncorrectPopup.SetAction2(_nameIncorrectPopup.Close);
        _nameIncorrectPopup.SetContent(content);
        _nameIncorrectPopup.Open();
    }

    public override void ReturnButtonUse()
    {
        // Back only closes the name popup when it is open; otherwise it does nothing, so the back
        // button cannot leave this step.
        if (_nameIncorrectPopup.IsOpen())
        {
            _nameIncorrectPopup.Close();
        }
    }

    public void ValidationNameGiven()
    {
        if (_nameIncorrectPopup.IsOpen())
        {
            _nameIncorrectPopup.Close();
        }

        // Adopts the suggestion so GoToNextStep stores it, then sends it with the flag set so a
        // success ends the step.
        _companyName = _nameGiven;
        StartSendNameRequest(_nameGiven, true);
    }

    private void GoToNextStep()
    {
        _myManager._companyName = _companyName;
        StartWelcomeEndRequest();
    }


    private void StartWelcomeEndRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();

        AM.API.Welcome.OnWelcomeEndRequestFinished -= Welcome_OnWelcomeEndRequestFinished;
        AM.API.Welcome.OnWelcomeEndRequestFinished += Welcome_OnWelcomeEndRequestFinished;
        AM.API.Welcome.RequestWelcomeEnd();
        // The retry resends the welcome-end request itself, not the name.
        SetRetryAction(StartWelcomeEndRequest);

    }

    private void Welcome_OnWelcomeEndRequestFinished(APIJSON.GLOBAL.BaseMessage json)
    {
        AM.API.Welcome.OnWelcomeEndRequestFinished -= Welcome_OnWelcomeEndRequestFinished;

        // On failure only the error popup shows, and the tutorial stays on this step.
        if (json.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(json);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            AMTools.AnalyticsTrackEvent("step4_airline_name");

            // Display activities
            HomePage.SideOverlay.WaitingList.EnableUI(true, true);

            // This flag is set to true here and nothing in this file resets it.
            ChangeAccountSettingsHandler.fromTutorial = true;

            // Update resources
            ResourcesUpdater.UpdateResources();

            //Finish Tuto
            _myManager.EndTuto();
        }
    }
}
