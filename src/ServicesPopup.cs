/*
 * Runs the services popup and moves between its sub-menus. Opening it chains two server requests.
 * The dashboard request brings the total bonuses and per-category bonus caracs, then the full-tree
 * request brings the carac list and the categories, which are cached by id in static fields. Only
 * after both succeed are the menu buttons wired and the pending sub-menu shown. Home opens the
 * "Home" category with the totals, and every other sub-menu opens the "List" category with that
 * category's data. Cargo sub-menus stay locked for airlines without cargo.
 */
using System.Collections;
using JetBrains.Annotations;
using System.Collections.Generic;
using APIJSON;
using APIJSON.SERVICES_3_0;
using UnityEngine;
using static ServicesConstants;


public class ServicesPopup : AMPopupWithCat
{
	public const string HomeCat = "Home";
	public const string ListCat = "List";

	#region Menu

        private enum SubMenu
        {
            None,
            Home,
            Partnership,
            Infrastructure,
            OnBoardServices,
            AirportServices,
            InternalManagement,
            CommercialSupport
        }

        [Header("Menu")]
        [SerializeField] private MenuButton[] _menuButtons = null;

        [System.Serializable]
        private class MenuButton
        {
            public UIEventTrigger EventTrigger;
            public UIStateSwitcher StateSwitcher;
            public SubMenu SubMenu;
        }

    #endregion

    #region Private fields

    private APIJSON.SERVICES.TotalBonuses _totalBonus;

    private APIJSON.SERVICES.ServiceCategory[] _serviceCategoryListForBonus;

    /// <summary>
    /// Static, so it is shared by every instance and replaced whenever a full-tree response
    /// succeeds.
    /// </summary>
    private static Dictionary<int, ServiceCategory> _serviceCategoryDataCache;
    
    private static Carac[] _servicesCaracList;

    /// <summary>
    /// Target chosen at init but only used in OnAllRequestsFinished, once both responses are in.
    /// </summary>
    private SubMenu _subMenuToGoAfterRequests;

    private int _serviceIdToFocus;

    private SubMenu _currentSubMenu;

    private bool HasCargo
    {
        get { return AirlineInfo.HasCargo; }
    }
    #endregion

    #region Initialization

    public override void Init()
    {
        base.Init();
        // Reset to None so the same-menu guard in GoToSubMenu does not swallow the first
        // navigation.
        _currentSubMenu = SubMenu.None;
        _subMenuToGoAfterRequests = SubMenu.Home;
        InitServerRequests();
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _currentSubMenu = SubMenu.None;
        // The hash must hold "category", "categoryId" and "serviceId". The int casts throw if
        // either id is missing or is not a boxed int.
        var category = hash["category"].ToString();
        var categoryId = (int)hash["categoryId"];
        var serviceId = (int)hash["serviceId"];

        InitServerRequests();

        if (category.Equals(HomeCat))
        {
            _subMenuToGoAfterRequests = SubMenu.Home;
            return;
        }

        // Any category other than Home or List leaves the target at its earlier value.
        if (category.Equals(ListCat))
        {
            _subMenuToGoAfterRequests = GetSubMenuFromCategoryId(categoryId);
            _serviceIdToFocus = serviceId;
        }
    }

    private void InitMenuButtons()
    {
        foreach (var menuButton in _menuButtons)
        {
            // Cleared first so that calling this again does not stack a second click handler on a
            // button.
            menuButton.EventTrigger.onClick.Clear();

            // Locked cargo buttons get no handler, so clicking them navigates nowhere.
            if (!HasCargo && IsCargoMenu(menuButton.SubMenu))
            {
                menuButton.StateSwitcher.SetState(UIStateSwitcher.State.Locked);
                continue;
            }

            // Since C# 5 the foreach variable is fresh on each pass, so each lambda captures its
            // own button.
            EventDelegate.Add(menuButton.EventTrigger.onClick, () => GoToSubMenu(menuButton.SubMenu));
            menuButton.StateSwitcher.SetState(UIStateSwitcher.State.Normal);
        }
    }


    #endregion

    #region Server Requests

    private void InitServerRequests()
    {
        InitRequestServiceDashBoard();
    }

