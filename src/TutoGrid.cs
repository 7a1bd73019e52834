using Helper;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class TutoGrid<TElement, TJson> : ATutoElement where TElement : PurchaseGridElement<TJson>
{
    [SerializeField]
    private GridWithScrollView _grid;
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    protected ConfirmationPopup _buyPopup;

    [SerializeField]
    private UIPanel _root;

    protected bool hasPurchased;

    [SerializeField]
    protected GameObject warning;

    private int _popupStep;
    public override void Init()
    {
        base.Init();
        _popupStep = TutoManager.Instance._currentStep;
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
    }

    /// <summary>
    /// Create a ui element for the given json
    /// </summary>
    protected void CreateItem(TJson source, int index)
    {
        KeyValuePair<TElement, GameObject> tmp = _grid.AddGameObject<TElement>(prefab);
        tmp.Value.name = index.ToString();
        TElement entry = tmp.Key;
        entries.Add(entry);
        entry.Init(source, _myManager._countryFlag);
        entry.PurchaseButton.onClick.Add(new EventDelegate(() => OpenConfirmationPopup(entry)));
    }

    protected void UpdateGrid()
    {
        _grid.G_Grid.onReposition += ShowItemsAfterLoading;
        _grid.SetSortingMode(UIGrid.Sorting.Custom);
        _grid.SetCustomSorting(SortRule);
        _grid.ResetPosition();
        _grid.Sort();
    }
    /// <summary>
    /// Compare two entries corresponding to the number given before sorting
    /// </summary>
    private int SortRule(Transform x, Transform y)
    {
        if (int.Parse(x.name) > int.Parse(y.name))
            return 1;
        else
            return -1;
    }
    /// <summary>
    /// Show all items for a better graphical experience
    /// </summary>
    private void ShowItemsAfterLoading()
    {
        foreach (TElement entry in entries)
            entry.EndLoading();
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    public override void Advance()
    {
        RewardPopupManager.CloseBigReward();
        _myManager.GoToNextSlide(true, true);
    }

    /// <summary>
    /// Fill and open pop up for purchase confirmation
    /// </summary>
    private void OpenConfirmationPopup(TElement entry)
    {
        _buyPopup.ContentUILabel.text = LocalizationManager.GetTermTranslation("BaseTranslation/PurchaseConfirmation").Replace("#NAME", entry.title);
        _buyPopup.SetAction1(() => RequestBuyFromEntry(entry.Source));
        _buyPopup.SetAction2(_buyPopup.Close);
        _buyPopup.Open();
    }
    /// <summary>
    /// Closes the currently displayed popup if it is the pop up for purchase confirmation only else it skips to the Tuto page id
    /// </summary>
    public override void ReturnButtonUse()
    {
        if (_buyPopup.IsOpen())
        {
            _buyPopup.Close();
        }
        else if (!hasPurchased)
        {
            AMPopupManager.CloseTutoPopup();
            TutoManager.Instance.SetStep(_popupStep - 1);
        }
    }


    /// <summary>
    /// Setup footer to match what is needed(its a method because different tutos might want to behave differently)
    /// </summary>
    protected override void SetFooter()
    {
       
        tutoFooterStyle = "default";
        base.SetFooter();
    }

    /// <summary>
    /// Request server to do something based on the entry preperform
    /// </summary>
    /// <param name="source"></param>
    protected virtual void RequestBuyFromEntry(TJson source)
    {
        CloseConfirmationPopup();
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
    }
    /// <summary>
    /// Close the pop up for confirmation
    /// </summary>
    private void CloseConfirmationPopup()
    {
        _buyPopup.Close();
    }

    protected void HidePopup()
    {
        _root.alpha = 0;
    }

    protected List<TElement> entries = new List<TElement>();

    public override void SetSophia()
    {
    }
}
