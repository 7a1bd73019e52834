/*
 * Shows a popup about idle IATA workers, with an automatic retire option that sends a request to
 * the server. Open stores the idle-worker data in the single instance registered in Awake.
 * AutomaticRetire reads that data to fill a confirmation panel. On confirm, it subscribes to API
 * events, sends the retire request and waits for OnAutomaticRetireFinished. That handler shows the
 * error or a congratulation prefab, then unsubscribes. Open must run before any button that reads
 * idleWorker.
 */
using APIJSON.IATA;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Obsolete]
public class IATAExcessStaff : MonoBehaviour
{
    // Static Attributes
    private static IATAExcessStaff instance;

    // Unity Attributes
    public TweenScale popupTween;
    public LoadingIndicator indicator;
    public GameObject PrefabLoading;
    public GameObject illustrationEventFinished;

    // Buttons
    public UIEventTrigger automaticButton;
    public UIEventTrigger manualButton;
    public UIEventTrigger laterButton;
    public UIEventTrigger closeButton;

    // Texts
    public UILabel idleWorkersCount;

    // Automatic Retire Attributes
    [Header("Automatic Retire Popup")]
    public TweenScale automaticRetireTween;
    public GameObject bonusLostObject;
    public GameObject noBonusLostLabel;
    public UILabel countLabel;
    public UILabel retireSavedLabel;
    public UILabel errorLabel;
    /// <summary>
    /// Display slots for lost characteristics, filled in order up to whichever is shorter: this
    /// array or the server list.
    /// </summary>
    public IATACourseBig.CharacData[] characsImpact;

    public UIEventTrigger retireButton;
    public UIEventTrigger cancelButton;
    public UIEventTrigger closeAutomaticButton;

    // Other
    APIJSON.IATA.IATAIdleWorker idleWorker;

    void Awake()
    {
        // Later instances still wire up their own buttons but are never reached through Open.
        if (instance == null)
        {
            instance = this;
        }

        EventDelegate.Add(automaticButton.onClick, AutomaticRetire);
        EventDelegate.Add(manualButton.onClick, ManualRetire);
        EventDelegate.Add(laterButton.onClick, Close);
        EventDelegate.Add(closeButton.onClick, Close);

        popupTween.gameObject.SetActive(true);
    }

    /// <summary>
    /// Throws if no instance has run Awake yet.
    /// </summary>
    public static void Open(APIJSON.IATA.IATAIdleWorker idleWorker)
    {
        instance.OpenInternal(idleWorker);
    }

    private void OpenInternal(APIJSON.IATA.IATAIdleWorker idleWorker)
    {
        this.idleWorker = idleWorker;

        // The #VALUE placeholder in the translated term is replaced by the formatted idle-worker
        // count.
        idleWorkersCount.text = LocalizationManager.GetTermTranslation("MenuRoot/ExcesStaffIATA/TotalIdleWorkers").Replace("#VALUE", AMTools.FormatNumberWithSeparator(idleWorker.idleWorkers));

        popupTween.gameObject.SetActive(true);
        popupTween.PlayForward();
    }

    #region AUTOMATIC RETIRE