    private void OnAllRequestsFinished()
    {
        InitMenuButtons();
        // Runs after InitMenuButtons; UpdateMenuButtonsState then marks the target button Active.
        GoToSubMenu(_subMenuToGoAfterRequests, _serviceIdToFocus);
    }

    private void InitRequestServiceDashBoard()
    {
        // Subscribes before the request is sent so the response cannot arrive unheard.
        AM.API.Services.OnServicesRequestFinished += OnServicesRequestFinished;
        SetRetryAction(StartServiceDashboardRequest);
        StartServiceDashboardRequest();
    }

    private void StartServiceDashboardRequest()
    {
        // This loader is ended only on a dashboard failure or when the full-tree response arrives.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Services.RequestServices();
    }

    private void OnServicesRequestFinished(SimpleJSON.JSONNode node)
    {
        APIJSON.SERVICES.ServicesDashboardResult json = JsonUtility.FromJson<APIJSON.SERVICES.ServicesDashboardResult>(node.ToString());

        // Stored before the status check, so even a failed response overwrites the earlier totals.
        _totalBonus = json.servicesDashboard.totalBonuses;
        _serviceCategoryListForBonus = json.servicesDashboard.serviceCategoryList;
        // Unsubscribed at once so later dashboard events from other callers do not reach this
        // popup.
        AM.API.Services.OnServicesRequestFinished -= OnServicesRequestFinished;
        // A status of 0 counts as failure: the error popup is shown, and closing it also closes
        // this popup.
        if (json.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(json);
            ErrorPopup.Instance.AddCloseAction(AMPopupManager.ClosePopup);
            return;
        }
        AM.API.Agenda.RequestAgendaEndedObjectives();
        // The full-tree request starts only after a successful dashboard response.
        InitServicesFullTreeRequest();
    }

    private void InitServicesFullTreeRequest()
    {
        AM.API.Services.OnServicesFullTreeRequestFinished += OnServicesFullTreeRequestFinished;
        SetRetryAction(StartServicesFullTreeRequest);
        StartServicesFullTreeRequest();
    }

