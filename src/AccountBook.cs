/*
 * Shows an accounting popup with either a history or a forecast of finances, by day, week or
 * month. The footer's parameter event or the page buttons pick the parameters and the page, and
 * LoadAccounting then shows cached data or asks the finance API. OnAccountingRequestFinished
 * parses the reply, caches it and hands it to ProcessData. ProcessData fills the labels and date
 * headers, then grows or hides pooled row elements. Each page displays only the columns whose date
 * offsets are listed for that page and type.
 */
using APIJSON.USER;
using APIJSON.FINANCES;
using FullScreenLoader;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AccountBook : AMPopupStandard
{
    #region Constants
    private const string HistoryType = "history";
    private const string DailyParameter = "daily";
    private const string WeeklyParameter = "weekly";
    private const string MonthlyParameter = "monthly";
    private const string HistoryTitleKey = "Popup/PopupAccountBook/Historique";
    private const string ForecastTitleKey = "Popup/PopupAccountBook/Prevision";
    private const string DailyKey = "Popup/PopupAccountBook/Entete/Daily2";
    private const string MonthlyKey = "Popup/PopupAccountBook/Entete/Monthly2";
    private const string WeeklyKey = "Popup/PopupAccountBook/Entete/Weekly2";
    /// <summary>
    /// Pages run from 0 to this index, one page for each row of the two offset tables.
    /// </summary>
    private const int LastPageIndex = 2;
    private const string DefaultType = HistoryType;
    private const string DefaultParameter = DailyParameter;
    #endregion Constants

    #region Ui
    [SerializeField, Header("Grid")]
    private UIScrollViewLinker _scrollviews;
    [SerializeField]
    private GameObject _leftElementPrefab;
    [SerializeField]
    private UIGrid _leftGrid;
    [SerializeField]
    private GameObject _middleElementPrefab;
    [SerializeField]
    private UIGrid _middleGrid;
    [SerializeField, Header("Date")]
    private UILabel[] _dates;
    [SerializeField]
    public UILabel[] _dateSpriteLabels;
    [SerializeField]
    public GameObject[] _dateParents;
    [SerializeField, Header("Buttons")]
    private GameObject _nextButtonObject;
    [SerializeField]
    private GameObject _prevButtonObject;
    [SerializeField, Header("Balance")]
    private UILabel _balanceLeft;
    [SerializeField]
    private AccountBookMiddleElement _balance;
    [SerializeField]
    private UILabel _product;
    [SerializeField]
    private UILabel _costs;
    #endregion Ui

    #region Fields
    /// <summary>
    /// A parameter set is requested from the server only when no equal key is already in this
    /// cache, so later page changes and returns to earlier parameters reuse stored data.
    /// </summary>
    private Dictionary<AccountBookData.RequestParameters, AccountBookData> _accountDataCache;
    private AccountBookData _accountBookData;
    private List<AccountBookLeftElement> _leftElements;
    private List<AccountBookMiddleElement> _middleElements;
    #endregion Fields

    #region Properties
    private bool IsHistory => _accountBookData.Parameters.typeAccounting.Equals(HistoryType);
    /// <summary>
    /// Picks the offset row for the current page, so _page must stay between 0 and LastPageIndex.
    /// </summary>
    private int[] CurrentDateOffsets => IsHistory ? _historyDateOffsetsPerPage[_page] : _forecastDateOffsetsPerPage[_page];
    #endregion Properties

    /// <summary>
    /// Each number indexes into the full value lists, so every list needs at least seven entries.
    /// For history, page 0 holds only the oldest offset 6 and page 2 holds the newest three, ending
    /// with offset 0.
    /// </summary>
    private readonly int[][] _historyDateOffsetsPerPage = new int[][]
    {
        new int[]{ 6 },
        new int[]{ 5, 4, 3 },
        new int[]{ 2, 1, 0 }
    };
    /// <summary>
    /// Forecast pages run the other way: page 0 starts at offset 0 and page 2 holds only offset 6.
    /// </summary>
    private readonly int[][] _forecastDateOffsetsPerPage = new int[][]
    {
        new int[]{ 0, 1, 2 },
        new int[]{ 3, 4, 5 },
        new int[]{ 6 }
    };

    /// <summary>
    /// Starts on the last page, which holds the newest offsets for the default history type.
    /// </summary>
    private int _page = 2;
    #region UnityCallback
    public override void Init()
    {
        base.Init();
        _accountDataCache = new Dictionary<AccountBookData.RequestParameters, AccountBookData>();
        _accountBookData = new AccountBookData(DefaultType, DefaultParameter);

        AM.SendEvent("OpenAccounting", -1f);

        // With _page at 2 this hides the next button and shows the previous one before any data
        // arrives.
        RefreshNavigationButtons();
        LoadAccounting();
    }

    protected override void SetFooter()
    {
        footerStyle = "account_book";
        base.SetFooter();
        InitFooterListener();
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        InitFooterListener();
    }

    private void InitFooterListener()
    {
        FooterSelectAccountBookParametersButton.OnAccountBookParametersChanged += OnAccountBookParametersChanged;
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Finance.OnAccountingRequestFinished -= OnAccountingRequestFinished;
        FooterSelectAccountBookParametersButton.OnAccountBookParametersChanged -= OnAccountBookParametersChanged;
    }
    #endregion UnityCallback

    #region DataRetreiving
    private void LoadAccounting()
    {
        // Removing the handler first keeps repeated loads from stacking subscriptions, and a cache
        // hit leaves no handler attached.
        AM.API.Finance.OnAccountingRequestFinished -= OnAccountingRequestFinished;
        if (!_accountDataCache.ContainsKey(_accountBookData.Parameters))
        {
            AM.API.Finance.OnAccountingRequestFinished += OnAccountingRequestFinished;
            StartAccountingRequest();
            // The retry action reissues the same request with whatever parameters are current when
            // it runs.
            SetRetryAction(StartAccountingRequest);
        }
        else
        {
            // A cache hit redraws at once without a loader or a network call. Page changes only
            // re-slice data that is already stored.
            ProcessData(_accountDataCache[_accountBookData.Parameters]);
        }
    }

    private void StartAccountingRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Finance.RequestAccounting(_accountBookData.Parameters.typeAccounting, _accountBookData.Parameters.periodAccounting);
    }

    private void OnAccountingRequestFinished(LitJson.JsonData json, string jsonString)
    {
        AccountingBookResult accountingBook = JsonUtility.FromJson<AccountingBookResult>(jsonString);
        AM.API.Finance.OnAccountingRequestFinished -= OnAccountingRequestFinished;
        // A non-zero status is treated as success here. Zero goes to the error branch.
        if (accountingBook.status != 0)
        {
            // Forecast value arrays are reversed in place before caching, so each fetch reverses
            // them once. For example, [a, b, c] becomes [c, b, a].
            if (!IsHistory)
            {
                foreach (AccountingOverPeriod periodAccounting in accountingBook.accounting)
                {
                    if (!periodAccounting.values.IsNullEmpty())
                    {
                        System.Array.Reverse(periodAccounting.values);
                    }
                }
            }
            if (!_accountDataCache.ContainsKey(_accountBookData.Parameters))
            {
                // The cached value is the same _accountBookData instance that Init fills on the
                // next line, so the cache entry and the current data are one object.
                _accountDataCache.Add(_accountBookData.Parameters, _accountBookData);
            }
            _accountBookData.Init(accountingBook);
            ProcessData(_accountBookData);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            ErrorPopup.DisplayErrorFromServer(accountingBook);
            ErrorPopup.Instance.AddActionOnClose(() =>
            {
                // If nothing was ever loaded, closing the error also closes the popup, because
                // there is no data to show.
                if (_accountDataCache.Keys.Count == 0)
                {
                    AMPopupManager.ClosePopup();
                }
            });
        }
    }

    /// <summary>
    /// Texts, dates and rows are refreshed first. The grids are then repositioned and the scroll
    /// views reset so the rows that were just shown or hidden lay out again. The loader is ended
    /// last.
    /// </summary>
    private void ProcessData(AccountBookData data)
    {
        RefreshCharges(data);
        RefreshProducts(data);
        RefreshDates();
        RefreshBalances(data.Balances);
        UpdateLeftElements(data.Translations);
        UpdateMiddleElements(data.Values);
        _leftGrid.Reposition();
        _middleGrid.Reposition();
        _scrollviews.FirstScrollView.ResetPosition();
        _scrollviews.SecondScrollView.ResetPosition();
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
    }

    /// <summary>
    /// Nothing here checks bounds. The page stays in range only because RefreshNavigationButtons
    /// hides the buttons at page 0 and at LastPageIndex.
    /// </summary>
    public void NextPage()
    {
        _page++;
        RefreshNavigationButtons();
        LoadAccounting();
    }

    public void PreviousPage()
    {
        _page--;
        RefreshNavigationButtons();
        LoadAccounting();
    }

    private void RefreshNavigationButtons()
    {
        _nextButtonObject.SetActive(_page < LastPageIndex);
        _prevButtonObject.SetActive(_page > 0);
    }

    /// <summary>
    /// A new parameter set starts on the page with the newest offsets: page 2 (offsets 2, 1, 0) for
    /// history and page 0 (offsets 0, 1, 2) for forecast.
    /// </summary>
    private void OnAccountBookParametersChanged(string type, string period)
    {
        _accountBookData = new AccountBookData(type, period);
        HeaderMenuInfo.HeaderTitleTranslationKey = IsHistory ? HistoryTitleKey : ForecastTitleKey;
        HeaderMenuInfo.ApplyHeader();
        _page = IsHistory ? 2 : 0;
        RefreshNavigationButtons();
        LoadAccounting();
    }
    #endregion DataRetreiving

    #region DataProcessing & UI Updating
    /// <summary>
    /// Row elements are only ever added, never destroyed. When a result has fewer rows,
    /// RefreshMiddleElements hides the extra ones.
    /// </summary>
    private void UpdateMiddleElements(List<List<long>> values)
    {
        int nValues = values.Count;
        if (_middleElements.IsNullEmpty())
        {
            InitMiddleElements(nValues);
        }
        else if (nValues > _middleElements.Count)
        {
            int nMissing = nValues - _middleElements.Count;
            for (int missingIndex = 0; missingIndex < nMissing; missingIndex++)
            {
                AddMiddleLineElement();
            }
        }
        RefreshMiddleElements(values);
    }

    private void RefreshMiddleElements(List<List<long>> values)
    {
        int nValues = values.Count;

        for (int index = 0; index < _middleElements.Count; index++)
        {
            if (index < nValues)
            {
                List<long> totalValues = values[index];
                // Takes the columns for this page. For example, history page 1 takes
                // totalValues[5], [4] and [3] in that order.
                List<long> visibleElements = CurrentDateOffsets.Select(offset => totalValues[offset]).ToList();
                _middleElements[index].Show(true);
                // The even-index flag gives alternating rows a different style. Left and middle
                // rows use the same parity, so their styles match.
                _middleElements[index].Init(visibleElements, index % 2 == 0, IsHistory);
            }
            else
            {
                _middleElements[index].Show(false);
            }
        }
    }

    private void InitMiddleElements(int nElements)
    {
        _middleElements = new List<AccountBookMiddleElement>();
        for (int index = 0; index < nElements; index++)
        {
            AddMiddleLineElement();
        }
    }

    private void AddMiddleLineElement()
    {
        GameObject element = NGUITools.AddChild(_middleGrid.gameObject, _middleElementPrefab);
        _middleElements.Add(element.GetComponent<AccountBookMiddleElement>());
    }

    private void UpdateLeftElements(List<string> translations)
    {
        int nTranslations = translations.Count;
        // Left rows follow the same grow-and-hide pooling as the middle rows.
        if (_leftElements.IsNullEmpty())
        {
            InitLeftElements(translations.Count);
        }
        else if (nTranslations > _leftElements.Count)
        {
            int nMissing = nTranslations - _leftElements.Count;
            for (int missingIndex = 0; missingIndex < nMissing; missingIndex++)
            {
                AddLeftLineElement();
            }
        }
        RefreshLeftElements(translations);
    }

    private void RefreshLeftElements(List<string> translations)
    {
        int nTranslations = translations.Count;
        for (int index = 0; index < _leftElements.Count; index++)
        {
            if (index < nTranslations)
            {
                _leftElements[index].Init(translations[index], index % 2 == 0);
                _leftElements[index].Show(true);
            }
            else
            {
                _leftElements[index].Show(false);
            }
        }
    }

    private void InitLeftElements(int nElements)
    {
        _leftElements = new List<AccountBookLeftElement>();
        for (int index = 0; index < nElements; index++)
        {
            AddLeftLineElement();
        }
    }

    private void AddLeftLineElement()
    {
        GameObject element = NGUITools.AddChild(_leftGrid.gameObject, _leftElementPrefab);
        _leftElements.Add(element.GetComponent<AccountBookLeftElement>());
    }

    private void RefreshCharges(AccountBookData data)
    {
        _costs.text = data.Charges;
    }

    private void RefreshProducts(AccountBookData data)
    {
        _product.text = data.Products;
    }

    private void RefreshBalances(List<long> balanceList)
    {
        // When there are no balances, both balance widgets are hidden instead of being filled.
        if (balanceList.IsNullEmpty())
        {
            _balanceLeft.gameObject.SetActive(false);
            _balance.gameObject.SetActive(false);
        }
        else
        {
            _balanceLeft.gameObject.SetActive(true);
            _balance.gameObject.SetActive(true);
            // Balances are sliced with the same page offsets as the value rows, so the columns
            // line up under the dates.
            List<long> visibleBalances = CurrentDateOffsets.Select(index => balanceList[index]).ToList();
            _balance.Init(visibleBalances, IsHistory);
        }
    }

    private void RefreshDates()
    {
        int nDates = _dates.Length;
        for (int index = 0; index < nDates; index++)
        {
            // When a history page has fewer offsets than there are labels, the labels are filled
            // from the end. With three labels and page 0, index 0 writes label 2, so the single
            // date sits in the last slot. Forecast page 2 instead uses label 0.
            int dateIndex = IsHistory && CurrentDateOffsets.Length < nDates ? nDates - index - 1 : index;
            System.DateTime currentDate = AuthenticatedUser.Instance.GetInGameDateTime();
            // English uses month first and every other language uses day first.
            string format = LocalizationHelper.IsEnglish() ? "MM/dd/yyyy" : "dd/MM/yyyy";
            if (index < CurrentDateOffsets.Length)
            {
                _dateParents[dateIndex].SetActive(true);
                // Both the date and its relative label come from the same offset, so they describe
                // the same column.
                _dates[dateIndex].text = GetDate(currentDate, CurrentDateOffsets[index], _accountBookData.Parameters.periodAccounting, format);
                _dateSpriteLabels[dateIndex].text = GetDateSpriteText(CurrentDateOffsets[index], _accountBookData.Parameters.periodAccounting);
            }
            else
            {
                _dateParents[dateIndex].SetActive(false);
                // Hidden slots also have their text cleared, so no stale date remains.
                _dates[dateIndex].text = "";
            }
        }
    }

    /// <summary>
    /// Offsets count backward for history and forward for forecast. For example, weekly history
    /// with offset 3 gives AddDays(-21), and monthly forecast with offset 2 gives AddMonths(2). An
    /// unrecognised period returns the current date unchanged.
    /// </summary>
    private string GetDate(System.DateTime currentDate, int offset, string periodAccounting, string format)
    {
        System.DateTime dateTime = currentDate;
        int date = IsHistory ? -offset : offset;
        switch (periodAccounting)
        {
            case DailyParameter:
                dateTime = currentDate.AddDays(date);
                break;

            case WeeklyParameter:
                dateTime = currentDate.AddDays(date * 7);
                break;

            case MonthlyParameter:
                dateTime = currentDate.AddMonths(date);
                break;
        }

        return dateTime.ToString(format);
    }

    /// <summary>
    /// Builds the translated period label followed by a signed offset. For example, daily history
    /// with offset 2 gives the daily term plus "-2", and offset 0 gets no sign. An unrecognised
    /// period yields only the sign and the number.
    /// </summary>
    private string GetDateSpriteText(int offset, string periodAccounting)
    {
        string periodText = "";
        string symbol = offset == 0 ? "" : IsHistory ? "-" : "+";
        switch (periodAccounting)
        {
            case DailyParameter:
                periodText += LocalizationManager.GetTermTranslation(DailyKey);
                break;

            case WeeklyParameter:
                periodText += LocalizationManager.GetTermTranslation(WeeklyKey);
                break;

            case MonthlyParameter:
                periodText += LocalizationManager.GetTermTranslation(MonthlyKey);
                break;
        }
        periodText += symbol;
        periodText += offset;
        return periodText;
    }
    #endregion DataProcessing & UI Updating
}
