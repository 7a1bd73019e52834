/*
 * Shows the research center popup by chaining three server requests: the research profile, the
 * research trees with their effects, and the services tree. Each step subscribes its handler,
 * registers itself as the retry action, shows the full-screen loader and, on success, starts the
 * next step. If a step fails, an error popup appears whose closing closes this popup. After the
 * last step, the left menu buttons are enabled and the popup opens on Home, or on the tree list
 * holding a research code passed in the params. The loaded data is held in static fields so the
 * static lookup helpers can search it, and LateUpdate keeps the server date moving forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.RESEARCH;
using APIJSON.SERVICES_3_0;
using static AM; // AM is the API root class
using UnityEngine;

public class ResearchCenterPopup : AMPopupWithCat
{
    /// <summary>
    /// Category names handed to SwitchCatExplicit: HomeCat and ListCat back the left-menu
    /// sub-menus, DetailCat is opened by GoToDetailCat and LaboratoryCat by GoToLabCat.
    /// </summary>
    private const string HomeCat = "Home";
    private const string ListCat = "List";
    private const string DetailCat = "ResearchDetails";
    private const string LaboratoryCat = "Laboratory";
    private const string DefaultCat = "Home";
    // Refresh de l'heure IRL toutes les 5 secondes
    private const float IrlTimeRefreshTimeSec = 5;
    private const int CargoStepId = 99;


    /// <summary>
    /// Serialized so the inspector can link each left-menu button to the sub-menu it opens; its
    /// collider stays disabled until every request has finished.
    /// </summary>
    [Serializable]
    private class MenuButton
    {
        public GameObject GameObject;
        public Collider ButtonCollider;
        public SubMenuType subMenuType;

        public UIStateSwitcher StateSwitcher;
    }

    /// <summary>
    /// Only the services tree gives Cheap or Expensive, through GetResearchCategory; the value is
    /// passed on to the detail category.
    /// </summary>
    public enum ResearchCategory
    {
        Cheap,
        Expensive,
        Normal
    }

    /// <summary>
    /// None is the value InitPopup resets to, so the first GoToSubMenu call after opening is never
    /// skipped as a repeat of the current sub-menu.
    /// </summary>
    private enum SubMenuType
    {
        None,
        Home,
        General,
        Services,
        Aircrafts,
        Cargo,
        HumanResources
    }

    [SerializeField, Header("Left Menu")]
    private MenuButton[] _menuButtons;

    /// <summary>
    /// These fields are static so the static helpers below can read the loaded data; InitData
    /// clears the profile and the trees on each opening, while effects and the services tree keep
    /// their old values until a later successful response replaces them.
    /// </summary>
    private static ResearchProfile _researchProfileData;

    private static Dictionary<string, ResearchTree> _researchTrees;

    private static ResearchEffect[] _researchEffects;

    private static ServicesFullTreeResult _servicesFullTree;

    /// <summary>
    /// Server date from the research response; LateUpdate advances it locally between requests.
    /// </summary>
    private DateTime _researchRequestIRLDate;

    // Request vers la page de recherche vient de l'agenda
    private bool _goToListAfterRequest = false;

    /// <summary>
    /// A positive code makes the popup open on the list containing that research once loading ends.
    /// </summary>
    private int _researchCode;

    private static ResearchCenterPopup _instance;

    /// <summary>
    /// Time.time at which LateUpdate next advances the server date.
    /// </summary>
    private float _nextIrlTimeUpdateTime;

    private string _currentCatName;

    /// <summary>
    /// Lets GoToSubMenu ignore a click on the sub-menu already shown.
    /// </summary>
    private SubMenuType _currentSubMenu;

    public static ResearchCenterPopup Instance
    {
        get { return _instance; }
    }
    /// <summary>
    /// Read on each use; without cargo the Cargo button is locked and navigation to it is refused.
    /// </summary>
    private bool HasCargo => AirlineInfo.HasCargo;

    public override void Init()
    {
        base.Init();

        InitPopup();
    }

    /// <summary>
    /// The hash must hold an int under "researchCode", as unboxing throws otherwise; zero or a
    /// negative code keeps the normal opening on Home.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _researchCode = (int)hash["researchCode"];
        if (_researchCode > 0) _goToListAfterRequest = true;

        InitPopup();
    }

    /// <summary>
    /// The order matters: the sub-menu reset and data reset come before the buttons are disabled
    /// and the first request is sent.
    /// </summary>
    private void InitPopup()
    {
        _currentSubMenu = SubMenuType.None;

        InitData();

        InitMenuButtons();

        InitServerRequests();


        AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_rd");

    }

    /// <summary>
    /// Registers this object as the shared instance and schedules the first clock tick five seconds
    /// ahead.
    /// </summary>
    private void InitData()
    {
        _researchProfileData = null;

        _researchTrees = new Dictionary<string, ResearchTree>();

        _nextIrlTimeUpdateTime = Time.time + IrlTimeRefreshTimeSec;

        _instance = this;
    }

    /// <summary>
    /// Initialiser les menus de gauche, avec les ajouts de listeners
    /// </summary>
    private void InitMenuButtons()
    {
        foreach (MenuButton button in _menuButtons)
        {
            // Buttons are disabled and their click lists cleared, so opening the popup again does
            // not stack a second GoToSubMenu handler on each button.
            UIButton uiButton = button.GameObject.GetComponent<UIButton>();

            button.ButtonCollider.enabled = false;
            uiButton.onClick.Clear();
            button.StateSwitcher.SetState(UIStateSwitcher.State.Normal);

            // Switcher de page en cliquant sur un des boutons de gauche
            EventDelegate.Add(uiButton.onClick, () => GoToSubMenu(button.subMenuType));
        }
    }

    /// <summary>
    /// Initialiser les requêtes pour récupérer les informations liées aux recherches et aux effets
    /// </summary>
    private void InitServerRequests()
    {
        InitResearchRequest();
    }

    /// <summary>
    /// Ends the request chain. For example, if the code is found in level "3" of tree "avions",
    /// this opens the Aircrafts list at level 3. A code found in no tree gives an empty pair; its
    /// null slug maps to Home.
    /// </summary>
    private void OnAllServerRequestsFinished()
    {
        CleanRequests();

        EnableMenuButtons();

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0);

        if (_goToListAfterRequest)
        {
            var result = GetTreeSlugAndLevelNumber(_researchCode);
            var treeSlug = result.Key;
            var level = result.Value;
            GoToSubMenu(GetSubMenuFromTreeLabel(treeSlug), level);
            _goToListAfterRequest = false;
        }
        else
        {
            //Popup "normale"
            GoToSubMenu(SubMenuType.Home);
        }
    }

    /// <summary>
    /// Cargo is locked here when the airline has no cargo; the other buttons keep the Normal state
    /// set in InitMenuButtons.
    /// </summary>
    private void EnableMenuButtons()
    {
        foreach (MenuButton button in _menuButtons)
        {
            button.ButtonCollider.enabled = true;

            if (button.subMenuType == SubMenuType.Cargo && !HasCargo)
            {
                button.StateSwitcher.SetState(UIStateSwitcher.State.Locked);
            }
        }
    }

    /// <summary>
    /// First link of the chain; the retry action is replaced at each step, so a retry resends only
    /// the step that is pending.
    /// </summary>
    private void InitResearchRequest()
    {
        AM.API.Research.OnResearchRequestFinished += OnResearchRequestFinished;

        SetRetryAction(RequestResearch);

        RequestResearch();
    }

    private static void RequestResearch()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        API.Research.RequestResearch();
    }

    /// <summary>
    /// A status of 0 means failure. The loader is ended, the server error is shown, and closing
    /// that error closes this popup, which stops the chain. On success the profile and server date
    /// are kept, the tree request starts, and the agenda's ended objectives are requested alongside
    /// it.
    /// </summary>
    private void OnResearchRequestFinished(SimpleJSON.JSONNode json)
    {
        ResearchRequest researchRequest = JsonUtility.FromJson<ResearchRequest>(json.ToString());
        API.Research.OnResearchRequestFinished -= OnResearchRequestFinished;

        if (researchRequest.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0);

            ErrorPopup.DisplayErrorFromServer(researchRequest);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);

            return;
        }

        _researchProfileData = researchRequest.profile;
        _researchRequestIRLDate = researchRequest.GetIrlDateTime();

        InitResearchFullTreeRequest();

        API.Agenda.RequestAgendaEndedObjectives();
    }


    private void InitResearchFullTreeRequest()
    {
        AM.API.Research.OnResearchFullTreeRequestFinished += OnResearchFullTreeRequestFinished;

        SetRetryAction(RequestResearchFullTree);

        RequestResearchFullTree();
    }

    private static void RequestResearchFullTree()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        API.Research.RequestResearchFullTree();
    }

    /// <summary>
    /// Second link: stores the effects and indexes the trees by slug; if two trees share a slug,
    /// only the first is kept. It then starts the services request.
    /// </summary>
    private void OnResearchFullTreeRequestFinished(
        ResearchTreeSlug researchTreeRequest)
    {
        API.Research.OnResearchTreeRequestFinished -= OnResearchFullTreeRequestFinished;

        if (researchTreeRequest.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0);

            ErrorPopup.DisplayErrorFromServer(researchTreeRequest);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);

            return;
        }

        _researchEffects = researchTreeRequest.researchEffects;

        foreach (ResearchTree researchTree in researchTreeRequest.researchTree)
        {
            if (!_researchTrees.ContainsKey(researchTree.slug))
            {
                _researchTrees.Add(researchTree.slug, researchTree);
            }
        }

        InitServicesFullTreeRequest();
    }

    private void InitServicesFullTreeRequest()
    {
        AM.API.Services.OnServicesFullTreeRequestFinished += OnServicesFullTreeRequestFinished;

        SetRetryAction(RequestServicesFullTree);

        RequestServicesFullTree();
    }

    private void RequestServicesFullTree()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        API.Services.RequestServicesFullTree();
    }

    /// <summary>
    /// Last link: on success it stores the services tree and runs the end-of-loading steps.
    /// </summary>
    private void OnServicesFullTreeRequestFinished(ServicesFullTreeResult servicesFullTreeResult)
    {
        API.Services.OnServicesFullTreeRequestFinished -= OnServicesFullTreeRequestFinished;

        if (servicesFullTreeResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0);

            ErrorPopup.DisplayErrorFromServer(servicesFullTreeResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);

            return;
        }

        _servicesFullTree = servicesFullTreeResult;

        OnAllServerRequestsFinished();
    }

    /// <summary>
    /// Removes all three handlers, both when loading ends and when the popup is cleaned, so a
    /// closed popup gets no late callbacks; removing a handler that is not subscribed does nothing.
    /// </summary>
    private void CleanRequests()
    {
        API.Research.OnResearchRequestFinished -= OnResearchRequestFinished;
        API.Research.OnResearchFullTreeRequestFinished -= OnResearchFullTreeRequestFinished;
        API.Services.OnServicesFullTreeRequestFinished -= OnServicesFullTreeRequestFinished;
    }

    /// <summary>
    /// Remplacer le sous-menu (List/Detail)
    /// </summary>
    public override AMPopupCat SwitchCatExplicit(string catName, bool withLoading = true,
        Hashtable hash = null)
    {
        // Records the category name before the base class performs the switch.
        _currentCatName = catName;
        return base.SwitchCatExplicit(catName, withLoading, hash);
    }


    /// <summary>
    /// Finds the tree and level by the item's id; both are null when no loaded tree contains the
    /// item.
    /// </summary>
    public void GoToDetailCat(Item researchItem,
        ResearchCategory researchCategory = ResearchCategory.Normal)
    {
        SwitchCatExplicit(DetailCat, true, new Hashtable
        {
            { "researchItem", researchItem },
            { "researchProfile", _researchProfileData },
            { "requestIRLDate", _researchRequestIRLDate },
            { "researchTree", GetTreeFromResearchItem(researchItem) },
            { "researchLevel", GetLevelFromResearchItem(researchItem) },
            { "servicesFullTree", _servicesFullTree },
            { "researchCategory", researchCategory },
            { "researchEffects", _researchEffects }
        });
    }

    public void GoToLabCat()
    {
        SwitchCatExplicit(LaboratoryCat, true);
    }

    /// <summary>
    /// The Cargo lock takes precedence over the Active state, so a cargo-less airline never sees
    /// Cargo highlighted.
    /// </summary>
    private void UpdateMenuButtonsState(SubMenuType catType)
    {
        foreach (MenuButton button in _menuButtons)
        {
            UIStateSwitcher.State state;
            if (button.subMenuType == SubMenuType.Cargo && !HasCargo)
                state = UIStateSwitcher.State.Locked;
            else
                state = button.subMenuType == catType ? UIStateSwitcher.State.Active : UIStateSwitcher.State.Normal;

            button.StateSwitcher.SetState(state);
        }
    }

    //Switcher de sous page
    private void GoToSubMenu(SubMenuType subMenu, int level = 1)
    {
        // The level is used only by list categories; Home ignores it.
        if (_currentSubMenu == subMenu) return;

        if (subMenu == SubMenuType.Cargo && !HasCargo) return;

        // Button states are updated and the current sub-menu stored before the category switch.
        UpdateMenuButtonsState(subMenu);

        _currentSubMenu = subMenu;

        if (subMenu == SubMenuType.Home)
        {
            SwitchCatExplicit(HomeCat, true, new Hashtable
            {
                { "researchProfile", _researchProfileData },
                { "requestIRLDate", _researchRequestIRLDate },
                { "researchTreeDictionary", _researchTrees },
                { "servicesFullTree", _servicesFullTree },
                { "researchEffects", _researchEffects }
            });
        }
        else
        {
            // The tree for this sub-menu's slug must have been loaded, as the dictionary indexer
            // throws for a missing key.
            SwitchCatExplicit(ListCat, true, new Hashtable
            {
                { "researchTree", _researchTrees[GetTreeLabelFromSubMenuType(subMenu)] },
                { "level", level }
            });
        }
    }

    /// <summary>
    /// Handlers are removed before the base cleanup so no pending request calls back into a cleaned
    /// popup.
    /// </summary>
    protected override void Clean()
    {
        CleanRequests();
        base.Clean();
    }

    /// <summary>
    /// Mirror of GetSubMenuFromTreeLabel; None and Home have no tree and give null.
    /// </summary>
    private static string GetTreeLabelFromSubMenuType(SubMenuType subMenuType)
    {
        switch (subMenuType)
        {
            case SubMenuType.General:
                return "general";
            case SubMenuType.Services:
                return "service";
            case SubMenuType.Aircrafts:
                return "avions";
            case SubMenuType.Cargo:
                return "cargo";
            case SubMenuType.HumanResources:
                return "humanresources";
            default:
                return null;
        }
    }

    /// <summary>
    /// Any unknown slug, including null, falls back to Home.
    /// </summary>
    private static SubMenuType GetSubMenuFromTreeLabel(string treeSlug)
    {
        switch (treeSlug)
        {
            case "general":
                return SubMenuType.General;
            case "service":
                return SubMenuType.Services;
            case "avions":
                return SubMenuType.Aircrafts;
            case "cargo":
                return SubMenuType.Cargo;
            case "humanresources":
                return SubMenuType.HumanResources;
            default:
                return SubMenuType.Home;
        }
    }

    /// <summary>
    /// In the services tree, research-level bonus items are Normal and the others alternate by
    /// index: 0 gives Cheap, 1 Expensive, 2 Cheap. Items in every other tree are Normal.
    /// </summary>
    public static ResearchCategory GetResearchCategory(string researchTreeSlug, Item researchItem, int itemIndex)
    {
        if (researchTreeSlug == "service")
        {
            if (researchItem.isresearchlvlbonus) return ResearchCategory.Normal;

            return itemIndex % 2 != 0 ? ResearchCategory.Expensive : ResearchCategory.Cheap;
        }
        return ResearchCategory.Normal;
    }

    /// <summary>
    /// Returns an empty string, not null, when the item is in no loaded tree.
    /// </summary>
    public static string GetTreeSlugFromResearchItem(Item item)
    {
        ResearchTree treeFromResearchItem = GetTreeFromResearchItem(item);

        if (treeFromResearchItem != null)
        {
            return treeFromResearchItem.slug;
        }
        return "";
    }

    /// <summary>
    /// Linear search over every tree, level and item by id; the first match in the dictionary's
    /// enumeration order wins, and null is returned if none matches.
    /// </summary>
    private static ResearchTree GetTreeFromResearchItem(Item item)
    {
        foreach (KeyValuePair<string, ResearchTree> keyValuePair in _researchTrees)
        {
            string treeSlug = keyValuePair.Value.slug;
            foreach (Level level in keyValuePair.Value.lvls)
            {
                foreach (Item item2 in level.items)
                {
                    if (item.id == item2.id)
                    {
                        return keyValuePair.Value;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the tree search first, then scans only that tree's levels for the same id.
    /// </summary>
    private static Level GetLevelFromResearchItem(Item item)
    {
        var tree = GetTreeFromResearchItem(item);

        if (tree != null)
        {
            foreach (Level level in tree.lvls)
            {
                foreach (Item item2 in level.items)
                {
                    if (item.id == item2.id)
                    {
                        return level;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The level name must be an integer string, since Int32.Parse throws otherwise; for example,
    /// "3" gives 3. With no matching step, the result is the default pair (null, 0).
    /// </summary>
    private static KeyValuePair<string, int> GetTreeSlugAndLevelNumber(int researchCode)
    {
        foreach (KeyValuePair<string, ResearchTree> keyValuePair in _researchTrees)
        {
            foreach (Level level in keyValuePair.Value.lvls)
            {
                foreach (Item item2 in level.items)
                {
                    foreach (Step step in item2.steps)
                    {
                        if (step.researchCode == researchCode)
                        {
                            int levelNb = Int32.Parse(level.name);
                            return new KeyValuePair<string, int>(keyValuePair.Value.slug, levelNb);
                        }
                    }
                }
            }
        }
        return new KeyValuePair<string, int>();
    }

    /// <summary>
    /// Same nested scan as above, matching on stepId and returning null when no step matches.
    /// </summary>
    private static Step GetStep(int stepId)
    {
        foreach (KeyValuePair<string, ResearchTree> keyValuePair in _researchTrees)
        {
            foreach (Level level in keyValuePair.Value.lvls)
            {
                foreach (Item item2 in level.items)
                {
                    foreach (Step step in item2.steps)
                    {
                        if (step.stepId == stepId)
                        {
                            return step;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Runs only once a profile has been loaded. Each tick adds five seconds to the server date and
    /// schedules the next tick from the current Time.time; Time.time follows Unity's time scale.
    /// </summary>
    private void LateUpdate()
    {
        if (Time.time >= _nextIrlTimeUpdateTime && _researchProfileData != null)
        {
            _researchRequestIRLDate = _researchRequestIRLDate.AddSeconds(IrlTimeRefreshTimeSec);
            _nextIrlTimeUpdateTime = Time.time + IrlTimeRefreshTimeSec;
        }
    }
}
