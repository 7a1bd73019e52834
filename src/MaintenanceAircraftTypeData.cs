/*
 * Fills one maintenance row for a single aircraft type with a localized count label and two price
 * labels, and shows its controls. SetData writes the labels from API data, Enable later switches
 * the toggle and selection objects, and callers attach handlers through the two exposed buttons.
 */
using System;
using I2.Loc;
using APIJSON;
using UnityEngine;

public class MaintenanceAircraftTypeData : MonoBehaviour
{
	public void SetData(global::APIJSON.MAINTENANCE.AircraftType aircraftType)
	{
		// With null data or a null aircraft list, the labels show zero, and the toggle, selection
		// and more-trigger objects keep whatever active state they already had.
		if (aircraftType == null || aircraftType.aircrafts == null)
		{
			// The type name comes from the serialized _type, not from the API data, and is
			// lower-cased before replacing its placeholder.
			this._typeLabel.text = LocalizationManager.GetTermTranslation("Popup/MaintenancePopup/SecondStep/Details/HaulsCount", true, 0, true, false, null, null).Replace("#AIRCRAFT_COUNT#", "0").Replace("#AIRCRAFT_TYPE#", LocalizationManager.GetTermTranslation("BaseTranslation/" + ModelUtils.AircraftTypeToTranslationKey(this._type, false), true, 0, true, false, null, null).ToLower());
			this._dPriceLabel.text = "0 :dollars:";
			this._aPriceLabel.text = "0 :dollars:";
		}
		else
		{
			this._typeLabel.text = LocalizationManager.GetTermTranslation("Popup/MaintenancePopup/SecondStep/Details/HaulsCount", true, 0, true, false, null, null).Replace("#AIRCRAFT_COUNT#", AMTools.FormatNumberWithSeparator(aircraftType.aircrafts.Length, false, false, false)).Replace("#AIRCRAFT_TYPE#", LocalizationManager.GetTermTranslation("BaseTranslation/" + ModelUtils.AircraftTypeToTranslationKey(this._type, false), true, 0, true, false, null, null).ToLower());
			this._dPriceLabel.text = AMTools.FormatNumberWithSeparator(aircraftType.maintenanceCost.D, false, false, false) + " :dollars:";
			this._aPriceLabel.text = AMTools.FormatNumberWithSeparator(aircraftType.maintenanceCost.A, false, false, false) + " :dollars:";
			// An empty but non-null aircraft array still reaches this branch, showing count 0 and
			// activating these objects.
			this._moreTrigger.gameObject.SetActive(true);
			this._toggleObject.SetActive(true);
			this._selectedObject.SetActive(true);
		}
	}

	/// <summary>
	/// Leaves _moreTrigger untouched.
	/// </summary>
	public void Enable(bool enable)
	{
		this._toggleObject.SetActive(enable);
		this._selectedObject.SetActive(enable);
	}

	public UIButton MoreTrigger
	{
		get
		{
			return this._moreTrigger;
		}
	}

	public UIButton ToggleButton
	{
		get
		{
			return this._toggleButton;
		}
	}

	[SerializeField]
	private MaintenanceAircraftTypeData.AircraftType _type;

	[SerializeField]
	private UILabel _typeLabel;

	[SerializeField]
	private UILabel _aPriceLabel;

	[SerializeField]
	private UILabel _dPriceLabel;

	[SerializeField]
	private GameObject _toggleObject;

	[SerializeField]
	private UIButton _toggleButton;

	[SerializeField]
	private GameObject _selectedObject;

	[SerializeField]
	private UIButton _moreTrigger;

	public enum AircraftType
	{
		SH,
		MH,
		LH
	}
}
