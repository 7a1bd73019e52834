/*
 * Fills one row of the line list from a LineInfoAgenda: flag and category textures, line and
 * airport names, round-trip time and the remaining demand for the current weekday. Init stores the
 * line and runs each display step once. UpdateInfo re-runs only the demand step when the date
 * changes. OpenPlanning hands the stored line back to the owning selection popup.
 */
using System;
using Helper;
using UnityEngine;

public class PlanningLineElement : ListElement
{
	[SerializeField]
	private UITexture _flagTexture;

	[SerializeField]
	private UILabel _lineNameLabel;

	[SerializeField]
	private UILabel _airportNameLabel;

	[SerializeField]
	private UILabel _seatsInfoLabel;

	[SerializeField]
	private UILabel _cargoInfoLabel;

	[SerializeField]
	private UILabel _roundtripLabel;

	[SerializeField]
	private GameObject _content;

	private LineInfoAgenda _line;

	private PlanningLineSelection _planningLineSelection;

	/// <summary>
	/// The owning selection is only set here; a row built through the other overload keeps a null
	/// owner unless set earlier, so OpenPlanning then does nothing.
	/// </summary>
	public void Init(PlanningLineSelection planningLineSelection, LineInfoAgenda line, DateTime currentDate)
	{
		_planningLineSelection = planningLineSelection;
		Init(line, currentDate);
	}

	public void Init(LineInfoAgenda line, DateTime currentDate)
	{
		_line = line;
		DisplayFlagAndBackgroundTextures();
		DisplayLineAndAirportInfo();
		DisplayRoundTripInfo();
		DisplayDemandInfo(currentDate);
	}

	private void DisplayFlagAndBackgroundTextures()
	{
		if (_line.CountryFlagPath != null)
		{
			WebTextureHelper.Instantiate(_line.CountryFlagPath, _flagTexture).Load(0.25f);
		}
		// Expects a HubAndLineCategoryTextureAdapter on the same GameObject; the category texture
		// is set even when no flag path is given.
		GetComponent<HubAndLineCategoryTextureAdapter>().SetCategoryTexture(_line.AirportCategory);
	}

	private void DisplayLineAndAirportInfo()
	{
		// Only the last space-separated word of the line name is kept, followed by the destination
		// city inside a color tag.
		string[] array = _line.name.Split(' ');
		_lineNameLabel.text = array[array.Length - 1];
		UILabel lineNameLabel = _lineNameLabel;
		lineNameLabel.text = lineNameLabel.text + " - [FDF9C5FF]" + _line.cityEnd + "[-]";
		_airportNameLabel.text = _line.airportName;
	}

	private void DisplayRoundTripInfo()
	{
		int duration = _line.duration;
		// duration is in seconds and is shown as zero-padded hours and minutes, e.g. 5400 gives
		// 01h30.
		_roundtripLabel.text = (duration / 3600).ToString("00") + "h" + (duration % 3600 / 60).ToString("00");
	}

	private static string SetDemandColor(int demand)
	{
		if (demand < 0)
		{
			return "[FE070F]" + demand + "[-]";
		}
		return "[00F616]" + demand + "[-]";
	}

	private void DisplayDemandInfo(DateTime currentDate)
	{
		// DayOfWeek counts from Sunday as 0; subtracting one and wrapping -1 to 6 gives a
		// Monday-first index, so Sunday reads remainingDemand[6].
		int num = (int)(currentDate.DayOfWeek - 1);
		if (num == -1)
		{
			num = 6;
		}
		Demand demand = _line.remainingDemand[num];
		_seatsInfoLabel.text = SetDemandColor(demand.eco) + "/" + SetDemandColor(demand.business) + "/" + SetDemandColor(demand.first);
		if (AirlineInfo.HasCargo)
		{
			_cargoInfoLabel.text = demand.cargo + " t";
			_cargoInfoLabel.color = ((demand.cargo >= 0) ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor);
			_cargoInfoLabel.parent.gameObject.SetActive(true);
		}
		else
		{
			_cargoInfoLabel.parent.gameObject.SetActive(false);
		}
		// _content is only activated here, so a row stays hidden until its demand has been
		// written.
		_content.SetActive(true);
	}

	public void UpdateInfo(DateTime currentDate)
	{
		DisplayDemandInfo(currentDate);
	}

	public void OpenPlanning()
	{
		if (!(_planningLineSelection == null))
		{
			_planningLineSelection.OpenPlanning(_line);
		}
	}
}
