/*
 * A popup that hosts a CountrySelection. InitWithParams reads the continent, hub and aircraft from
 * the hashtable and passes them on. It also sets a retry that asks again for that continent's
 * countries. The chosen country's hashtable then opens the popup named by _nextPopup.
 */
using System.Collections;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_HUBS;
using I2.Loc;
using UnityEngine;

public class StandardCountrySelection : AMPopupStandard
{
    [SerializeField] private CountrySelection _countrySelection;
    [SerializeField] private string _nextPopup;
    
    public override void StartAfterReset()
    {
        base.StartAfterReset();
        _countrySelection.StartAfterReset();
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        // A missing "continent" key gives null, and ToString then throws.
        string continent = hash["continent"].ToString();
        // The lambda keeps this call's continent, so a retry asks for the same one.
        SetRetryAction(() => _countrySelection.RequestCountry(continent));
        // The casts throw if "hub" or "aircraft" hold other types.
        _countrySelection.Initialize((Hub) hash["hub"], continent, (SimpleAircraftProfile) hash["aircraft"]);
        _countrySelection.OnCountrySelected += OnCountrySelected;
    }

    private void OnCountrySelected(Hashtable hash)
    {
        AMPopupManager.instance.OpenPopupWithParams(_nextPopup, hash);
    }

    protected override void Clean()
    {
        _countrySelection.Unsubscribe();
        base.Clean();
    }

    protected override void SetFooter()
    {
        footerStyle = "vignette_liste";
        base.SetFooter();
    }
}
