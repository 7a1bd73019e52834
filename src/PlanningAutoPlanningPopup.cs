/*
 * Sums the line's remaining demand per class over the week, labels and enables each class button
 * with its total, and moves the chosen class to one that still has demand. The button listeners
 * are attached on the first SetAvailabilities call, so it must run before the buttons are used.
 * The start hour cycles from 0 to 23 with the earlier and later buttons. Validating closes the
 * popup and passes the class and hour to LaunchAutoPlanning.
 */
using UnityEngine;

/// <summary>
/// The automatic planning's choices: the class of seats to fill first (those with no demand left this week can't
/// be chosen) and the hour the first flight of each day takes off; validating fills the week.
/// </summary>
public class PlanningAutoPlanningPopup : MicroPopup
{
    public enum ClassName
    {
        Eco,
        Business,
        First,
        Cargo
    }

    [SerializeField] private PlanningWeeklyFlights _planningWeeklyFlights;

    [SerializeField] private UIButton _ecoButton;
    [SerializeField] private UIButton _businessButton;
    [SerializeField] private UIButton _firstButton;
    [SerializeField] private UIButton _cargoButton;
    [SerializeField] private UILabel _ecoAvailabilityLabel;
    [SerializeField] private UILabel _businessAvailabilityLabel;
    [SerializeField] private UILabel _firstAvailabilityLabel;
    [SerializeField] private UILabel _cargoAvailabilityLabel;

    [SerializeField] private UILabel _startHourLabel;
    [SerializeField] private UIButton _earlierButton;
    [SerializeField] private UIButton _laterButton;
    [SerializeField] private UIButton _validateButton;

    /// <summary>
    /// Eco by default. SetAvailabilities moves it to the first class with demand, in the order eco,
    /// business, first, cargo.
    /// </summary>
    private ClassName _selectedClass = ClassName.Eco;
    /// <summary>
    /// Starts at 0 and keeps its value between openings, staying in the range 0 to 23.
    /// </summary>
    private int _startHour;
    /// <summary>
    /// Prevents the same listeners from being added again on each SetAvailabilities call.
    /// </summary>
    private bool _listenersSet;

    // The week's remaining demand of the line, day by day.
    public void SetAvailabilities(Demand[] remainingDemand)
    {
        SetListeners();
        int eco = 0, business = 0, first = 0, cargo = 0;
        if (remainingDemand != null)
        {
            foreach (Demand day in remainingDemand)
            {
                if (day == null) continue;
                // A negative daily demand counts as 0: eco demands of 5, -3 and 2 total 7.
                eco += Mathf.Max(0, day.eco);
                business += Mathf.Max(0, day.business);
                first += Mathf.Max(0, day.first);
                cargo += Mathf.Max(0, day.cargo);
            }
        }
        SetAvailability(_ecoButton, _ecoAvailabilityLabel, eco);
        SetAvailability(_businessButton, _businessAvailabilityLabel, business);
        SetAvailability(_firstButton, _firstAvailabilityLabel, first);
        SetAvailability(_cargoButton, _cargoAvailabilityLabel, cargo);

        // When no class has demand, the selection is left unchanged and only the validate button
        // is disabled.
        if (!IsAvailable(_selectedClass, eco, business, first, cargo))
        {
            if (eco > 0) _selectedClass = ClassName.Eco;
            else if (business > 0) _selectedClass = ClassName.Business;
            else if (first > 0) _selectedClass = ClassName.First;
            else if (cargo > 0) _selectedClass = ClassName.Cargo;
        }
        _validateButton.isEnabled = eco + business + first + cargo > 0;
        RefreshStartHour();
    }

    private static bool IsAvailable(ClassName className, int eco, int business, int first, int cargo)
    {
        switch (className)
        {
            case ClassName.Eco: return eco > 0;
            case ClassName.Business: return business > 0;
            case ClassName.First: return first > 0;
            // Cargo is the default branch.
            default: return cargo > 0;
        }
    }

    private static void SetAvailability(UIButton button, UILabel label, int demand)
    {
        label.text = AMTools.FormatNumberWithSpace(demand, false, false);
        // A class with no demand left cannot be clicked, so its click lambda cannot select it.
        button.isEnabled = demand > 0;
    }

    private void SetListeners()
    {
        if (_listenersSet) return;
        _listenersSet = true;
        EventDelegate.Add(_ecoButton.onClick, () => _selectedClass = ClassName.Eco);
        EventDelegate.Add(_businessButton.onClick, () => _selectedClass = ClassName.Business);
        EventDelegate.Add(_firstButton.onClick, () => _selectedClass = ClassName.First);
        EventDelegate.Add(_cargoButton.onClick, () => _selectedClass = ClassName.Cargo);
        // Adding 23 modulo 24 steps back one hour without going negative: 0 becomes 23.
        EventDelegate.Add(_earlierButton.onClick, () => { _startHour = (_startHour + 23) % 24; RefreshStartHour(); });
        // 23 wraps round to 0.
        EventDelegate.Add(_laterButton.onClick, () => { _startHour = (_startHour + 1) % 24; RefreshStartHour(); });
        EventDelegate.Add(_validateButton.onClick, Validate);
    }

    private void RefreshStartHour()
    {
        _startHourLabel.text = _startHour.ToString("00") + ":00";
    }

    private void Validate()
    {
        Close();
        _planningWeeklyFlights.LaunchAutoPlanning(_selectedClass, _startHour);
    }
}
