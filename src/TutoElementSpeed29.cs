/*
 * Ends the tutorial. Advance subscribes to the welcome-end response, sends the request and logs an
 * analytics event. When the response arrives, the step marks account settings as reached from the
 * tutorial, ends the tutorial through its manager and refreshes resources.
 */
using APIJSON.GLOBAL;
using UnityEngine;

public class TutoElementSpeed29 : ATutoElement
{
    private GameObject _btns;

    private void Start()
    {
    }
    public override void Init()
    {
        base.Init();
        
        
    }

    public override void Advance()
    {
        AM.API.Welcome.OnWelcomeEndRequestFinished += OnEndFinished;
        AM.API.Welcome.RequestWelcomeEnd();
        
        AMTools.AnalyticsTrackEvent("step22_5_tycoon_ended");
    }

    private void OnEndFinished(BaseMessage json)
    {
        ChangeAccountSettingsHandler.fromTutorial = true;
        _myManager.EndTuto();
        ResourcesUpdater.UpdateResources();
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        
        Init();
    }

    public override void ReturnButtonUse()
    {
    }

    public override void SetSophia()
    {
    }
}
