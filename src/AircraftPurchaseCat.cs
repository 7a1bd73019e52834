/*
 * Runs the category step of the aircraft acquisition popup. It picks the buy or rental header,
 * then wires the short-, medium- and long-haul buttons and, when the airline has cargo, the cargo
 * button. Each button opens the model choice popup with an "aircraftType" key and with the parent
 * popup's route and hub when these are set. Without cargo, the cargo button shows its locked state
 * at half opacity and is left unwired.
 */
using System.Collections;
using Header;
using I2.Loc;
using UnityEngine;

public class AircraftPurchaseCat : AMPopupCat
{
	public UIButton courtCourriersButton;

	public UIButton moyenCourriersButton;

	public UIButton longCourriersButton;

	public UIButton cargosButton;

	public UIWidget cargoWidget;

	public UISprite cargoSprite;

	public GameObject cargoAvailablePrefab;

	public GameObject cargoLockedPrefab;

	public HeaderMenuInfo HeaderMenuInfoBuy;

	public HeaderMenuInfo HeaderMenuInfoRental;

	public override void SetParams()
	{
		base.SetParams();
		// The acquisition type selects which header configuration is bound to the shared menu
		// header and applied.
		if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy)
		{
			HeaderMenuInfo = HeaderMenuInfoBuy;
		}
		else
		{
			HeaderMenuInfo = HeaderMenuInfoRental;
		}
		HeaderMenuInfo.Header = MenuHeaderHandler.Instance;
		HeaderMenuInfo.ApplyHeader();
		// The Count == 0 guards make repeated SetParams calls add each handler only once.
		if (courtCourriersButton.onClick.Count == 0)
		{
			EventDelegate.Add(courtCourriersButton.onClick, OpenCourtCourriers);
		}
		if (moyenCourriersButton.onClick.Count == 0)
		{
			EventDelegate.Add(moyenCourriersButton.onClick, OpenMoyenCourriers);
		}
		if (longCourriersButton.onClick.Count == 0)
		{
			EventDelegate.Add(longCourriersButton.onClick, OpenLongCourriers);
		}
		// This returns early, so the cargo button is wired only when the airline has cargo.
		if (!AirlineInfo.HasCargo)
		{
			cargoAvailablePrefab.SetActive(value: false);
			cargoLockedPrefab.SetActive(value: true);
			cargoSprite.alpha = 0.5f;
			return;
		}
		cargoAvailablePrefab.SetActive(value: true);
		cargoLockedPrefab.SetActive(value: false);
		cargoSprite.alpha = 1f;
		if (cargosButton.onClick.Count == 0)
		{
			EventDelegate.Add(cargosButton.onClick, OpenCargos);
		}
	}

	private void OpenCourtCourriers()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("aircraftType", "short");
		// The parent must be an AircraftPurchaseTransitionPopup, or the cast throws. Route and hub
		// are added only when non-null, so the model choice popup finds those keys missing rather
		// than null.
		AircraftPurchaseTransitionPopup aircraftPurchaseTransitionPopup = (AircraftPurchaseTransitionPopup)parent;
		if (aircraftPurchaseTransitionPopup.route != null)
		{
			hashtable.Add("route", aircraftPurchaseTransitionPopup.route);
		}
		if (aircraftPurchaseTransitionPopup.hub != null)
		{
			hashtable.Add("hub", aircraftPurchaseTransitionPopup.hub);
		}
		PopupOpener.HashOpenAircraftPurchaseModelChoice(hashtable);
	}

	private void OpenMoyenCourriers()
	{
		Hashtable hashtable = new Hashtable();
		// The three other Open methods build the same table, differing only in this "aircraftType"
		// value.
		hashtable.Add("aircraftType", "middle");
		AircraftPurchaseTransitionPopup aircraftPurchaseTransitionPopup = (AircraftPurchaseTransitionPopup)parent;
		if (aircraftPurchaseTransitionPopup.route != null)
		{
			hashtable.Add("route", aircraftPurchaseTransitionPopup.route);
		}
		if (aircraftPurchaseTransitionPopup.hub != null)
		{
			hashtable.Add("hub", aircraftPurchaseTransitionPopup.hub);
		}
		PopupOpener.HashOpenAircraftPurchaseModelChoice(hashtable);
	}

	private void OpenLongCourriers()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("aircraftType", "long");
		AircraftPurchaseTransitionPopup aircraftPurchaseTransitionPopup = (AircraftPurchaseTransitionPopup)parent;
		if (aircraftPurchaseTransitionPopup.route != null)
		{
			hashtable.Add("route", aircraftPurchaseTransitionPopup.route);
		}
		if (aircraftPurchaseTransitionPopup.hub != null)
		{
			hashtable.Add("hub", aircraftPurchaseTransitionPopup.hub);
		}
		PopupOpener.HashOpenAircraftPurchaseModelChoice(hashtable);
	}

	private void OpenCargos()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("aircraftType", "cargo");
		AircraftPurchaseTransitionPopup aircraftPurchaseTransitionPopup = (AircraftPurchaseTransitionPopup)parent;
		if (aircraftPurchaseTransitionPopup.route != null)
		{
			hashtable.Add("route", aircraftPurchaseTransitionPopup.route);
		}
		if (aircraftPurchaseTransitionPopup.hub != null)
		{
			hashtable.Add("hub", aircraftPurchaseTransitionPopup.hub);
		}
		PopupOpener.HashOpenAircraftPurchaseModelChoice(hashtable);
	}
}
