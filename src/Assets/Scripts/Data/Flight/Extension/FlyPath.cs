using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trajectory of a route on the planisphere, as segments (pairs of points) for a discrete VectorLine.
/// A route whose ends are more than half the world apart in longitude goes the short way, across the map's
/// edge: it is then drawn in two steps, one on each side.
/// </summary>
public class FlyPath
{
	public bool twoStepFlyPath;

	public List<Vector3> CalculateTrajectory(WorldCoordinate start, WorldCoordinate end, int smoothness, List<Vector3> points)
	{
		if (points == null)
			points = new List<Vector3>();
		if (smoothness < 1)
			smoothness = 1;

		int width = PlanisphereProperties.PLANISPHERE_WIDTH;
		int height = PlanisphereProperties.PLANISPHERE_HEIGHT;

		twoStepFlyPath = Mathf.Abs(end.east - start.east) > 180f;
		// Going the short way: the end is moved by a whole turn, and points past the edge come back on the other side.
		float endEast = end.east;
		if (twoStepFlyPath)
			endEast += start.east < end.east ? -360f : 360f;
		WorldCoordinate target = new WorldCoordinate(end.north, endEast);

		Vector3 previous = Vector3.zero;
		for (int i = 0; i <= smoothness; i++)
		{
			WorldCoordinate c = WorldCoordinate.Interpolate(start, target, (float)i / smoothness);
			if (c.east > 180f) c.east -= 360f;
			else if (c.east < -180f) c.east += 360f;
			Vector3 p = c.GetTextureCoordinates(width, height);
			// A segment that would cross the whole map (at the edge) is left out.
			if (i > 0 && Mathf.Abs(p.x - previous.x) < width / 2f)
			{
				points.Add(previous);
				points.Add(p);
			}
			previous = p;
		}
		return points;
	}
}
