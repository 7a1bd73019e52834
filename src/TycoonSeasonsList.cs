/*
 * Rebuilds the seasons list on every Display, with one TycoonSeasonItem per entry of
 * AirlineInfo.TycoonRankings. Each item's ranking button opens that season's ranking through the
 * category.
 */
using System;
using UnityEngine;

public class TycoonSeasonsList : TycoonRankSubPage
{
    [SerializeField] private GameObject _seasonPrefab = null;
    [SerializeField] private Helper.GridWithScrollView _grid = null;

    public override void Display()
    {
        base.Display();
        SetTitle(I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/SeasonsListTitle", true, 0, true, false, null, null));

        _grid.Clear();

        for (int i = 0; i < AirlineInfo.TycoonRankings.Length; i++)
        {
            var season = AirlineInfo.TycoonRankings[i];
            var seasonUI = _grid.AddGameObject<TycoonSeasonItem>(_seasonPrefab);
            // Rows are named by array index so that CustomSort keeps array order numerically,
            // placing 10 after 9.
            seasonUI.Value.name = i.ToString();
            // The season variable is declared inside the loop, so each lambda captures its own
            // entry.
            seasonUI.Key.Init(season, () => _cat.OpenRanking(season.season));
        }
        _grid.SetCustomSorting(CustomSort);
        _grid.Sort();
        _grid.ResetPosition();
    }

    private int CustomSort(Transform x, Transform y)
    {
        return int.Parse(x.name).CompareTo(int.Parse(y.name));
    }
}
