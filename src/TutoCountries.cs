/*
 * A tutorial step that embeds a country picker and stores the chosen country on the tutorial
 * manager. Init records the current tutorial step, sets up the picker with the manager's selected
 * slug and subscribes to its selection event. A selection copies the country's code, name, flag
 * path and id into the manager, then moves to the next slide.
 */
using UnityEngine;

public class TutoCountries : ATutoElement
{
    [SerializeField]
    private CountrySelection _countrySelection;

    private int _popupStep;
    
    public override void Init()
    {
        base.Init();
        // Kept so the return button can go back to the step just before this one.
        _popupStep = TutoManager.Instance._currentStep;
        _countrySelection.Initialize(null, _myManager._selectedSlug, null);
        _countrySelection.OnCountrySelected += OnCountrySelected;
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        // The handler removes itself on each selection, so it is added again after a reset.
        _countrySelection.OnCountrySelected += OnCountrySelected;
        _countrySelection.StartAfterReset();
    }

    private void OnCountrySelected(System.Collections.Hashtable hash)
    {
        // Unsubscribing first means a repeated selection event cannot advance the slides twice.
        _countrySelection.OnCountrySelected -= OnCountrySelected;
        APIJSON.COUNTRY.Country country = (APIJSON.COUNTRY.Country)hash["country"];
        _myManager._countryCode = country.code;
        _myManager._countryName = country.name;
        _myManager._countryFlag = country.flagPath;
        _myManager._countryId = country.id;
        Advance();
    }

    public override void Advance()
    {
        _myManager.GoToNextSlide(true, true);
    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top, I2.Loc.LocalizationManager.GetTermTranslation("Popup/Tuto/HubCountries/Sophia"), null, 80f);
    }

    public override void ReturnButtonUse()
    {
        AMPopupManager.CloseTutoPopup();
        TutoManager.Instance.SetStep(_popupStep - 1);
    }


    protected override void SetFooter()
    {
    
        tutoFooterStyle = "default";
        base.SetFooter();
    }
    protected override void Clean()
    {
        base.Clean();
        _countrySelection.OnCountrySelected -= OnCountrySelected;
        _countrySelection.Unsubscribe();
    }
}
