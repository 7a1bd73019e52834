/*
 * Lists the five levels of one research tree. Display reads the tree and start level, sets the
 * header title from the tree's slug, then a coroutine initialises one category element per frame
 * under a loader. Afterwards the grid is repositioned and, a frame later, the scroll view bounds
 * are reset and the scroll bar is moved to the requested level.
 */
using APIJSON.RESEARCH;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResearchCenterListCat : AMPopupCat
{
    /// <summary>
    /// _researchCategories needs at least this many entries, since InitResearchCategories indexes 0
    /// to 4.
    /// </summary>
    private const int NLevels = 5;

    [SerializeField] private List<ResearchCategoryElement> _researchCategories;
    [SerializeField] private UIGrid _grid;
    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private UIScrollBar _scrollBar;

    private ResearchTree _researchTree;

    /// <summary>
    /// Name of category, defines the template of research item
    /// </summary>
    private string _slug;

    /// <summary>
    /// Level where the scrollview must start (1-5)
    /// </summary>
    private int _level;

    private int _categoryLoadedCount;

    public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
        _researchTree = (ResearchTree)catParams["researchTree"];
        _level = (int) catParams["level"];
        _slug = _researchTree.slug;

        UpdateTitle();

        AMPopupCat displayAMPopup = base.Display(parent, catParams, withLoading);

        InitGrid();

        return displayAMPopup;
    }

    /// <summary>
    /// Out-of-range levels fall back to 1, which sets the bar to 0; level 3 sets it to (3-1)/4 =
    /// 0.5 and level 5 sets it to 1.
    /// </summary>
    private void InitScrollPosition(int level)
    {
        if (level < 1 || level > 5)
            level = 1;
        _scrollBar.Set((level - 1) / 4f);
    }

    /// <summary>Change the text of the title from it's slug</summary>
    private void UpdateTitle()
    {
        HeaderMenuInfo.HeaderTitleTranslationKey = ResearchCenterConstants.GetTitleTranslationKey(_slug);
    }

    private void InitGrid()
    {
        // Reset the counter
        _categoryLoadedCount = 0;

        StartCoroutine(InitResearchCategories());
    }

    /// <summary>
    /// The bounds are recomputed one frame after the grid reposition, and the scroll bar is set
    /// last, after ResetPosition.
    /// </summary>
    private IEnumerator UpdatePosition(){
        _grid.Reposition();
        yield return null;
        _scrollView.InvalidateBounds();
        _scrollView.RestrictWithinBounds(true);
        _scrollView.ResetPosition();
        InitScrollPosition(_level);
    }

    private IEnumerator InitResearchCategories(){
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();

        for (int i = 0; i < NLevels; ++i)
        {
            _researchCategories[i].Init(_researchTree, i);
            yield return null;
        }

        StartCoroutine(UpdatePosition());
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }
}