    private void StartServicesFullTreeRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Services.RequestServicesFullTree();
    }

    private void OnServicesFullTreeRequestFinished(ServicesFullTreeResult servicesFullTreeResult)
    {
        AM.API.Services.OnServicesFullTreeRequestFinished -= OnServicesFullTreeRequestFinished;

        if (servicesFullTreeResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(servicesFullTreeResult);
            ErrorPopup.Instance.AddCloseAction(AMPopupManager.ClosePopup);
            return;
        }
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        _servicesCaracList = servicesFullTreeResult.caracList;
        // A fresh dictionary on each success; Add throws if the server sends two categories with
        // the same id.
        _serviceCategoryDataCache = new Dictionary<int, ServiceCategory>();
        foreach (var category in servicesFullTreeResult.serviceCategory)
        {
            _serviceCategoryDataCache.Add(category.id, category);
        }

        OnAllRequestsFinished();
    }

    private void CleanServicesRequest()
    {
        // Removes both handlers in case the popup closes mid-request; on a plain C# event,
        // removing a handler that is absent does nothing.
        AM.API.Services.OnServicesRequestFinished -= OnServicesRequestFinished;
        AM.API.Services.OnServicesFullTreeRequestFinished -= OnServicesFullTreeRequestFinished;
    }
     
    #endregion

    #region UI

    private void UpdateMenuButtonsState(SubMenu subMenu)
    {
        foreach (var menuButton in _menuButtons)
        {
            UIStateSwitcher.State state;
            // Locked wins over Active, so a cargo menu never shows as selected without cargo.
            if (!HasCargo && IsCargoMenu(menuButton.SubMenu))
                state = UIStateSwitcher.State.Locked;
            else
                state = menuButton.SubMenu == subMenu
                    ? UIStateSwitcher.State.Active
                    : UIStateSwitcher.State.Normal;

            menuButton.StateSwitcher.SetState(state);
        }
    }

    #endregion

    #region Navigation

    private void GoToSubMenu(SubMenu subMenu, int serviceId = 0)
    {
        // Re-clicking the current sub-menu does nothing; serviceId is ignored in that case too.
        if (_currentSubMenu == subMenu)
            return;

        _currentSubMenu = subMenu;
        UpdateMenuButtonsState(subMenu);

        if (subMenu == SubMenu.Home)
        {
            SwitchCatExplicit(HomeCat, true, new Hashtable
            {
                {"totalBonus", _totalBonus}
            });
            return;
        }

        // For sub-menus without a known id, GetCategoryId gives -1, so the category data and carac
        // list come back null.
        var serviceCategory = GetServiceCategoryData(subMenu);
        var categoryId = GetCategoryId(subMenu);
        SwitchCatExplicit(ListCat, true, new Hashtable {
            {"serviceCategory", serviceCategory},
            {"servicesCaracList", _servicesCaracList},
            {"totalCaracFullList", GetCaractListForCategory(categoryId)},
            {"serviceId", serviceId},
        });
    }

    private CaracFull[] GetCaractListForCategory(int categoryId)
    {
        // Linear scan returning the caracs of the first matching id, or null when none match.
        foreach (var serviceCategory in _serviceCategoryListForBonus)
        {
            if (serviceCategory.id == categoryId)
                return Utils.GetCaracFull(serviceCategory.caracList);
        }

        return null;
    }

    private ServiceCategory GetServiceCategoryData(SubMenu subMenu)
    {
        var catId = GetCategoryId(subMenu);
        // On a miss, TryGetValue leaves result at null, so callers get null rather than an
        // exception.
        _serviceCategoryDataCache.TryGetValue(catId, out var result);
        return result;
    }
    
    private static int GetCategoryId(SubMenu subMenu)
    {
        switch (subMenu)
        {
            case SubMenu.Partnership:
                return (int) ServiceCategoryId.Partnership;
            case SubMenu.AirportServices:
                return (int) ServiceCategoryId.AirportServices;
            case SubMenu.CommercialSupport:
                return (int) ServiceCategoryId.CommercialSupport;
            case SubMenu.Infrastructure:
                return (int) ServiceCategoryId.Infrastructure;
            case SubMenu.InternalManagement:
                return (int) ServiceCategoryId.InternalManagement;
            case SubMenu.OnBoardServices:
                return (int) ServiceCategoryId.OnBoardServices;
            default:
                // None and Home have no server category and map to -1.
                return -1;
        }
    }

    private static SubMenu GetSubMenuFromCategoryId(int categoryId)
    {
        switch (categoryId)
        {
            case (int)ServiceCategoryId.Partnership :
                return SubMenu.Partnership;
            case (int)ServiceCategoryId.AirportServices :
                return SubMenu.AirportServices;
            case (int)ServiceCategoryId.CommercialSupport :
                return SubMenu.CommercialSupport;
            case (int)ServiceCategoryId.Infrastructure :
                return SubMenu.Infrastructure;
            case (int)ServiceCategoryId.InternalManagement :
                return SubMenu.InternalManagement;
            case (int)ServiceCategoryId.OnBoardServices :
                return SubMenu.OnBoardServices;
            default:
                // Unknown ids fall back to Home, so an unexpected id opens the home page.
                return SubMenu.Home;
        }
    }

    private static bool IsCargoMenu(SubMenu submenu)
    {
        // These two sub-menus count as cargo and are locked when AirlineInfo.HasCargo is false.
        return submenu == SubMenu.CommercialSupport || submenu == SubMenu.InternalManagement;
    }

    #endregion

    public static void ApplyColorOnCaractValueLabel(UILabel valueLabel, double value, string caracName)
    {
        // Values within 0.001 of zero count as zero. Otherwise the colour is positive when the
        // sign matches the carac's expected sign. With "frais", -2 has Sign -1, which equals -1,
        // giving the positive colour, while +2 gives the negative colour. With "long", 0.0005
        // gives the base colour.
        if (System.Math.Abs(value) < 0.001)
        {
            valueLabel.color = AMColors.BaseColor;
        }
        else if (System.Math.Sign(value) == GetSignCarac(caracName))
            valueLabel.color = AMColors.PositiveNumberColor;
        else
            valueLabel.color = AMColors.NegativeNumberColor;
    }

    private static int GetSignCarac(string caracName)
    {
        // "frais" is the only carac whose expected good sign is negative; every other name expects
        // positive values.
        if (caracName == "frais")
            return -1;
        return 1;
    }

    #region Clean

    protected override void Clean()
    {
        // Handlers are removed before the base cleanup runs.
        CleanServicesRequest();
        base.Clean();
    }

    #endregion

}
