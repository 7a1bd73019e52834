/*
 * Collects countries by id in a dictionary owned by the latest awakened instance, which the static
 * AddCountry, ClearCountries and UpdateFilterValues reach through _instance. UpdateFilterValues
 * rebuilds the list as a prompt entry with id -1 followed by one entry per stored country.
 * Selecting an entry raises OnCountryChanged only when the id differs from the last one reported.
 */
using System.Collections.Generic;
using System.Linq;
using Helper;
using UnityEngine;

public class FooterSelectCountryButton : FooterDynamicList
{
    public delegate void OnCountryChangedHandler(int countryId);

    public static event OnCountryChangedHandler OnCountryChanged;

    static FooterSelectCountryButton _instance;

    public const int PromptItemId = -1;

    int lastCountry = -1;
    Dictionary<int, string> _countries;

    void CountryChanged(int countryId)
    {
        // lastCountry changes only when a subscriber exists; selecting country 33 twice in a row
        // raises the event once.
        if (OnCountryChanged != null && lastCountry != countryId)
        {
            lastCountry = countryId;
            // Id 0, or a missing dictionary, is reported as PromptItemId (-1) rather than as a
            // country.
            if (countryId == 0 || _countries == null)
            {
                OnCountryChanged(PromptItemId);
            }
            else
            {
                OnCountryChanged(countryId);
            }
        }
    }

    protected override void ElementSelected()
    {
        CountryChanged(GetCurrentDataId());
        base.ElementSelected();
    }

    #region Countries

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
        _countries = new Dictionary<int, string>();
    }

    public static void AddCountry(int countryId, string countryName)
    {
        if (_instance != null)
        {
            // A repeated id is ignored, so the first name given for it is kept.
            if (!_instance._countries.ContainsKey(countryId))
            {
                _instance._countries.Add(countryId, countryName);
            }
        }
    }

    public static void ClearCountries()
    {
        if (_instance != null)
        {
            _instance._countries.Clear();
        }
    }

    public static void UpdateFilterValues()
    {
        // Unlike AddCountry and ClearCountries, this and isEmpty require an awakened instance to
        // exist.
        List<FooterFilterItemData> value = new List<FooterFilterItemData>(_instance._countries.Count + 1)
        {
            new FooterFilterItemData("Filters/NoCountry", PromptItemId)
        };
        value.AddRange(_instance._countries.Select(country => new FooterFilterItemData(country.Value, country.Key)));
        _instance.SetListValues(value);
    }

	public static bool isEmpty (){
		return AMTools.IsNullEmpty(_instance.datas);
	}

    #endregion
}
