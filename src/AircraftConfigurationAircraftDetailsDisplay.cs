/*
 * Holds the name and hub choice for an aircraft being configured. The parameterless Init resets to
 * no name and no hub list; the other Init fills the name field and loads the hub popup from
 * LoadingHandler.Hubs. Callers read back AircraftName and SelectedHub: an empty field falls back
 * to the stored previous name, and the hub follows popup changes through SelectHub.
 */
using System.Collections.Generic;
using System.Linq;
using APIJSON;
using Helper;
using APIJSON.BFA_HUBS;
using I2.Loc;
using UnityEngine;

public class AircraftConfigurationAircraftDetailsDisplay : MonoBehaviour
{
    [SerializeField]
    private BetterUIInput _nameInput;

    [SerializeField] private GameObject _hubArrow;
    [SerializeField] private FooterDynamicList _hubList;

    private int _originalHubId;

    private Hub _selectedHub;

    private bool _hasHub;

    public string AircraftName
    {
        get
        {
            if (!AMTools.IsNullEmpty(_nameInput.value))
            {
                return _nameInput.value;
            }

            // Returns the stored name, which is the default marker after the parameterless Init.
            return _previousName;
        }
    }

    public Hub SelectedHub
    {
        get
        {
            return _selectedHub;
        }
    }

    

    private void AddInputListeners()
    {
        // Both delegate lists are cleared first, so calling Init again does not stack duplicate
        // handlers.
        _nameInput.onSubmit.Clear();
        EventDelegate.Add(_nameInput.onSubmit, () =>
        {
            _nameInput.RemoveFocus();
            CheckNewAircraftName();
        });
        _nameInput.OnDeSelectDelegates.Clear();
        EventDelegate.Add(_nameInput.OnDeSelectDelegates, () =>
        {
            _nameInput.RemoveFocus();
            CheckNewAircraftName();
        });
    }

    private const string _default = "default";

    private string _previousName;

    public void Init()
    {
        _previousName = _default;
        _nameInput.value = "";
        _hasHub = false;
        AddInputListeners();
    }

    /// <summary>
    /// Maps the default marker or an empty name to an empty field, so the marker is never shown.
    /// </summary>
    private string GetNameOrEmpty(string name)
    {
        if (AMTools.IsNullEmpty(name) || name == _default)
        {
            return "";
        }
        return name;
    }

    public void Init(int hubId, string aircraftName = _default)
    {
        _hasHub = true;
        _originalHubId = hubId;
        _previousName = aircraftName;
        _nameInput.value = GetNameOrEmpty(aircraftName);
        LoadHubs();
        AddInputListeners();
    }

    private void CheckNewAircraftName()
    {
        string aircraftName = _nameInput.value.Trim();
        // Only one or two characters are rejected: "ab" restores the previous shown name and
        // raises an error. An empty field is kept, and "  abcd " is stored trimmed.
        if (aircraftName.Length < 3 && !AMTools.IsNullEmpty(aircraftName))
        {
            _nameInput.value = GetNameOrEmpty(_previousName);
            ErrorPopup.DisplayErrorWithContent("InputField/Min3CharactersNeeded".GetTermTranslation());
            return;
        }
        _nameInput.value = aircraftName;
    }

    private void LoadHubs()
    {
        Hub[] hubs = LoadingHandler.Hubs.hubList;

        if (hubs == null || !hubs.Any())
        {
            return;
        }

        // An id of -1 picks the most recently purchased hub; otherwise it picks the matching id,
        // or null when none matches.
        if (_originalHubId == -1)
        {
            _selectedHub = hubs.OrderByDescending(x => x.purchaseDate.GetDateTime()).First();
        }
        else
        {
            _selectedHub = hubs.FirstOrDefault(x => x.id == _originalHubId);
        }

        List<Helper.FooterFilterItemData> items = new List<FooterFilterItemData>(hubs.Length);
        items.AddRange(hubs.Select(t => new Helper.FooterFilterItemData(t.airport.iata + " - " + t.airport.name, t.id)));
        
        _hubList.SetListValues(items);

        // With one hub, the popup only opens manually and its arrow is hidden.
        if (hubs.Length <= 1)
        {
            _hubList.list.openOn = UIPopupListCustom.OpenOn.Manual;
            _hubArrow.SetActive(false);
        }
        _hubList.list.Set(_hubList.datas.FirstOrDefault(x => x.id == _selectedHub.id).translationKey);

        _hubList.list.onChange.Add(new EventDelegate(SelectHub));
    }

    /// <summary>
    /// Resolves the popup's selected id back to a Hub from the same loaded list.
    /// </summary>
    private void SelectHub()
    {
        _selectedHub = LoadingHandler.Hubs.hubList.FirstOrDefault(x => x.id == _hubList.SelectedData.id);
    }



}
