/*
 * Fills a popup with one row per checked aircraft, under a title that shows the repair rate. Init
 * stores the data, writes the title, destroys rows left from any earlier call, builds new rows
 * from the prefab, and then starts a coroutine that lays out the grid and re-fits the scroll view
 * one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.MAINTENANCE;
using UnityEngine;

public class BobRepairDetailsPopup : MicroPopup
{
    private const string TitleTranslationKey = "GameMaintenance/Game/PlaneRecap/Title";

    [Header("BobRepairDetailsPopup")]
    [SerializeField]
    private UILabel _titleLabel;

    [Header("Grid")]
    [SerializeField]
    private UIGrid _grid;

    [SerializeField]
    private UIScrollView _scrollView;

    [SerializeField]
    private GameObject _itemListPrefab;

    private AircraftChecked[] _aircrafts;

    private float _repairRate;

    public void Init(AircraftChecked[] aircrafts, float repairRate)
    {
        _aircrafts = aircrafts;
        _repairRate = repairRate;
        InitTitle();
        ResetGrid();
        InitGrid();
    }

    private void InitTitle()
    {
        // The translated title contains a "#VALUE" placeholder, which is replaced by the rate
        // formatted by AMTools.FormatDecimal with 2 as its argument, followed by a percent sign.
        _titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(TitleTranslationKey).Replace("#VALUE", AMTools.FormatDecimal(_repairRate, 2) + "%");
    }

    private void ResetGrid()
    {
        foreach (Transform item in _grid.GetChildList())
        {
            // Destroy only takes effect at the end of the frame, so each row is unparented first
            // to keep it out of the grid when the new rows are repositioned in this same frame.
            item.parent = null;
            Object.Destroy(item.gameObject);
        }
    }

    private void InitGrid()
    {
        AircraftChecked[] aircrafts = _aircrafts;
        foreach (AircraftChecked acData in aircrafts)
        {
            BobAircraftRepairItem component = NGUITools.AddChild(_grid.gameObject, _itemListPrefab).GetComponent<BobAircraftRepairItem>();
            component.gameObject.SetActive(true);
            component.Init(acData);
        }
        // The coroutine runs synchronously up to its first yield, so Reposition happens now, and
        // the scroll view is only refit on the next frame.
        StartCoroutine(UpdateGridPosition());
    }

    private IEnumerator UpdateGridPosition()
    {
        _grid.Reposition();
        yield return null;
        _scrollView.InvalidateBounds();
        _scrollView.RestrictWithinBounds(instant: true);
        _scrollView.ResetPosition();
    }
}
