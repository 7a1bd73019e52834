/*
 * Static entry point that swaps the main UI for the Bob minigame. StartGame shows a loader, hides
 * the planisphere, sets the listed panels to zero alpha, then instantiates the game prefab and
 * starts a new game; StopGame reverses this. The single instance is stored in a static field, so
 * Awake must run before any static call.
 */
using UnityEngine;

public class BobGameCreator : MonoBehaviour
{
    private const int UI_AM_Activated = 1;
    private const int UI_AM_Deactivated = 0;

    private static BobGameCreator _instance;

    [SerializeField] private GameObject _bobGamePrefab;
    [Header("AM UI")]
    [SerializeField] private UIPanel[] _panelsToHide;
    [SerializeField] private UIPanel _contentLayout;
    [SerializeField] private GameObject _planisphereRoot;

    private GameObject _bobGameInstance;
    private BobGameManager _bobGameManager;

    public static bool IsPlaying
    {
        // True only while a game instance exists and the planisphere is hidden; StartGame sets up
        // this state and StopGame undoes it.
        get { return _instance._bobGameInstance != null && !_instance._planisphereRoot.activeInHierarchy; }
    }

    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(this);
        }
        _instance = this;
    }

    public static void StartGame(bool hasSeenAdds, APIJSON.MAINTENANCE.BobRules bobRules)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        _instance.ShowAM_UI(false);
        _instance.CreateBobInstance();
        _instance._bobGameManager.PlayNewGame(hasSeenAdds, bobRules);
    }

    public static void ManageClose()
    {
        // A close request first dismisses an open repair details popup, and only when none is open
        // does it stop the game.
        if(_instance._bobGameManager != null)
        {
            if (_instance._bobGameManager.UIManager.IsRepairDetailsPopupOpen)
            {
                _instance._bobGameManager.UIManager.HideRepairDetailsPopup();
            }
            else
            {
                StopGame();
            }
            
        }
    }

    public static void StopGame()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        _instance.DestroyBobInstance();
        _instance.ShowAM_UI(true);
        _instance._bobGameManager.UIManager.ShowRessourcePanel(true);
        Footer.CloseFooterStatic(true);
        PopupOpener.OpenBobIntro(false, false); 
    }

    private void CreateBobInstance()
    {
        // Any earlier instance is removed first, so only one game prefab exists at a time.
        DestroyBobInstance();
        _bobGameInstance = Instantiate(_bobGamePrefab, this.transform);
        _bobGameManager = _bobGameInstance.GetComponent<BobGameManager>();
    }

    private void DestroyBobInstance()
    {
        if (_bobGameInstance != null)
        {
            Destroy(_bobGameInstance);
            _bobGameInstance = null;
        }
    }

    private void ShowAM_UI(bool show)
    {
        _planisphereRoot.SetActive(show);
        // Panel alpha is either 1 or 0, so hidden panels stay in the hierarchy but are invisible.
        int alpha = show ? UI_AM_Activated : UI_AM_Deactivated;
        for (int i = 0; i < _panelsToHide.Length; i++)
        {
            _panelsToHide[i].alpha = alpha;
        }
    }

    public static void ShowAMUI(bool show)
    {
        _instance.ShowAM_UI(show);
    }

    public static void ShowAM_ContentLayout(bool show)
    {
        _instance._contentLayout.alpha = (show) ? UI_AM_Activated : UI_AM_Deactivated;
    }
}
