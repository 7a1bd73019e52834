/*
 * Shows a popup where the player reconfigures an aircraft's economy, business, first and cargo
 * split, or picks a rental extension, and then sends that choice to the server. InitWithParams
 * reads the profile from the hash and chooses buy or rental mode. It then passes the sliders,
 * bars, inputs and shared arrays to AircraftConfigTools and starts its bar coroutine. Update
 * prices the gap between the profile's values in _currentInfos and the chosen values in _sieges
 * every frame. OpenConfirmation fills the confirm text. Reconfig subscribes to the matching
 * response event before calling the API, and each handler unsubscribes itself once it has finished
 * with success or error.
 */
using UnityEngine;
using System.Collections;
using APIJSON.AIRCRAFTS;
using System.Linq;
using System.Collections.Generic;

public class AircraftReconfig : AMPopup
{
	public UISlider[] sliders;
	public UIProgressBar[] tirettes;
	private UIInput[] _inputs;
	public UIInput planeName;
	/// <summary>
	/// Per-slot factors given to AircraftConfigTools; the first three equal the class multipliers
	/// hard-coded in RecalculatePrice.
	/// </summary>
	private float[] _steps;
	private float[] _weigths;


	/// <summary>
	/// Chosen values per slot (0 eco, 1 business, 2 first, 3 cargo); the same array object is given
	/// to AircraftConfigTools, and RecalculatePrice and Reconfig read it.
	/// </summary>
	private int[] _sieges;
	private int _nbrSieges;
	private float _poidMax;

	private GameObject _top;

	/// <summary>
	/// Baseline values from the profile in the same slot order; the price is computed from how far
	/// _sieges moves away from these.
	/// </summary>
	private float[] _currentInfos;

	private UILabel priceLabel;

	public GameObject panelConfirmation;
	public UILabel labelConfirmation;
	public GameObject yesButton;
	public GameObject noButton;
	public GameObject loadingIndicator;
	public GameObject errorLabel;

	public GameObject BuyMode;
	public GameObject RentalMode;
	public GameObject RentalOverlay;

	AircraftProfile aircraft;

	/// <summary>
	/// Rental durations from the profile, indexed by
	/// PlaneAcquisitionTypeStaticHandler.currentDaySelection; the last entry is shown for the -1
	/// selection.
	/// </summary>
	int[] steps;

	public override void InitWithParams(System.Collections.Hashtable hash)
	{
		base.InitWithParams(hash);
		aircraft = hash["profile"] as AircraftProfile; 

		priceLabel = transform.Find("BuyMode/Price/Value").GetComponent<UILabel>();

		_top = transform.Find("Top").gameObject;

		_currentInfos = new float[4];
		_sieges = new int[4];
		_steps = new[] { 1f, 1.8f, 4.2f, 0f };
		_weigths = new[] { 0.1f, 0.125f, 0.15f, 1f };
		_inputs = new[]{
            BuyMode.transform.Find("Sliders/ScrollEco/Value").GetComponent<UIInput>(),
            BuyMode.transform.Find("Sliders/ScrollAff/Value").GetComponent<UIInput>(),
            BuyMode.transform.Find("Sliders/ScrollFirst/Value").GetComponent<UIInput>(),
            BuyMode.transform.Find("Sliders/ScrollCargo/Value").GetComponent<UIInput>(),
        };

		planeName.value = aircraft.name;

		_nbrSieges = aircraft.model.seatsNbr;
		_currentInfos[0] = aircraft.seats.eco;
		_currentInfos[1] = aircraft.seats.business;
		_currentInfos[2] = aircraft.seats.first;
		_currentInfos[3] = (float)aircraft.payload;
		_poidMax = (float)aircraft.model.payload;
		// Slot 3 is cargo, so only its slider and bar are hidden.
		if(!API_AM_Info.HasCargo)
		{
			sliders[3].gameObject.SetActive(false);
			tirettes[3].gameObject.SetActive(false);
		}
		// A model with zero seats is handled as cargo-only: the three seat controls are hidden and
		// the top view switches to the cargo image.
		if(_nbrSieges == 0)
		{
			for(int i = 0; i < 3; i++)
			{
				sliders[i].gameObject.SetActive(false);
				tirettes[i].gameObject.SetActive(false);
			}
            _top.transform.Find("Avion").gameObject.SetActive(false);
            _top.transform.Find("Cargo").gameObject.SetActive(true);
		}

		// Handling rent
		if (aircraft.isRental)
		{
			BuyMode.SetActive(false);
			RentalMode.SetActive(true);
			RentalOverlay.SetActive(true);

			steps = aircraft.rentalSteps;

			// steps[0] is passed as the starting value, so rentalSteps must hold at least one
			// entry here.
			PlaneAcquisitionTypeStaticHandler.InitDaySlection( RentalMode.transform.Find("Infos/TitleDuration/ScrollDuration").GetComponent<UISlider>(),
				aircraft.contractDurationMax, (int) aircraft.rentPerWeek, RentalMode.transform.Find("Infos/TitleDuration/ScrollDuration/Value").GetComponent<UILabel>(),
				RentalMode.transform.Find("Infos/Loyer/Value").GetComponent<UILabel>(), steps[0], steps);

		}
		else
		{
			BuyMode.SetActive(true);
			RentalMode.SetActive(false);
			RentalOverlay.SetActive(false);
		}

		// Needs _sieges, _steps, _weigths and _inputs to be allocated first, which the lines above
		// do.
		AircraftConfigTools.Instance.Init(sliders.Select(o => o.gameObject).ToArray(), _nbrSieges, _poidMax, _weigths, _sieges, _steps, tirettes.Select(o => o.gameObject).ToArray(), _inputs);

		StartCoroutine(AircraftConfigTools.Instance.StartTirettes(_currentInfos, false));
	}


