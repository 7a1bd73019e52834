/*
 * Shows one level of a research tree: a title, a grid of research item cells, a bottom area that
 * is either a locked progress gauge or a bonus description, and a bonus panel. Init stores the
 * level and tree, then fills the bottom panel, title and grid in that order. The grid fills over
 * several frames through a coroutine. At its end the coroutine decides whether the bonus panel is
 * visible and repositions the grid.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.RESEARCH;
using I2.Loc;
using UnityEngine;

public class ResearchCategoryElement : MonoBehaviour
{
    private const string ResearchDoneTranslationKey = "Popup/ResearchCenterPopup/Details/ResearchDone";
    private const string BonusAvailableTranslationKey = "Popup/ResearchCenterPopup/List/UnlockedResearchBonus";
    private const string BonusUnavailableTranslationKey = "Popup/ResearchCenterPopup/List/LockedResearch";

    [Header("Research Category")]
    [SerializeField]
    private UILabel _titleLabel;

    [Header("Grid")]
    [SerializeField]
    private List<ResearchCenterResearchElement> _listElements;

    [SerializeField]
    private UIGrid _grid;

    [Header("Bottom")]
    [SerializeField]
    private UIStateSwitcher _bottomStateSwitcher;

    [SerializeField]
    private UIGauge _lockedProgressBar;

    [Header("Bonus")]
    [SerializeField]
    private UIWidget _researchBonusPanel;

    [SerializeField]
    private ResearchCenterResearchElement _researchBonusElement;

    [SerializeField]
    private UILabel _bonusPanelTitleLabel;

    [SerializeField]
    private UILabel _bonusPanelDescriptionLabel;

    private Level _level;

    private ResearchTree _researchTree;
    private string _researchTreeSlug;

    private bool IsAvailable
    {
        get { return _level.isAvailable; }
    }

    /// <summary>
    /// levelIndex must be a valid index into researchTree.lvls. The bottom panel hides the bonus
    /// panel before the grid coroutine may show it again, so this call order matters.
    /// </summary>
    public void Init(ResearchTree researchTree, int levelIndex)
    {
        _level = researchTree.lvls[levelIndex];
        _researchTree = researchTree;
        _researchTreeSlug = researchTree.slug;

        InitBottomPanel();
        InitTopPanel();

        ResetGrid();
        InitGrid();
    }

    private void InitTopPanel()
    {
        _titleLabel.text = string.Format("{0} #{1}",
            LocalizationManager.GetTermTranslation(
                ResearchCenterConstants.GetTitleTranslationKey(_researchTreeSlug)),
            _level.name);
    }

    private void InitBottomPanel()
    {
        ShowResearchBonusPanel(false);

        _bottomStateSwitcher.SetState(
            IsAvailable ?
                UIStateSwitcher.State.OctasSkinFirstState :
                UIStateSwitcher.State.ThirdState);


        // Locked levels show only their unlock progress; the bonus description is filled in only
        // for available levels.
        if (!IsAvailable)
        {
            UpdateLockedProgressBar();
            return;
        }

        UpdateBonusPanelDescription();
    }

    private void UpdateBonusPanelDescription()
    {
        bool isBonusAvailable = IsResearchBonusAvailable();
        _bonusPanelTitleLabel.gameObject.SetActive(!isBonusAvailable);

        string translationKey = isBonusAvailable ?
            BonusAvailableTranslationKey :
            BonusUnavailableTranslationKey;

        _bonusPanelDescriptionLabel.text =
            LocalizationManager.GetTermTranslation(translationKey);
    }

    private void UpdateLockedProgressBar()
    {
        // Integer arithmetic truncates the percentage: 3 unlocked steps out of 8 needed gives 300
        // / 8 = 37 percent and the label "3/8".
        int percentage = _researchTree.unlockedSteps * 100 / _level.nbStepToUnlock;
        string label = _researchTree.unlockedSteps + "/" + _level.nbStepToUnlock;
        _lockedProgressBar.SetGaugeFill(percentage, label, false);
    }

    private void ResetGrid()
    {
        foreach (var cell in _listElements)
            cell.Show(false);
    }

    private void InitGrid()
    {
        StartCoroutine(InitResearchElements());
    }

    private void InitResearchElement(ResearchCenterResearchElement uiElement, Item item, int index)
    {
        ResearchCenterPopup.ResearchCategory category = ResearchCenterPopup.GetResearchCategory(_researchTreeSlug, item, index);
        uiElement.Init(item, category);
    }

    /// <summary>
    /// Items fill the cells in order, one cell per frame, and cells beyond the item count are
    /// hidden. Only items past the number of cells are then checked for a bonus. A bonus item that
    /// lands in a grid cell therefore never reaches the bonus element.
    /// </summary>
    private IEnumerator InitResearchElements()
    {
        int count = 0;
        int nResearchItems = _level.items.Length;

        // Loop through the UI elements
        foreach (var ui in _listElements)
        {
            if (count < nResearchItems)
            {
                var item = _level.items[count];
                InitResearchElement(ui, item, count);
            }
            else
            {
                // Deactivate unused UI elements
                ui.Show(false);
            }

            count++; // Increment the UI counter
            yield return null; // Wait for the next frame
        }

        // Loop through the remaining items for bonus elements
        bool showResearchBonus = false;
        // If several bonus items lie past the grid, each one re-initialises the bonus element and
        // the last one decides whether the panel shows.
        for (int i = count; i < nResearchItems; i++)
        {
            var item = _level.items[i];
            if (item.isresearchlvlbonus)
            {
                InitResearchElement(_researchBonusElement, item, i);
                showResearchBonus = !item.isNotImplemented;
            }
        }

        // Show or hide the research bonus panel
        ShowResearchBonusPanel(showResearchBonus);

        // Runs only after every cell has been set up, so the grid lays out its final contents.
        _grid.Reposition();
    }

    private void ShowResearchBonusPanel(bool show)
    {
        // The panel is hidden by setting its alpha rather than by deactivating its object.
        _researchBonusPanel.alpha = show ? 1 : 0;
    }

    private bool IsResearchBonusAvailable()
    {
        // Only the first bonus item in the level counts; any later bonus items are ignored here.
        foreach (var item in _level.items)
        {
            if (item.isresearchlvlbonus)
            {
                return item.isAvailable && !item.isNotImplemented;
            }
        }

        return false;
    }
}
