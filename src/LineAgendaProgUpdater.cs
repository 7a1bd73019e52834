using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// "Line Agenda" (older planning flow): the lines an aircraft can fly, from its planning. Choosing a line (or the
/// line it was opened for) opens that aircraft's week on it ("Planning Agenda"). The lines stay known to the
/// planning screens that follow.
/// </summary>
public class LineAgendaProgUpdater : AMPopup
{
	public static List<LineInfoAgenda> lines = new List<LineInfoAgenda>();

	public UIGrid grid;
	public GameObject lineItemPrefab;
	// The line rows shown (the planning guided tour points at them).
	public List<GameObject> listLineInstance = new List<GameObject>();

	private JSONNode _planningNode;
	private int _lineToOpen = -1;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		_lineToOpen = hash.ContainsKey("lineId") ? (int)hash["lineId"] : -1;
		AM.API.Planning.OnAircraftPlanningFinished += OnAircraftPlanningFinished;
		AM.API.Planning.RequestAircraftPlanning(hash["planeId"].ToString());
	}

	private void OnAircraftPlanningFinished(APIJSON.PLANNING.AircraftPlanning json)
	{
		AM.API.Planning.OnAircraftPlanningFinished -= OnAircraftPlanningFinished;
		lines = new List<LineInfoAgenda>();
		if (json.lines != null)
		{
			foreach (APIJSON.PLANNING.PlanningLine line in json.lines)
				lines.Add(new LineInfoAgenda(line));
		}
		// The older planning screen reads the flights as JSON nodes (dayKey, lineId, name, takeOffTime ...).
		_planningNode = JSON.Parse(JsonUtility.ToJson(json))["aircraft"]["plannings"];

		for (int i = grid.transform.childCount - 1; i >= 0; i--)
			Destroy(grid.transform.GetChild(i).gameObject);
		listLineInstance.Clear();
		foreach (LineInfoAgenda line in lines)
		{
			GameObject item = NGUITools.AddChild(grid.gameObject, lineItemPrefab);
			listLineInstance.Add(item);
			item.GetComponent<UILabel>().text = line.name;
			LineInfoAgenda chosen = line;
			EventDelegate.Add(item.GetComponent<UIButton>().onClick, () => OpenPlanning(chosen));
		}
		grid.Reposition();

		// Opened for a given line: its planning straight away.
		LineInfoAgenda lineToOpen = lines.Find(l => l.id == _lineToOpen);
		if (lineToOpen != null)
			OpenPlanning(lineToOpen);
	}

	public void OpenPlanning(LineInfoAgenda line)
	{
		Hashtable hash = new Hashtable { { "planning", _planningNode }, { "line", line } };
		AMPopupManager.instance.OpenPopupWithParams("Planning Agenda", hash);
	}

	private void OnDestroy()
	{
		AM.API.Planning.OnAircraftPlanningFinished -= OnAircraftPlanningFinished;
	}
}
