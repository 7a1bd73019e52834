using Helper;
using UnityEngine;

// An aircraft in the planning's aircraft list (the tutorial shows the first aircraft with it): its name, seats or
// payload, wear and picture; displayButton shows its own selection button (the tutorial has its own).
public class PlanningAircraftElement : ListElement
{
	[SerializeField] private UILabel _nameLabel;
	[SerializeField] private UILabel _seatsLabel;
	[SerializeField] private UILabel _wearLabel;
	[SerializeField] private UITexture _aircraftTexture;
	[SerializeField] private GameObject _button;

	public void Init(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile aircraft, bool displayButton)
	{
		_button.SetActive(displayButton);
		if (aircraft == null)
		{
			return;
		}
		_nameLabel.text = aircraft.name;
		_seatsLabel.text = aircraft.IsFullCargo()
			? AMTools.FormatNumberWithSeparator(aircraft.payload) + " T"
			: aircraft.ecoSeats + " / " + aircraft.busSeats + " / " + aircraft.firstSeats;
		_wearLabel.text = Mathf.RoundToInt(aircraft.wear) + "%";
		if (aircraft.skin != null && aircraft.skin.picturePath != null)
		{
			WebTextureHelper.Instantiate(aircraft.skin.picturePath.GetDefaultResolution(), _aircraftTexture).Load();
		}
	}
}
