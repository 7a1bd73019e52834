using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trajectory of a route on the planisphere, as segments (pairs of points) for a discrete VectorLine: the great
/// circle between its ends (WorldCoordinate.Interpolate, the way the planes fly), mapped to the map texture.
/// A route whose ends are more than half the world apart in longitude goes the short way, across the map's edge:
/// it is then drawn in two steps, one on each side.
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

		Vector3 previous = Vector3.zero;
		for (int i = 0; i <= smoothness; i++)
		{
			Vector3 p = WorldCoordinate.Interpolate(start, end, (float)i / smoothness).GetTextureCoordinates(width, height);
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
