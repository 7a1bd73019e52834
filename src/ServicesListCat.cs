/*
 * Services category page. Display reads the category, the characteristic lists and a service id
 * from the parameters, sets the header title key, runs the base display, then fills the list
 * elements and the characteristic panel. The list is filled one element per frame behind a
 * full-screen loader. The grid is then laid out and the scroll bar moved to the requested service.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using APIJSON.SERVICES_3_0;
using UnityEngine;
using static ServicesConstants;

public class ServicesListCat : AMPopupCat
{
    private const string PartnershipTitle           = "Popup/ServicesPopup/Partnership/Title";
    private const string InfrastructureTitle        = "Popup/ServicesPopup/Infrastructure/Title";
    private const string OnBoardServicesTitle       = "Popup/ServicesPopup/OnBoardServices/Title";
    private const string AirportServicesTitle       = "Popup/ServicesPopup/AirportServices/Title";
    private const string InternalManagementTitle    = "Popup/ServicesPopup/InternalManagement/Title";
    private const string CommercialSupportTitle     = "Popup/ServicesPopup/CommercialSupport/Title";

    #region Unity inspector fields

    [Header("List display")]

    [SerializeField] private List<ServicesListElement> _listElements = null;

    [SerializeField] private UIGrid _grid = null;

    [SerializeField] private UIScrollView _scrollView = null;

    [SerializeField] private UIScrollBar _scrollBar = null;

    [Header("Bonus")]

    [SerializeField] private ServicesCaractBonusListDisplay _caractBonusListDisplay = null;

    #endregion

    #region Fields

    private ServiceCategory _serviceCategory;

    private CaracFull[] _totalCaracList;

    private Carac[] _servicesCaracList;
    
    /// <summary>
    /// Counts the elements assigned in the inspector, not the category's services; the loops below
    /// index serviceList with it.
    /// </summary>
    private int NServiceElements
    {
        get { return _listElements.Count; }
    }

    private int _serviceIdToScrollOn;

    #endregion

    #region Public methods

    public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
        // catParams must hold these four keys with these types; "serviceId" is unboxed to int, and
        // 0 means no particular service.
        _serviceCategory = (ServiceCategory) catParams["serviceCategory"];
        _totalCaracList = (CaracFull[]) catParams["totalCaracFullList"];
        _servicesCaracList = (Carac[]) catParams["servicesCaracList"];
        _serviceIdToScrollOn = (int) catParams["serviceId"];
        UpdatePopupTitleTranslationKey();
        var result = base.Display(parent, catParams, withLoading);
        InitGrid();
        InitCaractPanel();
        return result;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Force the top menu popup translation key
    /// </summary>
    private void UpdatePopupTitleTranslationKey()
    {
        // A category id outside the six known ones yields an empty key.
        HeaderMenuInfo.HeaderTitleTranslationKey = GetTitleTranslationKey(_serviceCategory.id);
    }
    
    private void InitGrid()
    {
        StartCoroutine(InitServiceCategories());
    }

    private void InitCaractPanel()
    {
        _caractBonusListDisplay.Init(_totalCaracList);
    }

    private IEnumerator UpdateGridPosition()
    {
        // Bounds are refreshed one frame after Reposition, then the view is clamped and reset
        // before the scroll bar is moved.
        _grid.Reposition();
        yield return null;
        _scrollView.InvalidateBounds();
        _scrollView.RestrictWithinBounds(true);
        _scrollView.ResetPosition();
        var serviceIndex = GetServiceToScrollOnIndex(_serviceIdToScrollOn);
        InitScrollPosition(serviceIndex);
    }
    
    private IEnumerator InitServiceCategories()
    {
        // Each element is initialised on its own frame; serviceList must have at least as many
        // entries as there are list elements.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        for (var i = 0; i < NServiceElements; i++)
        {
            _listElements[i].Show(true);
            _listElements[i].Init(_serviceCategory.serviceList[i], _servicesCaracList, _serviceCategory.id);
            yield return null;
        }
        StartCoroutine(UpdateGridPosition());
        // The loader ends as soon as the layout coroutine starts: that coroutine's Reposition runs
        // at once and the rest runs a frame later.
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    private string GetTitleTranslationKey(int categoryId)
    {
        switch (categoryId)
        {
            case (int)ServiceCategoryId.Partnership :
                return PartnershipTitle;
            case (int)ServiceCategoryId.Infrastructure :
                return InfrastructureTitle;
            case (int)ServiceCategoryId.OnBoardServices :
                return OnBoardServicesTitle;
            case (int)ServiceCategoryId.AirportServices :
                return AirportServicesTitle;
            case (int)ServiceCategoryId.InternalManagement :
                return InternalManagementTitle;
            case (int)ServiceCategoryId.CommercialSupport :
                return CommercialSupportTitle;
            default:
                return "";
        }
    }

    private int GetServiceToScrollOnIndex(int serviceId)
    {
        // Both zero and an id not found in the list select the first element.
        if (serviceId == 0)
            return 0;

        for (var i = 0; i < NServiceElements; i++)
        {
            if (_serviceCategory.serviceList[i].id == serviceId)
                return i;
        }

        return 0;
    }

    private void InitScrollPosition(int serviceIndex)
    {
        if (serviceIndex <= 0 || serviceIndex >= NServiceElements)
            serviceIndex = 0;
        // The index maps linearly onto the bar's 0 to 1 range: with 5 elements, index 2 gives 2 /
        // 4 = 0.5, and the last index gives 1.
        _scrollBar.Set(serviceIndex / (NServiceElements - 1.0f));
    }

    #endregion
}
