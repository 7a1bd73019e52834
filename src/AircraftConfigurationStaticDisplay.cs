/*
 * Read-only summary of a seat layout: four labels are filled from localized templates by replacing
 * #VAL, and the same counts plus max load go to a payload bar.
 */
using UnityEngine;

using I2.Loc;

public class AircraftConfigurationStaticDisplay : MonoBehaviour
{
    private const string EcoSeatTranslation = "Popup/PopupAircraftPurchaseConfiguration/Eco";
    private const string BusinessSeatTranslation = "Popup/PopupAircraftPurchaseConfiguration/Aff";
    private const string FirstSeatTranslation = "Popup/PopupAircraftPurchaseConfiguration/First";
    private const string CargoTranslation = "Popup/PopupAircraftPurchaseConfiguration/Cargo";

    [SerializeField] private UILabel _ecoLabel = null;
    [SerializeField] private UILabel _businessLabel = null;
    [SerializeField] private UILabel _firstLabel = null;
    [SerializeField] private UILabel _cargoLabel = null;

    [SerializeField] private AircraftConfigurationPayloadBar _payloadBar = null;

    public void Init(APIJSON.AIRCRAFTS.Seats seats, int cargoLoad, double maxLoad)
    {
        _ecoLabel.text = GetSeatLabelText(EcoSeatTranslation, seats.eco);
        // The business count comes from GetBusiness() here as well as in the payload bar call, so
        // both show the same value.
        _businessLabel.text = GetSeatLabelText(BusinessSeatTranslation, seats.GetBusiness());
        _firstLabel.text = GetSeatLabelText(FirstSeatTranslation, seats.first);
        _cargoLabel.text = GetSeatLabelText(CargoTranslation, cargoLoad);

        _payloadBar.Init(seats.eco, seats.GetBusiness(), seats.first, cargoLoad, maxLoad);
    }

    private string GetSeatLabelText(string translationKey, double value)
    {
        // Every #VAL is replaced. Integer counts are widened to double and printed with
        // double.ToString under the current culture.
        return LocalizationManager.GetTermTranslation(translationKey).Replace("#VAL", value.ToString());
    }
}
