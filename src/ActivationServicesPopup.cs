/*
 * Shows the details of one service bonus and lets the player either go to the research center to
 * unlock it or activate it. Display stores the bonus, service, level, characteristics and category
 * id, then fills the buttons, texts, picture and characteristic rows. Activation goes through the
 * shared confirmation popup, which calls SendServicesBonusRequest. That method subscribes to the
 * send-result and bad-connection events, starts the loader and sends the bonus id. When the
 * response arrives, both subscriptions are dropped. On failure a server error is shown; on success
 * the feedback plays, airline info refreshes, the services list reopens at the stored category and
 * this popup closes.
 */
using APIJSON.SERVICES_3_0;
using FullScreenLoader;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivationServicesPopup : MicroPopup
{
    private const string ConfirmTranslationKey = "Popup/ServicesPopup/Details/Confirm";
    private const string FeedbackSucessAtivateServiceTranslationKey = "Popup/ServicesPopup/Details/ConfirmActivationDescription";
    private const string AreYouSureToActivateTranslationKey = "Popup/ServicesPopup/Details/AreYouSureToActivate";

    [Header("Styles")]
    [SerializeField] private UISpriteStyleData _cheapStyle;
    [SerializeField] private UISpriteStyleData _expensiveStyle;

    [Header("Buttons")]
    [SerializeField] private UIButton _confirmButton;
    [SerializeField] private UIElementToggler _confirmButtonToggler;
    [SerializeField] private UILabel _confirmButtonLabel;
    [SerializeField] private UIButton _rdButton;
    [Header("Texts")]
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UILabel _contentLabel;

    [Header("BonusPicto")]
    [SerializeField] private GameObject _neutralBonusObject;
    [SerializeField] private GameObject _otherBonusObject;
    [SerializeField] private UITexture _bonusTexture;
    [SerializeField] private UISpriteStyleApplier _bonusLevelStyleApplier;

    [Header("Bonus Effects")]
    [SerializeField] private ServicesCaractBonusElement[] _bonusElements;
    [SerializeField] private UITable _bonusTable;

    [Header("Confirmation Popup")]
    [SerializeField] private ConfirmationPopup _confirmationPopup;

    private Bonus _bonus;
    private ServicesConstants.ServiceLevel _serviceLevel;
    private Service _service;
    private CaracFull[] _bonusCaracs;
    private int _categoryId;

    /// <summary>
    /// The fields must be assigned before Open and UpdateDisplay, because every Update method and
    /// the guided-tour check read them instead of taking parameters.
    /// </summary>
    public void Display(Bonus bonus, Service service, ServicesConstants.ServiceLevel serviceLevel, CaracFull[] bonusCaracs, int categoryId)
    {
        _bonus = bonus;
        _serviceLevel = serviceLevel;
        _service = service;
        _bonusCaracs = bonusCaracs;
        _categoryId = categoryId;

        Open();
        UpdateDisplay();
        GuidedTourManagement();
    }

    public override void Close()
    {
        // Dropping the handler here means that a connection error arriving after the popup has
        // closed no longer offers a retry of this popup's request.
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        base.Close();
    }

    private void UpdateDisplay()
    {
        UpdateButtons();
        UpdateTexts();
        UpdateBonusPicto();
        UpdateBonusElements();
    }

    private void UpdateTexts()
    {
        _titleLabel.text = _bonus.label;
        _contentLabel.text = _bonus.description;
    }

    private void UpdateBonusPicto()
    {
        Helper.WebTextureHelper.Instantiate(_bonus.picture, _bonusTexture)
            .Load();

        // The web picture loads for every level. Neutral then shows its own object and applies no
        // style. Cheap gets the cheap style, and every other level falls to the default branch
        // with the expensive style.
        if (_serviceLevel == ServicesConstants.ServiceLevel.Neutral)
        {
            _neutralBonusObject.SetActive(true);
            _otherBonusObject.SetActive(false);
            return;
        }
        _neutralBonusObject.SetActive(false);
        _otherBonusObject.SetActive(true);

        switch (_serviceLevel)
        {
            case ServicesConstants.ServiceLevel.Cheap:
                _bonusLevelStyleApplier.SetStyle(_cheapStyle);
                break;
            default:
                _bonusLevelStyleApplier.SetStyle(_expensiveStyle);
                break;
        }
    }

    private void UpdateBonusElements()
    {
        // Characteristics are matched to slots by position. With 4 slots and 2 characteristics,
        // slots 0 and 1 are initialised and slots 2 and 3 are hidden. Characteristics beyond the
        // slot count are not displayed.
        if (AMTools.IsNullEmpty(_bonusElements) || _bonusCaracs == null)
            return;

        for (int i = 0; i < _bonusElements.Length; i++)
        {
            if (i < _bonusCaracs.Length)
            {
                CaracFull carac = _bonusCaracs[i];
                _bonusElements[i].gameObject.SetActive(true);
                _bonusElements[i].Init(carac.name, carac.label, carac.value);
            }
            else
            {
                _bonusElements[i].gameObject.SetActive(false);
            }
        }

        if (_bonusTable != null)
        {
            // The table is repositioned after rows are shown or hidden, so the layout follows the
            // new set of active rows.
            _bonusTable.Reposition();
        }
    }

    private void UpdateButtons()
    {
        // A locked bonus shows only the R&D button and returns before any confirm-button setup. An
        // unlocked bonus shows only the confirm button.
        _rdButton.gameObject.SetActive(!_bonus.unlocked);
        _confirmButton.gameObject.SetActive(_bonus.unlocked);

        if (!_bonus.unlocked)
        {
            _rdButton.gameObject.SetActive(true);
            return;
        }
        // Confirming is disabled when this bonus is already the service's active one or when the
        // service is disabled. A disabled service shows its remaining cooldown on the label
        // instead of the confirm text.
        bool isCurrentBonus = (_service.isBonusId == _bonus.id) || _service.isDisable;
        _confirmButtonToggler.Enable(!isCurrentBonus);
        if (_service.isDisable)
        {
            // timeRemaining is read as a number of seconds and formatted by AMTools.FormatTime.
            string time = AMTools.FormatTime(System.TimeSpan.FromSeconds(_service.timeRemaining), false);
            _confirmButtonLabel.text = time;
            return;
        }
        _confirmButtonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(ActivationServicesPopup.ConfirmTranslationKey);
    }

    public void UnlockInRD()
    {
        Hashtable parameters = new Hashtable();
        // The bonus research code is passed on so the research center opens with that research in
        // its parameters.
        parameters.Add("researchCode", _bonus.researchCode);

        PopupOpener.HashOpenResearchCenter(parameters);

        Close();
    }

    public void ActivateBonus()
    {
        OpenActivationConfirmationPopup();
    }

    private void OpenActivationConfirmationPopup()
    {
        // The confirmation popup is a shared serialized instance, so its button lists are cleared
        // first. Without that, handlers from earlier opens would stay attached and send the
        // request again. Action1 sends the request and closes the popup; Action2 only closes it.
        _confirmationPopup.Open(_bonus.label);
        _confirmationPopup.Action1Button.onClick.Clear();
        _confirmationPopup.Action2Button.onClick.Clear();
        EventDelegate.Add(_confirmationPopup.Action1Button.onClick, SendServicesBonusRequest);
        EventDelegate.Add(_confirmationPopup.Action1Button.onClick, _confirmationPopup.Close);
        EventDelegate.Add(_confirmationPopup.Action2Button.onClick, _confirmationPopup.Close);

        _confirmationPopup.ContentUILabel.text = I2.Loc.LocalizationManager.GetTermTranslation(ActivationServicesPopup.AreYouSureToActivateTranslationKey);
    }

    private void SendServicesBonusRequest()
    {
        AM.API.Services.OnServiceBonusSendFinished += OnServiceBonusSendFinished;
        // Removing the handler before adding it keeps at most one bad-connection subscription,
        // even if this popup sends more than once.
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        StartSendServicesBonusRequest();
    }

    private void StartSendServicesBonusRequest()
    {
        // The loader starts before every send, including retries. The failure branch of the
        // response handler ends it.
        InfiniteLoader.StaticBeginLoading();
        AM.API.Services.SendServicesBonus(_bonus.id.ToString());
    }

    private void OnServiceBonusSendFinished(SimpleJSON.JSONNode json)
    {
        // The response is re-parsed into a BaseMessage, and a status of 0 is treated as a failure.
        APIJSON.GLOBAL.BaseMessage node = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(json.ToString());
        AM.API.Services.OnServiceBonusSendFinished -= OnServiceBonusSendFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        if (node.status == 0)
        {
            InfiniteLoader.StaticEndLoading();
            AM.RequestFailed("OnServiceBonusSendFinished", node.fullErrorMessage);
            ErrorPopup.DisplayErrorFromServer(node);
            // Closing the error popup also closes this popup.
            ErrorPopup.Instance.AddCloseAction(Close);
            return;
        }

        AudioManager.Instance.PlayOneShot("event:/Feedbacks/service_change");
        string translatedString = LocalizationManager.GetTermTranslation(FeedbackSucessAtivateServiceTranslationKey);
        MainRouter.InGameNotifHandler.Notify(translatedString, true);
        AirlineInfo.RefreshAirlineInfo(false);
        ReturnToCurrentCatPage();
        Close();
    }

    private void ReturnToCurrentCatPage()
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("category", "List");
        // The services popup is reopened on its list view, using the stored category id and the
        // service id.
        parameters.Add("categoryId", _categoryId);
        parameters.Add("serviceId", _service.id);

        PopupOpener.HashOpenServices(parameters);
    }

    private void GuidedTourManagement()
    {
        // The R&D button is registered as an exit of the current guided-tour screen only while a
        // tour is running and the bonus is still locked, since it is only visible in that case.
        if (!GuidedTourManager.Instance.InProgress || _bonus.unlocked)
            return;

        GuidedTourManager.Instance.CurrentGuidedTourScreen.AddExitButton(_rdButton, true);
    }

    private void HandleOnBadConnection()
    {
        // Retry calls StartSendServicesBonusRequest directly. It restarts the loader and resends
        // without subscribing again, relying on the result subscription made in
        // SendServicesBonusRequest.
        ErrorPopup.DisplayConnectionError(StartSendServicesBonusRequest);
    }
}
