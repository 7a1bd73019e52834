/*
 * Keeps an aircraft seating display in step with eco, business and first seat counts and a cargo
 * load. Init and Refresh store the counts in shared fields, pass them to the payload bar and turn
 * each class's thumb on when its count is above zero. Three progress bars are then filled by
 * coroutines; Init first doubles the bar containers' size on HD. Bars fill in the order eco,
 * business, first, one per frame, each measured against the capacity left by the classes before
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AircraftConfigurationDynamicDisplay : MonoBehaviour
{
	[SerializeField] private AircraftConfigurationPayloadBar _payloadBar;

	[Header("ProgressBars")]
	[SerializeField] private UIProgressBar _ecoBar;
	[SerializeField] private UIProgressBar _businessBar;
	[SerializeField] private UIProgressBar _firstBar;
    [SerializeField] private UIWidget _ecoBarContainer;
	[SerializeField] private UIWidget _businessBarContainer;
	[SerializeField] private UIWidget _firstBarContainer;

	[Header("Thumbs")]
	[SerializeField] private GameObject _ecoThumb;
	[SerializeField] private GameObject _businessThumb;
	[SerializeField] private GameObject _firstThumb;

    private int _eco;
    private int _business;
    private int _first;
    private int _cargo;

    /// <summary>
    /// Capacity in eco-seat units that the bar fractions divide by; only Init sets it.
    /// </summary>
    private int _maxSeatNumber;

    public void Init(int eco, int business, int first, int cargoLoad, double maxLoad, int maxSeatNumber)
    {
        _eco = eco;
        _first = first;
        _business = business;
        _cargo = cargoLoad;

        _maxSeatNumber = maxSeatNumber;

        _payloadBar.Init(_eco, _business, _first, _cargo, maxLoad);

        InitBars();

        RefreshThumbsDisplay();
    }

    private void InitBars()
    {
        StartCoroutine(InitBarsCoroutine());
    }

    private IEnumerator InitBarsCoroutine()
    {
        // The containers are resized before the bars are filled, so the bars are set after the
        // sizes change.
        yield return InitBarContainers();
        RefreshBarsDisplay();
    }

    private IEnumerator InitBarContainers()
    {
        if (AMTools.IsHd)
        {
            int ratioScale = 2;
            var barContainers = new UIWidget[]
            {
                _ecoBarContainer,
                _businessBarContainer,
                _firstBarContainer
            };

            foreach (var container in barContainers)
            {
                container.width *= ratioScale;
                container.height *= ratioScale;
                // Waits for the end of the frame after each container, so the three resizes land
                // on separate frames.
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public void Refresh(int eco, int business, int first, int cargoLoad)
    {
        _eco = eco;
        _first = first;
        _business = business;
        _cargo = cargoLoad;

        _payloadBar.Refresh(_eco, _business, _first, cargoLoad);

        RefreshThumbsDisplay();
        RefreshBarsDisplay();
    }


    public void ShowMaxPayLoadBar(bool show, bool animate = false)
    {
        _payloadBar.ShowMax(show, animate);
    }


    private void RefreshThumbsDisplay()
    {
        _ecoThumb.SetActive(_eco > 0);
        _businessThumb.SetActive(_business > 0);
        _firstThumb.SetActive(_first > 0);
    }

    private void RefreshBarsDisplay()
    {
        StartCoroutine(RefreshBarsRoutine());
    }

    private IEnumerator RefreshBarsRoutine()
    {
        var bars = new UIProgressBar[]
        {
            _ecoBar,
            _businessBar,
            _firstBar,
        };

        // Volume of one seat per class in eco-seat units, matched by index to bars and seats.
        var volumes = new[] {1f, 1.8f, 4.2f};
        var seats = new[] {_eco, _business, _first};

        var volumeAlreadyOccupied = 0f;

        for (var i = 0; i < bars.Length; ++i)
        {
            yield return null;
            var percentage = GetBarValue(seats[i], volumes[i], volumeAlreadyOccupied);
            // Each bar divides by what the earlier classes left: with max 100 and 40 eco, 10
            // business, 5 first, eco gets 40/100 = 0.4, business 18/60 = 0.3, first 21/42 = 0.5.
            volumeAlreadyOccupied += seats[i] * volumes[i];
            bars[i].Set(percentage);
        }
    }

    private float GetBarValue(int seat, float oneSeatVolume, float volumeAlreadyOccupied)
    {
        return oneSeatVolume * seat / (_maxSeatNumber - volumeAlreadyOccupied);
    }

}
