/*
 * Tutorial slide that shows the first hub and advances when the hub's button is pressed. Hubs
 * already cached in the loading handler are used directly. Otherwise a hubs request is sent, its
 * result is cached, and the first hub's id is stored on the manager for the aircraft slide.
 */
using APIJSON.BFA_HUBS;
using I2.Loc;
using UnityEngine;

public class TutoPlanningHubSelection : TutoMapDisplay
{
    #region Fields
    [SerializeField]
    private PlanningHubElement _hubElement;

    #region Data
    private Hub _hub;
    #endregion
    #endregion



    protected override bool NextPopupShouldDisplayBackground()
    {
        return false;
    }

    protected override bool DisplayTransparentBackground()
    {
        return true;
    }


    #region Init
    public override void Init()
    {
        base.Init();
        this.InitSelectionButton();
        this.CheckForHubData();
    }

    private void CheckForHubData()
    {
        // The cached path sets the shown hub but leaves the manager's hub id unchanged; the
        // aircraft slide refreshes that id when it is negative.
        if (LoadingHandler.Hubs.hubList.IsNullEmpty<Hub>() == false)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            this._hub = LoadingHandler.Hubs.hubList[0];
            this.UpdateHubElement();
            return;
        }
        this.InitLoadHubRequest();
    }

    private void InitLoadHubRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        // Remove-then-add keeps a single subscription when the retry action calls this method
        // again.
        AM.API.Hubs.OnAllHubsOptimizedRequestFinished -= this.HandleRequestAllHubsOptimizedFinished;
        AM.API.Hubs.OnAllHubsOptimizedRequestFinished += this.HandleRequestAllHubsOptimizedFinished;
        AM.API.Hubs.RequestAllHubsOptimized();
        SetRetryAction(new EventDelegate.Callback(this.InitLoadHubRequest));
    }


    private void HandleRequestAllHubsOptimizedFinished(APIJSON.BFA_HUBS.HubsListResult hubsRequest)
    {
        AM.API.Hubs.OnAllHubsOptimizedRequestFinished -= this.HandleRequestAllHubsOptimizedFinished;
        // Status 0 is treated as failure, and closing the error popup returns to the previous
        // slide.
        if (hubsRequest.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            ErrorPopup.DisplayErrorFromServer(hubsRequest);
            ErrorPopup.Instance.AddCloseAction(new EventDelegate.Callback(this._myManager.GoToPrevSlide));
            return;
        }
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
        LoadingHandler.Hubs = hubsRequest;
        // With an empty list, the hub field keeps its previous value when the element is updated.
        if (hubsRequest.hubList.Length != 0)
        {
            this._hub = hubsRequest.hubList[0];
            this._myManager._hubId = this._hub.id;
        }
        this.UpdateHubElement();
    }
    #endregion

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display (
            dialogType, 
            LocalizationManager.GetTermTranslation (_localizationKey), 
			null, 
			80f, 
			false, 
			true
        );
    }

    public override void Advance()
    {
        Advance(false);
        AMTools.AnalyticsTrackEvent("step17_schedule_hub_step");
    }

    private void InitSelectionButton()
    {
        // Clearing first drops any earlier click handlers, so a press calls Advance once.
        this._hubElement.button.onClick.Clear();
        EventDelegate.Add(this._hubElement.button.onClick, new EventDelegate.Callback(this.Advance));
    }

    private void UpdateHubElement()
    {
        this._hubElement.Init(this._hub);
        this._hubElement.EndLoading();
    }
}
