/*
 * Drives one list row for an aircraft line: each property setter writes the matching NGUI labels
 * and sprites, and the backing fields keep the raw values for later reads. LineNameText replaces
 * the label text while City and AirportName append to it, so LineNameText has to be set first.
 */
using UnityEngine;
using System;

public class LineAircraftItem : MonoBehaviour 
{
	
	public UILabel LineName;
	string lineNameText;
	public UILabel LineDuration;
	int lineDurationSeconds = 0;
	DateTime openingDate; //In fact it's the data when the plane was affected on the line to pick passengers
	
	int idCountryDestination;
	
	public UISprite AvailableIndicatorSprite;
	public UISprite UnavailableIndicatorSprite;
	
	public UILabel DemandLeft;
	public UILabel DemandCargoLeft;

	Demand m_Demand;
	
	
	public string LineNameText 
	{
		get 
		{ 
			return lineNameText; 
		}
		set 
		{
			// Only the last space-separated word is shown: "Paris Orly" displays "Orly", while
			// LineNameText keeps the full string.
			string[] splittedParts = value.Split(' ');
			LineName.text = splittedParts[splittedParts.Length-1];
			lineNameText = value;
		}
	}
	
	public int LineDurationSeconds 
	{
		get 
		{ 
			return lineDurationSeconds; 
		}
		set
		{
			// Shows hours and minutes and drops the leftover seconds. For 5430, 5430/3600 = 1 and
			// 1830/60 = 30, shown as "01h30".
			LineDuration.text = (value / 3600).ToString("00") + "h" + ((value % 3600) / 60).ToString("00");
			lineDurationSeconds = value;
		}
	}
	
	public DateTime OpeningDate 
	{
		get 
		{ 
			return openingDate; 
		}
		set
		{
			openingDate = value;
		}
	}
	
	public int IdCountryDestination
	{
		get
		{
			return idCountryDestination;
		}
		set
		{
			idCountryDestination = value;
		}
	}
	
	public bool Available
	{
		get
		{
			// Reads only the available sprite, and the setter always keeps the two sprites
			// opposite.
			return AvailableIndicatorSprite.gameObject.activeSelf;
		}
		set
		{
			if(!value)
			{
				AvailableIndicatorSprite.gameObject.SetActive(false);
				UnavailableIndicatorSprite.gameObject.SetActive(true);
			}
			else
			{
				AvailableIndicatorSprite.gameObject.SetActive(true);
				UnavailableIndicatorSprite.gameObject.SetActive(false);
			}
		}
	}
	
	public string City
	{
		get
		{
			return LineName.text;
		}
		set
		{
			LineName.text += " - [FDF9C5FF]" + value;
		}
	}
	
	public string AirportName
	{
		get
		{
			return LineName.text;
		}
		set
		{
			LineName.text += " - [FFF994FF]" + value + "[-]";
		}
	}
	
	public Demand Demand
	{
		get
		{
			return m_Demand;
		}
		set
		{
			m_Demand = value;
			// Each class figure is wrapped in an NGUI color tag and closed with [-]. Zero or more
			// uses the positive color, and anything below zero uses the negative one.
			DemandLeft.text = (m_Demand.eco >= 0 ? "[" + AMTools.RGBToHex(API_AM_Info._positiveFigureColor) + "]" : "[" + AMTools.RGBToHex(API_AM_Info._negativeFigureColor) + "]") + m_Demand.eco + "[-]";
			DemandLeft.text += " / " + (m_Demand.buisness >= 0 ? "[" + AMTools.RGBToHex(API_AM_Info._positiveFigureColor) + "]" : "[" + AMTools.RGBToHex(API_AM_Info._negativeFigureColor) + "]") + m_Demand.buisness + "[-]";
			DemandLeft.text += " / " + (m_Demand.first >= 0 ? "[" + AMTools.RGBToHex(API_AM_Info._positiveFigureColor) + "]" : "[" + AMTools.RGBToHex(API_AM_Info._negativeFigureColor) + "]") + m_Demand.first + "[-]";
			// The cargo label stays empty when API_AM_Info.HasCargo is false.
			DemandCargoLeft.text = API_AM_Info.HasCargo ? (m_Demand.cargo >= 0 ? "[" + AMTools.RGBToHex(API_AM_Info._positiveFigureColor) + "]" : "[" + AMTools.RGBToHex(API_AM_Info._negativeFigureColor) + "]") + m_Demand.cargo + " T[-]" : string.Empty;
		}
	}
}
