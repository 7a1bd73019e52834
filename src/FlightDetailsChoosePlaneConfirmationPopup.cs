/*
 * A confirmation popup that lists the given flights by aircraft and lets the user pick one, and
 * FlightIndex exposes the choice. Init clears the previous grid, adds one item per flight with a
 * click action that calls SelectItem, then selects the first item. SelectItem keeps a single item
 * highlighted by turning off the previous one before marking the new one.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.FLIGHT;
using APIJSON.FLIGHT.FlightDetail;
using UnityEngine;

public class FlightDetailsChoosePlaneConfirmationPopup : ConfirmationPopup
{
    private const int SelectedItemDefaultIndex = 0;

    [Header("FlightDetailsChoosePlanePopup")]
    [SerializeField] private GameObject _itemPlane;
    [SerializeField] private UIGrid     _grid;
    [SerializeField] private UIScrollView _scrollView;
    private int _flightIndex;
    public int FlightIndex
    {
        get { return _flightIndex; }
    }
    private ComplexFlightDetail[] _flightList;
    private List<FlightDetailsChoosePlaneItem> _items;

    private FlightDetailsChoosePlaneItem SelectedItem
    {
        // Takes its index from _flightIndex, which must be inside _items.
        get { return _items[_flightIndex]; }
    }

    public void Init( ComplexFlightDetail[] flightList )
    {
        _flightList = flightList;
        ResetGrid();
        InitGrid();
        SelectItem(SelectedItemDefaultIndex);
    }

    private void ResetGrid()
    {
        foreach (Transform child in _grid.GetChildList())
        {
            // Unity destroys these at the end of the frame, so they still count as children until
            // then.
            Destroy( child.gameObject );
        }
        if (_items != null)
        {
            _items.Clear();
        }
    }

    private void InitGrid()
    {
        _items = new List<FlightDetailsChoosePlaneItem>(_flightList.Length);
        for (int i = 0; i < _flightList.Length; i++)
        {
            var detail = _flightList[i];
            var item = NGUITools.AddChild(_grid.gameObject, _itemPlane).GetComponent<FlightDetailsChoosePlaneItem>();
            item.gameObject.SetActive(true);
            item.Init(detail);
            _items.Add(item);

            // This copies the loop value so that each click delegate keeps its own index;
            // capturing i would give every delegate the final value.
            int index = i;
            item.AddAction(new EventDelegate((() =>
            {
                SelectItem(index);
            })));
        }

        StartCoroutine(UpdateGridPosition());
    }

    private IEnumerator UpdateGridPosition()
    {
        _grid.Reposition();
        // Waiting one frame lets the destroyed old items disappear before the scroll bounds are
        // measured and reset.
        yield return null;
        _scrollView.InvalidateBounds();
        _scrollView.RestrictWithinBounds(true);
        _scrollView.ResetPosition();
    }

    public void SelectItem( int index )
    {
        // The old highlight is cleared only while its index is still inside the rebuilt list.
        if (_flightIndex < _items.Count && SelectedItem != null)
        {
            SelectedItem.Select(false);
        }

        _flightIndex = index;
        SelectedItem.Select(true);
    }
}
