/*
 * Shows a paged, scrollable list of finance statements, fetched through
 * AM.API.Finance.RequestStatement with a period, a grouping flag and a 1-based page number. Init
 * or RefreshFinanceStatements subscribes to the statement-finished event and requests a page, and
 * each reply is turned into grid rows by AM_API_Finance_OnFinanceStatementFinished, which also
 * stores pageCount. Releasing a drag on the scroll view either reloads from page 1 or requests the
 * next page. The period buttons and the grouping toggle clear the rows and reload page 1. period,
 * areFlightsGrouped, page and the Statements list are shared by all these paths, and Close
 * unsubscribes what Init subscribed.
 */
using System.Collections.Generic;
using Vectrosity;

using System.Collections;
using APIJSON.FINANCES;
using UnityEngine;

public class FinanceStatementUpdater : AMPopup
{

    [SerializeField]
    private GameObject prefabStatement;
    [SerializeField]
    private GameObject daySeparationPrefab;
    [SerializeField]
    private GameObject statementRoot;
    [SerializeField]
    private UIGrid statementGrid;
    public bool loading = false;
    /// <summary>
    /// Set by ChangeDayType and not reset by Close, so a reopened popup asks for the last chosen
    /// period.
    /// </summary>
    private string period = "today";
    /// <summary>
    /// Sent to the API as the text "true" or "false".
    /// </summary>
    private string areFlightsGrouped = "true";
    /// <summary>
    /// Page of the next request; every reload path sets it back to 1, and OnDragFinished increments
    /// it.
    /// </summary>
    private int page = 1;
    /// <summary>
    /// Taken from the last successful reply; while it is 0, OnDragFinished never asks for a next
    /// page.
    /// </summary>
    private int pageCount = 0;
    [SerializeField]
    private UILabel ErrorLabel;

    /// <summary>
    /// Rows in the grid, oldest first; separators are children of rows, so destroying a row also
    /// removes its separator.
    /// </summary>
    private List<GameObject> Statements;

    [SerializeField]
    private GameObject TodayObject;
    [SerializeField]
    private GameObject YesterdayObject;
    [SerializeField]
    private GameObject AllObject;
    [SerializeField]
    private GameObject GroupObject;

    public StatementPeriode myStatement;

    /// <summary>
    /// Binds the period buttons and the grouping toggle through NGUI EventDelegate by method name,
    /// so renaming ChangeDayType or ChangeGroupMode means changing these strings; parameters[0]
    /// fills ChangeDayType's type argument. Spinners spawned later are parented to
    /// _loadingContainer.
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters();
        _loadingContainer = gameObject;
        UIEventTrigger trigger = TodayObject.GetComponent<UIEventTrigger>();
        EventDelegate changeDayEvent = new EventDelegate(this, "ChangeDayType");
        changeDayEvent.parameters[0].value = "today";
        trigger.onClick.Add(changeDayEvent);

        trigger = YesterdayObject.GetComponent<UIEventTrigger>();
        changeDayEvent = new EventDelegate(this, "ChangeDayType");
        changeDayEvent.parameters[0].value = "yesterday";
        trigger.onClick.Add(changeDayEvent);

        trigger = AllObject.GetComponent<UIEventTrigger>();
        changeDayEvent = new EventDelegate(this, "ChangeDayType");
        changeDayEvent.parameters[0].value = "all";
        trigger.onClick.Add(changeDayEvent);

