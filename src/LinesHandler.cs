using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// The routes drawn on a map (home planisphere, profile and big maps): routes are added, then drawn as one
/// discrete vector line per route under this object, scaled to the map, and shown or hidden together.
/// </summary>
public class LinesHandler : MonoBehaviour
{
	private const float BaseLineWidth = 2f;

	private class RouteData
	{
		public Line line;
		public int precision;
		public int thickness;
	}

	private readonly List<RouteData> _routes = new List<RouteData>();
	private readonly List<VectorLine> _drawnLines = new List<VectorLine>();

	// The routes added so far.
	public List<Line> Lines
	{
		get
		{
			List<Line> lines = new List<Line>(_routes.Count);
			foreach (RouteData route in _routes)
				lines.Add(route.line);
			return lines;
		}
	}

	public void AddLine(Airport departure, Airport arrival, WorldCoordinate departureCoord, WorldCoordinate arrivalCoord, float precision, int thickness = 1)
	{
		Airport start = new Airport(departure.id, departureCoord) { IATA = departure.IATA };
		Airport end = new Airport(arrival.id, arrivalCoord) { IATA = arrival.IATA };
		_routes.Add(new RouteData { line = new Line(start, end), precision = Mathf.Max(1, (int)precision), thickness = Mathf.Max(1, thickness) });
	}

	// Draws every added route under this object, on a map coef times smaller than the planisphere.
	// lineCount and hubCount are the airline's totals as the callers know them; a route is drawn per added line.
	public void DrawLine(float coef, UIWidget map, GameObject mapObject, bool keepPrevious, int lineCount, int hubCount)
	{
		if (!keepPrevious)
			ClearLines();
		if (coef <= 0f)
			coef = 1f;
		foreach (RouteData route in _routes)
		{
			List<Vector3> points = new FlyPath().CalculateTrajectory(route.line.departure.coord, route.line.arrival.coord, route.precision, new List<Vector3>());
			for (int i = 0; i < points.Count; i++)
				points[i] /= coef;
			string name = route.line.departure.IATA + "-" + route.line.arrival.IATA;
			VectorLine vectorLine = new VectorLine(name, points.ToArray(), Color.white, null, BaseLineWidth * route.thickness, LineType.Discrete);
			vectorLine.Draw3D();
			vectorLine.vectorObject.transform.parent = transform;
			vectorLine.vectorObject.layer = (mapObject != null ? mapObject : gameObject).layer;
			vectorLine.vectorObject.transform.localPosition = Vector3.zero;
			vectorLine.vectorObject.transform.localScale = Vector3.one;
			_drawnLines.Add(vectorLine);
		}
	}

	public void SwitchDisplay(bool display)
	{
		foreach (VectorLine line in _drawnLines)
			line.vectorObject.SetActive(display);
	}

	// The routes give way to an opened side panel.
	public void FadeOutLines()
	{
		SwitchDisplay(false);
	}

	// Removes the drawn routes (the added ones stay, to be drawn again).
	public void ClearLines()
	{
		foreach (VectorLine line in _drawnLines)
		{
			if (line.vectorObject != null)
				Destroy(line.vectorObject);
		}
		_drawnLines.Clear();
	}

	// Forgets the added routes.
	public void ResetData()
	{
		_routes.Clear();
	}
}
