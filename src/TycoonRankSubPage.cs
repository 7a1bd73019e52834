/*
 * Base for the tycoon ranking pages: shows or hides a root object and pushes a page title,
 * together with the page's own help keys, to the owning category header.
 */
using System.Collections.Generic;
using UnityEngine;

public class TycoonRankSubPage : MonoBehaviour
{
    [SerializeField] private GameObject _root = null;
    [SerializeField] protected TycoonRankCat _cat = null;
    [SerializeField] private List<string> _helpKeys = null;

    public virtual void Display()
    {
        _root.SetActive(true);
    }

    public virtual void Hide()
    {
        _root.SetActive(false);
    }

    public void SetTitle(string title)
    {
        _cat.UpdateTitle(title, _helpKeys);
    }

    public string GetSeasonRewardButtonText(int season)
    {
        // Replaces #SEASON in the rewards-button term with the season number.
        return I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/RewardsButton", true, 0, true, false, null, null).Replace("#SEASON", season.ToString());
    }
}