    private void AutomaticRetire()
    {
        errorLabel.text = string.Empty;

        countLabel.text = string.Empty;
        // Builds a comma-separated summary such as "<count> <label>, <count> <label>". The
        // congratulation text reuses this summary after a successful retire.
        for (int i = 0; i < idleWorker.retireInformations.workers.Length; i++)
        {
            if (i != 0) countLabel.text += ", ";
            countLabel.text += AMTools.FormatNumberWithSeparator(idleWorker.retireInformations.workers[i].count) + " " + idleWorker.retireInformations.workers[i].label;
        }

        retireSavedLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupIATA/Training/Confirm/Retire/Saved/Value").Replace("#VALUE", AMTools.FormatNumberWithSeparator(idleWorker.retireInformations.sparedSalary));

        if (idleWorker.retireInformations.lostCaracs != null)
        {
            bonusLostObject.SetActive(true);
            noBonusLostLabel.SetActive(false);

            // Slots beyond the server list keep whatever text they showed before.
            for (int i = 0; i < characsImpact.Length && i < idleWorker.retireInformations.lostCaracs.Length; i++)
            {
                characsImpact[i].characName.text = idleWorker.retireInformations.lostCaracs[i].label;
                characsImpact[i].characValue.text = idleWorker.retireInformations.lostCaracs[i].value.ToString();
                // Zero and positive values show green, negative values show red.
                characsImpact[i].characValue.color = idleWorker.retireInformations.lostCaracs[i].value >= 0 ? new Color(0.67058825f, 1f, 0.16862746f) : new Color(1f, 0.03529412f, 0.03529412f);
            }
        }
        else
        {
            bonusLostObject.SetActive(false);
            noBonusLostLabel.SetActive(true);
        }

        automaticRetireTween.gameObject.SetActive(true);
        automaticRetireTween.PlayForward();

        // The old handlers are cleared before adding new ones, so reopening the panel does not
        // stack handlers on these two buttons.
        retireButton.onClick.Clear();
        cancelButton.onClick.Clear();

        EventDelegate.Add(retireButton.onClick, ConfirmAutomaticRetire);
        EventDelegate.Add(cancelButton.onClick, CloseAutomaticRetire);
        EventDelegate.Add(closeAutomaticButton.onClick, CloseAutomaticRetire);
    }

    private void ConfirmAutomaticRetire()
    {
        if (indicator == null)
        {
            // The loading indicator is spawned once, then the same one is reused.
            indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1f, 11000, 0);
        }

        // The handlers are subscribed before the request is sent, so the finished callback is in
        // place when the reply arrives.
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.IATA.OnRetireAutoRequestFinished += OnAutomaticRetireFinished;

        AM.API.IATA.RequestRetireAuto();
    }

    private void OnAutomaticRetireFinished(APIJSON.GLOBAL.BaseMessage message)
    {
        if (indicator != null)
        {
            AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
        }

        // A status of 0 counts as a failure: the server message goes to errorLabel and only the
        // confirmation panel closes. Any other status closes both panels.
        if (message.status == 0)
        {
            errorLabel.color = API_AM_Info._negativeFigureColor;
            errorLabel.text = message.fullErrorMessage;
            CloseAutomaticRetire();
        }
        else
        {
            CloseAutomaticRetire();
            Close();

            // A congratulation prefab is added under the Menu layer camera, with the upper-cased
            // summary from countLabel.
            NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, illustrationEventFinished).GetComponent<IATACongrats>().Pop(LocalizationManager.GetTermTranslation("Prefab/IllustrationIATA/RetireAuto").Replace("#VALUE", countLabel.text.ToUpper()), true);
        }

        // The handlers are removed after each reply, so a later confirm does not call this method
        // twice.
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.IATA.OnRetireAutoRequestFinished -= OnAutomaticRetireFinished;
    }

    public void HandleOnBadConnection()
    {
        Hashtable FB_params = new Hashtable();
        FB_params.Add("Request", "IATARetireAuto");
    }

    private void CloseAutomaticRetire()
    {
        StartCoroutine(CloseAutomaticRetireRoutine());
    }

    private IEnumerator CloseAutomaticRetireRoutine()
    {
        automaticRetireTween.PlayReverse();
        // The panel is deactivated only after the reverse tween has had its full duration to play.
        yield return new WaitForSeconds(automaticRetireTween.duration);
        automaticRetireTween.gameObject.SetActive(false);
    }

    #endregion


    private void ManualRetire()
    {
        // Manual retire only closes the popup here.
        Close();
    }

    private void Close()
    {
        popupTween.PlayReverse();

        StartCoroutine(CloseRoutine());
    }

    private IEnumerator CloseRoutine()
    {
        // The popup stays active until the reverse tween started in Close has finished.
        yield return new WaitForSeconds(popupTween.duration);

        popupTween.gameObject.SetActive(false);
    }
}
