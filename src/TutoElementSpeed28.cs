/*
 * Runs a tutorial step that types a localized message, builds one placeholder waiting-list event
 * and opens the waiting-list drawer on it. The first tap on the tweened button types a second
 * message containing the user's multiplier. After a 0.2 second wait the same button is rebound to
 * Advance. Advance calls OpenDrawer again if the drawer reports being open, logs an analytics
 * event and moves the manager to the next slide.
 */
using System;
using System.Collections;
using APIJSON.EVENT;
using APIJSON.GLOBAL;
using APIJSON.USER;
using I2.Loc;
using UnityEngine;

public class TutoElementSpeed28 : ATutoElement
{
    private GameObject _btns;

    public UILabel label;
    public TweenScale buttonTweenScale;
    public TypewriterEffect typewriterEffect;

    private void Start()
    {
    
    
    }

    public override void Init()
    {
        base.Init();
        
        buttonTweenScale.PlayForward();
        var btn = buttonTweenScale.GetComponent<UIButton>();
        // Clearing first keeps a repeated Init, as from StartAfterReset, from stacking handlers.
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, delegate
        {
            StartCoroutine(NextTutoStep());
        });
        // The en-US culture fixes the format of the date strings below whatever the device locale.
        var culture = new System.Globalization.CultureInfo("en-US");
        typewriterEffect.StartEffect(LocalizationManager.GetTermTranslation("Popup/PopupTutoSpeed28/Label"));
        
        // The placeholder ends two minutes from now, has id -1 and type "fake", and is handed to
        // WaitingListMover's refresh handler as if it were a server response.
        EventList fakeEvent = new EventList();
        fakeEvent.list = new APIJSON.EVENT.Event[1];
        fakeEvent.list[0] = new APIJSON.EVENT.Event();
        fakeEvent.list[0].amcoinstransactionlist_id = "0";
        fakeEvent.list[0].amount = 0;
        fakeEvent.list[0].finishAt = new APIJSON.GLOBAL.DateTime();
        fakeEvent.list[0].finishAt.date= System.DateTime.Now.AddMinutes(2).ToString(culture);
        fakeEvent.list[0].createdAt = new APIJSON.GLOBAL.DateTime();
        fakeEvent.list[0].createdAt.date= System.DateTime.Now.ToString(culture);
        fakeEvent.list[0].id = -1;
        fakeEvent.list[0].label= LocalizationManager.GetTermTranslation("Popup/PopupTutoSpeed28/Label/FakeEventName");
        fakeEvent.list[0].type = "fake";
        fakeEvent.irlDateTime = new APIJSON.GLOBAL.DateTime();
        fakeEvent.irlDateTime.date= System.DateTime.Now.ToString(culture);
        WaitingListMover.instance.AM_API_WaitingList_OnWaitingListRefreshed(fakeEvent);
        WaitingListMover.instance.OpenDrawer();
    }

    public override void Advance()
    {
        if (WaitingListMover.instance.isOpened)
        {
            WaitingListMover.instance.OpenDrawer();
        }
        
        AMTools.AnalyticsTrackEvent("step22_4_time_delivery_explain");
        _myManager.GoToNextSlide();
        
        // After moving on, the button is left with no handler.
        var button = buttonTweenScale.GetComponent<UIButton>();
        button.onClick.Clear();
    }

    /// <summary>
    /// Until the 0.2 second wait ends, the button still holds the first handler, so a tap in that
    /// window starts this coroutine again.
    /// </summary>
    public IEnumerator NextTutoStep()
    {
        typewriterEffect.Clean();
        // #SPEED# is replaced by the authenticated user's multiplier as text.
        typewriterEffect.StartEffect(LocalizationManager.GetTermTranslation("Popup/PopupTutoSpeed29/Label").Replace("#SPEED#", AuthenticatedUser.Instance.multiplier.ToString()));
        
        var btn = buttonTweenScale.GetComponent<UIButton>();
        yield return new WaitForSeconds(.2f);
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, Advance);
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        
        // A reset reruns Init, which rebuilds the placeholder event and opens the drawer again.
        Init();
    }

    public override void ReturnButtonUse()
    {
    }

    public override void SetSophia()
    {
    }
}
