using System.Collections;
using APIJSON.AIRCRAFTS;
using UnityEngine;

/// <summary>
/// One aircraft of the "Plane Agenda" list (older planning flow): its name, model and use, with what the list
/// filters and sorts on (category, range, use, name, id). Choosing it opens its lines ("Line Agenda"), or its
/// planning on a given line.
/// </summary>
public class PlaneAgendaInfo : MonoBehaviour
{
	// The picture of the aircraft last chosen (shown by the planning screens that follow).
	public static Texture planeSelected;

	public UILabel nameLabel;
	public UILabel modelLabel;
	public UILabel usingLabel;
	public UITexture planeTexture;

	public int _id;
	public string _str;
	public int _cat;
	public int _rayon;
	public float _using;
	public bool _isActive = true;
	public bool _isInSearch = true;
	public bool _isInLineRange = true;

	private AircraftProfile _aircraft;

	public void UpdateInfos(AircraftProfile aircraft)
	{
		_aircraft = aircraft;
		_id = aircraft.id;
		_str = aircraft.name;
		_cat = aircraft.model != null ? aircraft.model.category : 0;
		_rayon = aircraft.model != null ? aircraft.model.range : 0;
		_using = aircraft.utilization;

		nameLabel.text = aircraft.name;
		modelLabel.text = aircraft.model != null ? aircraft.model.name : "";
		usingLabel.text = Mathf.RoundToInt(aircraft.utilization) + "%";
		if (aircraft.skins != null && !string.IsNullOrEmpty(aircraft.skins.picturePath))
			Helper.WebTextureHelper.Instantiate(aircraft.skins.picturePath, planeTexture).Load();
	}

	// The aircraft's lines, to choose the one to plan.
	public void OpenLigneList()
	{
		Select();
		AMPopupManager.instance.OpenPopupWithParams("Line Agenda", new Hashtable { { "planeId", _id } });
	}

	// The aircraft's planning on that line straight away.
	public void OpenPlanning(int idLine)
	{
		Select();
		AMPopupManager.instance.OpenPopupWithParams("Line Agenda", new Hashtable { { "planeId", _id }, { "lineId", idLine } });
	}

	private void Select()
	{
		API_AM_Info.currentPlaneInPlanning = _aircraft;
		planeSelected = planeTexture.mainTexture;
	}
}
