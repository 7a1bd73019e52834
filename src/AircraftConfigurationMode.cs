/*
 * Holds only Inspector-assigned references for an aircraft configuration screen, split into
 * common, buy and rental groups; it has no methods, so other code must read and drive these
 * fields.
 */
using System.Collections.Generic;
using APIJSON.AIRCRAFTS;
using Helper;
using UnityEngine;

/// <summary>
/// Any code that references this class gets a compiler warning from the Obsolete attribute.
/// </summary>
[System.Obsolete]
public class AircraftConfigurationMode : MonoBehaviour
{
	[Header("Common")]
	public AircraftListModeData.OwnMode ownMode;

	public UIInput nameInput;

	public GameObject _hub;

	public GameObject _Price;

	public GameObject cargoTiretteObject;

	public GameObject[] _tirettes;

	public FooterDynamicList hubList;

	public GameObject hubArrow;

	public UILabel priceLabel;

	public GameObject ValidateBtn;

	public ConfigurationConfirmation confirmationPopup;

	/// <summary>
	/// Header attributes only label Inspector sections; they don't change how fields serialize.
	/// </summary>
	[Header("Buy")]
	public UISlider[] _sliders;

	public UIInput[] _inputs;

	public GameObject cargoInputObject;

	public UIInput buyNumberInput;

	public UILabel reductionLabel;

	public GameObject PlusButtonUnlocked;

	public GameObject PlusButtonLocked;

	public GameObject MinusButtonUnlocked;

	public GameObject MinusButtonLocked;

	public List<ConfigurationMaxSlider> maxSliders;

	public ConfigurationMaxSlider payloadMax;

	[Header("Rental")]
	public UISlider rentalDurationSlider;

	public UILabel[] rentalSeats;

	public UILabel rentalDuration;

	public UILabel rentCost;

	public UILabel rentalDeposit;

	public UILabel totalRentalCost;

	public UILabel immediateCost;
}