	void Update()
	{
		// priceLabel is only set in InitWithParams, so frames before that skip the price.
		if(priceLabel != null)
		{
			priceLabel.text = RecalculatePrice() + " $ ";
		}
	}

	/// <summary>
	/// Example: eco goes from 100 to 80 and nothing else changes, giving 20 × 1 × 1000 = 20000 plus
	/// the fixed 100000, so the label shows 120000. With no change the result is 0. Cargo
	/// difference is scaled by 1000 with no class factor.
	/// </summary>
	private string RecalculatePrice()
	{
		float durEco = Mathf.Abs(_currentInfos[0] - _sieges[0]) * 1f;
		float durAff = Mathf.Abs(_currentInfos[1] - _sieges[1]) * 1.8f;
		float durFirst = Mathf.Abs(_currentInfos[2] - _sieges[2]) * 4.2f;

		float prix = 1000f*(durEco + durAff + durFirst);

		float durCargo = Mathf.Abs(_currentInfos[3] - _sieges[3]);
		durCargo = 1000f * durCargo;

		return AMTools.FormatNumberWithSpace( ( ( prix>0 || durCargo>0 ) ? 100000 : 0 ) + prix + durCargo, false, false);
	}

	public void GoBackToDetail()
	{
		AM.API.Aircrafts.RequestDetailAircraft(AircraftInTheList.current.idPlane);
		AMPopupManager.ClosePopup();
	}

	public override void Close()
	{
		// Drops both handlers so a reply arriving after the popup closes does not run against it.
		AM.API.Aircrafts.OnAircraftReconfig -= HandleOnAircraftReconfig;
		AM.API.Aircrafts.OnLeasingExtended -= AM_API_Aircrafts_OnLeasingExtended;
	}

	public void OpenConfirmation()
	{
		panelConfirmation.SetActive(true);
		errorLabel.SetActive(false);
		panelConfirmation.GetComponent<TweenScale>().PlayForward();
		if (!aircraft.isRental)
		{
			// Uses the label's current text, so the quoted price is what Update last displayed.
			labelConfirmation.text = I2.Loc.ScriptLocalization.Get("Popup/PopupReconfigAvion/ConfirmPanel/Price1") + " " + priceLabel.text + " " + I2.Loc.ScriptLocalization.Get("Popup/PopupReconfigAvion/ConfirmPanel/Price2");
			labelConfirmation.pivot = UIWidget.Pivot.Top;
		}
		else
		{
			// -1 is the unlimited choice; the text quotes the last duration in steps.
			if (PlaneAcquisitionTypeStaticHandler.currentDaySelection == -1)
			{
				labelConfirmation.text = I2.Loc.ScriptLocalization.Get("Popup/PopupReconfigAvion/ConfirmPanel/RentalUnlimited").Replace("#DAYS", steps[steps.Length-1].ToString());
			}
			else
			{
				labelConfirmation.text = I2.Loc.ScriptLocalization.Get("Popup/PopupReconfigAvion/ConfirmPanel/Rental").Replace("#DAYS", steps[PlaneAcquisitionTypeStaticHandler.currentDaySelection].ToString());
			}
			labelConfirmation.pivot = UIWidget.Pivot.Center;
		}
	}