        trigger = GroupObject.GetComponent<UIEventTrigger>();
        changeDayEvent = new EventDelegate(this, "ChangeGroupMode");
        trigger.onClick.Add(changeDayEvent);

        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate{
            AMPopupManager.ClosePopup();
        });
    }

    /// <summary>
    /// Removes any spinner and the three subscriptions and resets page to 1, leaving period and
    /// grouping as they were.
    /// </summary>
    public override void Close()
    {
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }

        AM.API.Finance.OnFinanceStatementFinished -= AM_API_Finance_OnFinanceStatementFinished;
        statementRoot.GetComponent<UIScrollView>().onDragFinished -= OnDragFinished;
        page = 1;

        AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }

    /// <summary>
    /// Grouping is on by default for 3 or more stars and off below that, which overrides any
    /// earlier toggle.
    /// </summary>
    public override void Init()
    {
        base.Init();
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000);
        }
        BugHandler.SetCurrentPosition("Tresorerie");
        loading = true;
        AM.API.Finance.OnFinanceStatementFinished += AM_API_Finance_OnFinanceStatementFinished;

        if (API_AM_Info.NbStars >= 3)
        {
            GroupObject.transform.Find("Toggle").GetComponent<UISprite>().spriteName = "coche_rempli";
            areFlightsGrouped = "true";
        }
        else
        {
            GroupObject.transform.Find("Toggle").GetComponent<UISprite>().spriteName = "coche_vide";
            areFlightsGrouped = "false";
        }
        AM.API.Finance.RequestStatement(period, areFlightsGrouped, page);
        // Removing before adding keeps a single drag handler if this runs again without Close.
        statementRoot.GetComponent<UIScrollView>().onDragFinished -= OnDragFinished;
        statementRoot.GetComponent<UIScrollView>().onDragFinished += OnDragFinished;

        Statements = new List<GameObject>();

        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

    /// <summary>
    /// Works like Init, but it only forces grouping off below 3 stars, so with 3 or more the
    /// current toggle is kept. It starts HamburgerMenu's WaitBeforeAutoOpen, so that component must
    /// be on the same GameObject.
    /// </summary>
    public void RefreshFinanceStatements()
    {
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000);
        }
        BugHandler.SetCurrentPosition("Tresorerie");
        loading = true;

        HamburgerMenu hamburger = GetComponent<HamburgerMenu>();
        StartCoroutine(hamburger.WaitBeforeAutoOpen());

        // OnDragFinished removes this handler before calling here, so adding it again leaves one
        // subscription.
        AM.API.Finance.OnFinanceStatementFinished += AM_API_Finance_OnFinanceStatementFinished;
        if (API_AM_Info.NbStars < 3)
        {
            GroupObject.transform.Find("Toggle").GetComponent<UISprite>().spriteName = "coche_vide";
            areFlightsGrouped = "false";
        }
        AM.API.Finance.RequestStatement(period, areFlightsGrouped, page);
        statementRoot.GetComponent<UIScrollView>().onDragFinished -= OnDragFinished;
        statementRoot.GetComponent<UIScrollView>().onDragFinished += OnDragFinished;

        Statements = new List<GameObject>();

        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

    /// <summary>
    /// Hands the error handler the request kind plus the current page, period and grouping.
    /// </summary>
    void HandleOnBadConnection()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable errorData = new Hashtable();
        errorData.Add("Request", "Statement");
        errorData.Add("page", page);
        errorData.Add("period", period);
        errorData.Add("areFlightsGrouped", areFlightsGrouped);

        errorHandler.OpenError(errorData);
    }

    /// <summary>
    /// Acts only while the SpringPanel is enabled. A spring target above the content by more than
    /// 100 units (HD) or 50 units triggers a reload from page 1; e.g. target.y 180 against
    /// localPosition.y 100 gives 80, which reloads on standard but not on HD.
    /// </summary>
    void OnDragFinished()
    {
        if (statementRoot.GetComponent<SpringPanel>().enabled)
        {
            if (statementRoot.GetComponent<SpringPanel>().target.y > statementRoot.transform.localPosition.y)
            {
                if (statementRoot.GetComponent<SpringPanel>().target.y - statementRoot.transform.localPosition.y > (AMTools.isHD ? 100 : 50))
                {
                    CleanStatements();
                    page = 1;
                    ErrorLabel.text = string.Empty;
                    AM.API.Finance.OnFinanceStatementFinished -= AM_API_Finance_OnFinanceStatementFinished;
                    RefreshFinanceStatements();
                }
            }
            // A target below the content loads the next page, but only when no spinner exists and
            // page is below pageCount; e.g. on page 2 of 3 it requests page 3, and on page 3 of 3
            // it does nothing.
            if (statementRoot.GetComponent<SpringPanel>().target.y < statementRoot.transform.localPosition.y && _indicator == null && page < pageCount)
            {
                Debug.Log("Loading next Statements");
                page++;
                AM.API.Finance.RequestStatement(period, areFlightsGrouped, page);
                statementRoot.GetComponent<SpringPanel>().enabled = false;
                _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1, 11000);
            }
        }
    }

    void CleanStatements()
    {
        for (int i = 0; i < Statements.Count; i++)
        {
            DestroyImmediate(Statements[i]);
        }
        Debug.Log("Clean Statements");
        Statements.Clear();
    }

    /// <summary>
    /// Status 1 means success. New rows are appended after the existing ones, so each next page
    /// adds to the list.
    /// </summary>
    void AM_API_Finance_OnFinanceStatementFinished(StatementPeriode statementPeriode)
    {
        myStatement = statementPeriode;
        if (statementPeriode.status == 1)
        {
            pageCount = statementPeriode.paging.pageCount;
            if (statementPeriode.statements.Length > 0)
            {
                ErrorLabel.text = string.Empty;

                //Creation Statements Chaque Ligne
                for (int i = 0; i < statementPeriode.statements.Length; i++)
                {

                    GameObject statementObject = NGUITools.AddChild(statementGrid.gameObject, prefabStatement);
                    Statement statementComponent = statementObject.GetComponent<Statement>();
                    // The flag is true for even indices, counted from 0 within this reply, so the
                    // first row of each page gets true.
                    statementComponent.Init(i % 2 == 0, statementPeriode.statements[i]);
                    // Separation Age
                    if (i < statementPeriode.statements.Length - 1)
                    {
                        // A separator goes under row i when statement i+1 falls on a different day
                        // of the month, e.g. the 14th followed by the 13th; the last row of a
                        // reply never gets one.
                        System.DateTime currentStatementDate = AMTools.GetDateTime(statementPeriode.statements[i].date);
                        System.DateTime nextStatementDate = AMTools.GetDateTime(statementPeriode.statements[i + 1].date);
                        if (currentStatementDate.Day != nextStatementDate.Day)
                        {
                            GameObject divSeparation = NGUITools.AddChild(statementObject, daySeparationPrefab);
                            UIAnchor myAnchor = divSeparation.GetComponent<UIAnchor>();
                            UIStretch myStretch = divSeparation.GetComponent<UIStretch>();
                            myAnchor.container = statementObject;
                            myAnchor.enabled = true;
                            myStretch.container = statementObject;
                            myStretch.enabled = true;
                        }
                    }

                    Statements.Add(statementObject);

                }

                Debug.Log("Statement Count:" + Statements.Count);

                // Caps the list: at 90 or more rows the 30 oldest are destroyed; e.g. 60 kept plus
                // 30 new gives 90, which is trimmed back to 60.
                if (Statements.Count >= 90)
                {
                    for (int i = 0; i < 30; i++)
                    {
                        DestroyImmediate(Statements[i]);
                    }
                    Statements.RemoveRange(0, 30);
                    statementGrid.Reposition();
                    StartCoroutine(RepositionScrollView());
                }
                else
                {
                    statementGrid.Reposition();
                }
            }
            else
            {
                // A successful reply that holds no statements.
                ErrorLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupTreso/Error1");
            }
        }
        else
        {
            ErrorLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupTreso/Error2");
        }
        // The spinner's parent is removed whatever the outcome.
        if (_indicator)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// After two end-of-frame waits, turns the spring off and moves the content by -30 cell heights
    /// to match the 30 rows removed; e.g. a cellHeight of 40 moves it by -1200.
    /// </summary>
    IEnumerator RepositionScrollView()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        statementRoot.GetComponent<SpringPanel>().enabled = false;
        statementRoot.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, statementGrid.GetComponent<UIGrid>().cellHeight * -30));
    }

    /// <summary>
    /// "today", "yesterday" or "all" turns that button blue and the other two black, setting both
    /// the sprite colour and UIButton's default colour; any other value changes no colours but is
    /// still sent as the period.
    /// </summary>
    public void ChangeDayType(string type)
    {
        statementRoot.GetComponent<UIScrollView>().ResetPosition();
        period = type;
        switch (period)
        {
            case "today":
                TodayObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                TodayObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                YesterdayObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                YesterdayObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                AllObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                AllObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                break;
            case "yesterday":
                TodayObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                TodayObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                YesterdayObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                YesterdayObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                AllObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                AllObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                break;
            case "all":
                TodayObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                TodayObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                YesterdayObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                YesterdayObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                AllObject.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                AllObject.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                break;
        }
        CleanStatements();
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1, 11000);
        }
        page = 1;
        AM.API.Finance.RequestStatement(period, areFlightsGrouped, page);
    }

    public void ChangeGroupMode()
    {
        statementRoot.GetComponent<UIScrollView>().ResetPosition();
        // "false" becomes "true" with the filled tick, and any other value becomes "false".
        if (areFlightsGrouped == "false")
        {
            GroupObject.transform.Find("Toggle").GetComponent<UISprite>().spriteName = "coche_rempli";
            areFlightsGrouped = "true";
        }
        else
        {
            GroupObject.transform.Find("Toggle").GetComponent<UISprite>().spriteName = "coche_vide";
            areFlightsGrouped = "false";
        }

        CleanStatements();
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1, 11000);
        }
        page = 1;
        AM.API.Finance.RequestStatement(period, areFlightsGrouped, page);
    }
}
