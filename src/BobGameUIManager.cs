/*
 * Shows and hides the mini-game's panels and popups on behalf of the game manager. InitGameUI puts
 * the screen in its pre-launch state: score, tip and play button shown, the resource bar hidden,
 * both popups closed, and the debug controls set from an inspector flag. The toolbox bonus panel
 * fills a localized description and starts a countdown clock from server data.
 */
using UnityEngine;

public class BobGameUIManager : MonoBehaviour
{
    private const string ToolBoxDescriptionKey = "GameMaintenance/Game/ToolBox/Description";

    #region Editor

    [Header("UI")]
    [SerializeField]
    private GameObject _tipPanel;
    [SerializeField]
    private GameObject _playButton;
    [SerializeField]
    private GameObject _scorePanel;

    [Header("Popups")]
    [SerializeField]
    private BobEndGameResumePopup _endGamePopup;
    [SerializeField]
    private BobRepairDetailsPopup _repairDetailsPopup;

    [Header("WorkshopBonus")]
    [SerializeField]
    private GameObject _workshopBonusPanel;
    [SerializeField]
    private UILabel _workshopBonusDescriptionLabel;
    [SerializeField]
    private UIClock _workshopClock;

    [Header("Debug")]
    [SerializeField]
    private bool _showDebugUI;
    [SerializeField]
    private GameObject _resetButton;
    [SerializeField]
    private GameObject _startDebugButton;
    [SerializeField]
    private GameObject _stopDebugButton;
    [SerializeField]
    private BobDebugInfoDisplay _debugInfoDisplay;

    #endregion

    #region Properties

    /// <summary>
    /// Queries the popup's open state each time the property is read.
    /// </summary>
    public bool IsRepairDetailsPopupOpen => _repairDetailsPopup.IsOpen();

    #endregion

    #region Public methods --------------------------------------------------------

    public void InitGameUI()
    {
        ShowScorePanel(true);
        ShowTipPanel(true);
        ShowPlayButton(true);
        ShowRessourcePanel(false);

        HideEndGamePopup();
        HideRepairDetailsPopup();

        // The debug buttons and the info display all follow one inspector switch.
        InitDebugUI(_showDebugUI);
    }

    private void InitDebugUI(bool active)
    {
        _resetButton.SetActive(active);
        _startDebugButton.SetActive(active);
        _stopDebugButton.SetActive(active);
        _debugInfoDisplay.gameObject.SetActive(active);
    }

    public void ShowPlayButton(bool show)
    {
        _playButton.SetActive(show);
    }

    public void ShowTipPanel(bool show)
    {
        _tipPanel.SetActive(show);
    }

    public void ShowScorePanel(bool show)
    {
        _scorePanel.SetActive(show);
    }

    /// <summary>
    /// Called by the game manager at the end of a non-debug round.
    /// </summary>
    public void ShowEndGamePopup(APIJSON.MAINTENANCE.BobRules currentRules)
    {
        _endGamePopup.Open("");
        _endGamePopup.Init(currentRules);
    }

    public void HideEndGamePopup()
    {
        _endGamePopup.Close();
    }

    public void ShowRepairDetailsPopup(APIJSON.MAINTENANCE.AircraftChecked[] aircrafts, float repairRate)
    {
        _repairDetailsPopup.Open("");
        _repairDetailsPopup.Init(aircrafts, repairRate);
    }

    public void HideRepairDetailsPopup()
    {
        _repairDetailsPopup.Close();
    }

    public void ShowRessourcePanel(bool show)
    {
        // Goes through the global ResourcesUpdater instance rather than an object of this scene.
        ResourcesUpdater.Instance.Show(show);
    }

    public void ShowAMUI(bool show)
    {
        BobGameCreator.ShowAMUI(show);
    }

    public void ShowWorkshopToolBoxPanel(APIJSON.MAINTENANCE.BobRules bobRules, System.DateTime requestTime)
    {
        _workshopBonusPanel.SetActive(true);

        // The #VALUE placeholder in the localized text is replaced by the bonus multiplier; for
        // example, a multiplier of 2 puts "2" in its place.
        _workshopBonusDescriptionLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(ToolBoxDescriptionKey).Replace("#VALUE", bobRules.travelCardBonus.multiplier.ToString());

        // The clock gets the play request time as now, plus the bonus start and end dates. Callers
        // must check that endDate is set first, as InitGame does.
        _workshopClock.Init(requestTime,
            bobRules.travelCardBonus.startDate.GetDateTime(),
            bobRules.travelCardBonus.endDate.GetDateTime(), "", "");
    }

    public void HideWorkshopToolBoxPanel()
    {
        _workshopBonusPanel.SetActive(false);
    }

    #endregion
}
