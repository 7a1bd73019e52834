/*
 * A row in the weekly flights popup's line list showing one line's flag, category texture, short
 * name with destination city, airport, round-trip time and weekly demand coverage per class. Init
 * fills the display and marks the row again if the popup already holds its line as selected. A
 * click selects the row through the popup, which receives this element; during a guided tour it
 * also requests a tour route and then the ended objectives.
 */
using System;
using System.Globalization;
using Helper;
using UnityEngine;

public class PlanningWeeklyFlightLineElement : MonoBehaviour
{
	[SerializeField]
	private UITexture _flagTexture;

	[SerializeField]
	private UILabel _lineNameLabel;

	[SerializeField]
	private UILabel _airportNameLabel;

	[SerializeField]
	private UILabel _ecoWeaklyDemandLabel;

	[SerializeField]
	private UILabel _businessWeaklyDemandLabel;

	[SerializeField]
	private UILabel _firstWeaklyDemandLabel;

	[SerializeField]
	private GameObject _cargoContainer;

	[SerializeField]
	private UILabel _cargoWeaklyDemandLabel;

	[SerializeField]
	private UILabel _roundtripLabel;

	[SerializeField]
	private GameObject _selectionSprite;

	private PlanningWeeklyFlightsPopup _planningWeeklyFlightsPopup;

	private LineInfoAgenda _line;

	public LineInfoAgenda Line
	{
		get
		{
			return _line;
		}
	}

	public void Init(PlanningWeeklyFlightsPopup planningWeeklyFlights, LineInfoAgenda line)
	{
		_planningWeeklyFlightsPopup = planningWeeklyFlights;
		_line = line;
		DisplayFlagAndBackgroundTextures();
		DisplayLineAndAirportInfo();
		DisplayRoundTripInfo();
		UpdateDemandInfo();
		// Reopening the list keeps the current selection marked; false asks the popup not to close
		// the line selection.
		if (_planningWeeklyFlightsPopup.SelectedLine == _line)
		{
			SelectLine(false);
		}
		EventDelegate.Add(GetComponent<UIButton>().onClick, delegate
		{
			SelectLine(true);
		});
	}

	public void TutoInit(LineInfoAgenda line)
	{
		_line = line;
	}

	private void DisplayFlagAndBackgroundTextures()
	{
		WebTextureHelper.Instantiate(_line.CountryFlagPath, _flagTexture).Load(0.25f);
		GetComponent<HubAndLineCategoryTextureAdapter>().SetCategoryTexture(_line.AirportCategory);
	}

	private void DisplayLineAndAirportInfo()
	{
		// Only the last space-separated word of the line name is shown, followed by the
		// destination city inside a colour tag.
		string[] nameParts = _line.name.Split(' ');
		_lineNameLabel.text = nameParts[nameParts.Length - 1];
		UILabel lineNameLabel = _lineNameLabel;
		lineNameLabel.text = lineNameLabel.text + " - [FDF9C5FF]" + _line.cityEnd + "[-]";
		_airportNameLabel.text = _line.airportName;
	}

	private void DisplayRoundTripInfo()
	{
		int duration = _line.duration;
		// duration is in seconds: 5400 gives "01h30".
		_roundtripLabel.text = (duration / 3600).ToString("00") + "h" + (duration % 3600 / 60).ToString("00");
	}

	public void UpdateDemandInfo()
	{
		float ecoCovered = 0f;
		float firstCovered = 0f;
		float businessCovered = 0f;
		int cargoLeft = 0;
		Demand demand = _line.demand;
		// Each remaining-demand entry adds its covered share: with eco demand 200 and 50 left, 100
		// - 25 = 75. The sums are then divided by 7.
		foreach (Demand item in _line.remainingDemand)
		{
			ecoCovered += 100f - (float)item.eco / (float)demand.eco * 100f;
			firstCovered += 100f - (float)item.first / (float)demand.first * 100f;
			businessCovered += 100f - (float)item.business / (float)demand.business * 100f;
			// Cargo is a plain sum of remaining tonnes and can go below zero.
			cargoLeft += item.cargo;
		}
		ecoCovered /= 7f;
		businessCovered /= 7f;
		firstCovered /= 7f;
		// A cloned invariant format with no percent decimals, so 0.756 shows as 76 with a percent
		// sign.
		NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		nfi.PercentDecimalDigits = 0;
		// A class with zero demand shows "-" instead of a percentage.
		if (_line.demand.eco != 0)
		{
			DisplayDemandPercentage(_ecoWeaklyDemandLabel, ecoCovered, nfi);
		}
		else
		{
			DisplayNoDemand(_ecoWeaklyDemandLabel);
		}
		if (_line.demand.business != 0)
		{
			DisplayDemandPercentage(_businessWeaklyDemandLabel, businessCovered, nfi);
		}
		else
		{
			DisplayNoDemand(_businessWeaklyDemandLabel);
		}
		if (_line.demand.first != 0)
		{
			DisplayDemandPercentage(_firstWeaklyDemandLabel, firstCovered, nfi);
		}
		else
		{
			DisplayNoDemand(_firstWeaklyDemandLabel);
		}
		if (AirlineInfo.HasCargo)
		{
			_cargoWeaklyDemandLabel.text = cargoLeft + " t";
			_cargoWeaklyDemandLabel.color = ((cargoLeft >= 0) ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor);
			_cargoContainer.SetActive(true);
		}
		else
		{
			_cargoContainer.SetActive(false);
		}
	}

	private static void DisplayDemandPercentage(UILabel label, float percentage, NumberFormatInfo nfi)
	{
		// The "P" format multiplies by 100, so the value is turned back into a fraction first;
		// above 1, meaning over 100% covered, it is coloured negative.
		percentage /= 100f;
		label.text = percentage.ToString("P", nfi);
		label.color = ((percentage > 1f) ? AMColors.NegativeNumberColor : AMColors.PositiveNumberColor);
	}

	private static void DisplayNoDemand(UILabel label)
	{
		label.text = "-";
		label.color = AMColors.BaseColor;
	}

	public void SelectLine(bool closeLineSelection)
	{
		_planningWeeklyFlightsPopup.SelectNewLine(this, closeLineSelection);
		_selectionSprite.SetActive(true);
		// Only clicks, where closeLineSelection is true, during an active guided tour request the
		// tour route.
		if (GuidedTourManager.Instance.InProgress && closeLineSelection)
		{
			AM.API.Agenda.OnRequestRouteFinished += OnRequestRouteFinished;
			AM.API.Agenda.RequestRoute("tuto_3.0_followTheGuide3_planning");
		}
	}

	private void OnRequestRouteFinished()
	{
		// One-shot handler: it unsubscribes before asking for the ended objectives.
		AM.API.Agenda.OnRequestRouteFinished -= OnRequestRouteFinished;
		AM.API.Agenda.RequestAgendaEndedObjectives();
	}

	public void UnselectLine()
	{
		_selectionSprite.SetActive(false);
	}
}
