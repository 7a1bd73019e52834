/*
 * Lets the player switch automatic maintenance on or off and pick a wear percentage for each of
 * the short-, medium- and long-haul aircraft types, then sends these settings to the server.
 * SetParameters subscribes to the load event and requests the current settings. The response fills
 * the three rows in _data, each a toggle plus a slider kept at or above a minimum given by the
 * server. Confirm asks first when every type is off, and a successful post closes all popups and
 * shows a reward popup.
 */
using APIJSON.MAINTENANCE;
using UnityEngine;

public class AutomaticMaintenance : AMPopupStandard
{
    /// <summary>
    /// One aircraft type's row, where the check button flips IsSelected and the slider's percentage
    /// is shown on a label and on the thumb.
    /// </summary>
    [System.Serializable]
    private class AutomaticMaintenanceData
    {
        [SerializeField]
        private MaintenanceAircraftTypeData _maintenanceAircraftTypeData;

        [SerializeField]
        private UILabel _wearLabel;

        [SerializeField]
        private UILabel _thumb;

        [SerializeField]
        private BetterUISlider _slider;

        [SerializeField]
        private UIButton _checkButton;

        /// <summary>
        /// Scales the 0–1 slider fraction to 0–100 and keeps it at or above _minValue; with a
        /// minimum of 30 and the slider at 0.25, Value is 30, not 25.
        /// </summary>
        public float Value => Mathf.Clamp(_slider.PercentageValue*MaxValue, _minValue, MaxValue);

        public bool IsSelected { get; private set; }

        private float _minValue;

        private const float MaxValue = 100;

        /// <summary>
        /// Pushes the slider back up to the minimum when it is dragged below it, then writes the
        /// rounded percentage into the translated text in place of #VALUE# and onto the thumb.
        /// </summary>
        private void UpdateValues()
        {
            if (_slider.PercentageValue*MaxValue < _minValue)
            {
                _slider.Set(_minValue/MaxValue);
            }

            string valueText = Mathf.Round(_slider.PercentageValue*MaxValue) + "%";
            _wearLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupMaintenanceMultiple/FirstFilter/Wear/Slider/Detail").Replace("#VALUE#", valueText);

            _thumb.text = valueText;
        }

        public void Init(bool isSelected, float value, float minValue)
        {
            // Stored first because UpdateValues, hooked to the slider just below, reads it.
            _minValue = minValue;
            IsSelected = isSelected;
            _maintenanceAircraftTypeData.Enable(IsSelected);
            _slider.onChange.Add(new EventDelegate(UpdateValues));
            // Server values are percentages, so 60 sets the slider to 0.6.
            _slider.Set(value/MaxValue);
            _checkButton.onClick.Add(new EventDelegate(Select));
        }

        private void Select()
        {
            IsSelected = !IsSelected;
            _maintenanceAircraftTypeData.Enable(IsSelected);
        }
    }

    [SerializeField]
    private AutomaticMaintenanceData[] _data;
    
    public override void SetParameters()
    {
        base.SetParameters();

        // Subscribed before the request goes out so the response is not missed; the retry action
        // repeats only the request.
        AM.API.Maintenance.OnMaintenanceAutoLoaded += OnMaintenanceAutoLoaded;
        SetRetryAction(RequestAutomaticMaintenance);
        RequestAutomaticMaintenance();
    }

    private static void RequestAutomaticMaintenance()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();

        AM.API.Maintenance.GetMaintenanceAuto();
    }

    private void OnMaintenanceAutoLoaded(MaintenanceAutoResult maintenanceAutoResult)
    {
        AM.API.Maintenance.OnMaintenanceAutoLoaded -= OnMaintenanceAutoLoaded;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // A status of 0 marks a server failure, so the rows are left uninitialised and closing the
        // error also closes this popup.
        if (maintenanceAutoResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(maintenanceAutoResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }
        _data[0].Init(maintenanceAutoResult.maintenanceAuto.shortHaulActiv, maintenanceAutoResult.maintenanceAuto.shortHaulWear, maintenanceAutoResult.maintenanceAuto.minValueOfWear);
        _data[1].Init(maintenanceAutoResult.maintenanceAuto.mediumHaulActiv, maintenanceAutoResult.maintenanceAuto.mediumHaulWear, maintenanceAutoResult.maintenanceAuto.minValueOfWear);
        _data[2].Init(maintenanceAutoResult.maintenanceAuto.longHaulActiv, maintenanceAutoResult.maintenanceAuto.longHaulWear, maintenanceAutoResult.maintenanceAuto.minValueOfWear);
    }

    public void Confirm()
    {
        // Turning every type off needs confirmation: accepting sends the request, and refusing
        // only closes the dialog.
        if (!_data[0].IsSelected && !_data[1].IsSelected && !_data[2].IsSelected)
        {
            
            ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
            popup.SetAction1(SendRequest);
            popup.SetAction2(popup.Close);
            popup.SetContent(I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/MaintenanceAuto/Confirm/Desc"));
            popup.Open("MicroPopup/RewardPopup/MaintenanceAuto/Title");
        }
        else
        {
            SendRequest();
        }
    }
    
    public void SendRequest()
    {
        HomePopupManager.ConfirmationPopup().Close();
        
        AM.API.Maintenance.OnMaintenanceAutoPosted += OnMaintenanceAutoPosted;
        SetRetryAction(PostMaintenanceAuto);
        PostMaintenanceAuto();
    }

    private void PostMaintenanceAuto()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();

        AM.API.Maintenance.PostMaintenanceAuto(
            _data[0].Value, _data[0].IsSelected,
            _data[1].Value, _data[1].IsSelected,
            _data[2].Value, _data[2].IsSelected
        );
    }

    private void OnMaintenanceAutoPosted(PostMaintenanceAutoDone maintenanceAutoPostResult)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        AM.API.Maintenance.OnMaintenanceAutoPosted -= OnMaintenanceAutoPosted;

        if (maintenanceAutoPostResult.status == 0)
        {
            // Affiche d'une erreur
            ErrorPopup.DisplayErrorFromServer(maintenanceAutoPostResult);
            return;
        }

        // With no type selected, the delayed reward popup carries the text for removing automatic
        // maintenance.
        AMPopupManager.CloseAllPopup(true);

        if (_data[0].IsSelected || _data[1].IsSelected || _data[2].IsSelected)
        {
            RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.MaintenanceAuto);
        }
        else
        {
            RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.MaintenanceAuto, null, null, null, "", I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/MaintenanceAuto/Remove/Description"));
        }
    }

    protected override void Clean()
    {
        base.Clean();

        // Removes both handlers so that a response arriving after cleanup does not reach this
        // popup.
        AM.API.Maintenance.OnMaintenanceAutoPosted -= OnMaintenanceAutoPosted;
        AM.API.Maintenance.OnMaintenanceAutoLoaded -= OnMaintenanceAutoLoaded;
    }
}