	public void Reconfig()
	{
		if (!aircraft.isRental)
		{
			// Subscribed before the request so the reply event is not missed.
			AM.API.Aircrafts.OnAircraftReconfig += HandleOnAircraftReconfig;
			AM.API.Aircrafts.ReconfigAircraft(AircraftInTheList.current.idPlane.ToString(), planeName.value, _sieges[0].ToString(), _sieges[1].ToString(), _sieges[2].ToString(), _sieges[3].ToString());
		}
		else
		{
			AM.API.Aircrafts.OnLeasingExtended += AM_API_Aircrafts_OnLeasingExtended;

			// We just extend the leasing by the number of days we chose if any (0 means indeterminate length = buying de plane)
			if (PlaneAcquisitionTypeStaticHandler.currentDaySelection == -1)
			{
				AM.API.Aircrafts.ExtendLeasing(aircraft.id.ToString(), 0, false);
			}
			else
			{
				AM.API.Aircrafts.ExtendLeasing(aircraft.id.ToString(), steps[PlaneAcquisitionTypeStaticHandler.currentDaySelection], false);
			}
		}

		// Buttons stay hidden while the request is pending; only the failure path brings them
		// back, through CloseConfirmationAfterAWhile.
		yesButton.SetActive(false);
		noButton.SetActive(false);
		loadingIndicator.SetActive(true);
	}

	void AM_API_Aircrafts_OnLeasingExtended(ExtendRental extendRental)
	{
		// Resources are refreshed whether the extension succeeded or not.
		AM.API.Finance.RequestResources();
		if (extendRental.status == 1)
		{ // Success
			panelConfirmation.GetComponent<TweenScale>().PlayReverse();
			GoBackToDetail();
		}
		else
		{   //failure
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
			errorLabel.SetActive(true);
			errorLabel.GetComponentInChildren<UILabel>().text = extendRental.message;

			StartCoroutine(CloseConfirmationAfterAWhile());
		}

		// Unsubscribes after one reply so each Reconfig call handles a single response.
		AM.API.Aircrafts.OnLeasingExtended -= AM_API_Aircrafts_OnLeasingExtended;
	}

	void HandleOnAircraftReconfig(ReconfiguratedAircraft reconfiguratedAircraft)
	{
		// Same flow as the leasing handler, but for the reconfiguration reply.
		Debug.Log(reconfiguratedAircraft);
		AM.API.Finance.RequestResources();
		if (reconfiguratedAircraft.status == 1)
		{ // Success
			panelConfirmation.GetComponent<TweenScale>().PlayReverse();
			GoBackToDetail();
		}
		else
		{   //failure
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
			errorLabel.SetActive(true);
			errorLabel.GetComponentInChildren<UILabel>().text = reconfiguratedAircraft.message;

			StartCoroutine(CloseConfirmationAfterAWhile());
		}
		AM.API.Aircrafts.OnAircraftReconfig -= HandleOnAircraftReconfig;
	}

	/// <summary>
	/// Leaves the error visible for 2 seconds, reverses the panel tween, then waits for its
	/// duration so the controls reset only after the panel is hidden.
	/// </summary>
	IEnumerator CloseConfirmationAfterAWhile()
	{
		yield return new WaitForSeconds(2);

		panelConfirmation.GetComponent<TweenScale>().PlayReverse();
		yield return new WaitForSeconds(panelConfirmation.GetComponent<TweenScale>().duration);
		errorLabel.SetActive(false);
		loadingIndicator.SetActive(false);
		yesButton.SetActive(true);
		noButton.SetActive(true);
	}
}
